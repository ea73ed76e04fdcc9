/*
 * Contract for requests that send over a supplied HttpClient and return bare results.
 */
using System.Threading;
using System.Threading.Tasks;
using System.Net.Http;

namespace elretec.API.Requests
{
    public interface IApiNoStatusReturnRequest<T>
    {
        Task<T> Dispatch(HttpClient client, CancellationToken token);
    }
}
