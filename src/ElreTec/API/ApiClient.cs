/*
 * Extension entry point that sends any IApiRequest through one static HttpClient shared by every
 * call in the process.
 */
using System.Net.Http;
using elretec.API.Requests;
using elretec.API.Responses;

namespace elretec.API
{
    public static class ApiClient
    {
        private static readonly HttpClient Client;

        static ApiClient()
        {
            Client = new HttpClient();
        }

        public static Task<StatusResponse<T>> Dispatch<T>(
            this IApiRequest<T> request,
            CancellationToken? cancelToken = null)
        {
            // A null token becomes CancellationToken.None, so a request sent without a token
            // cannot be cancelled.
            return cancelToken is null
                ? request.Dispatch(Client, CancellationToken.None)
                : request.Dispatch(Client, cancelToken.Value);
        }
    }
}
