/*
 * Contract for requests that send over a supplied HttpClient and return a StatusResponse wrapping
 * the result.
 */
using System.Threading;
using System.Threading.Tasks;
using System.Net.Http;
using elretec.API.Responses;

namespace elretec.API.Requests
{
    public interface IApiRequest<T>
    {
        Task<StatusResponse<T>> Dispatch(HttpClient client, CancellationToken token);
    }
}
