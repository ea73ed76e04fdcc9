/*
 * Sends IApiNoStatusReturnRequest instances through their own static HttpClient, separate from the
 * one in ApiClient.
 */
using System.Net.Http;
using elretec.API.Requests;

namespace elretec.API
{
    public static class ApiClientNoStatusReturn
    {
        private static readonly HttpClient Client;

        static ApiClientNoStatusReturn()
        {
            Client = new HttpClient();
        }


        public static Task<T> Dispatch<T>(
            this IApiNoStatusReturnRequest<T> request)
        {

            // No token is accepted, so these requests always run with CancellationToken.None.
            return request.Dispatch(Client, CancellationToken.None);
        }
    }
}
