/*
 * Result envelope holding the HTTP status, an optional message and an error flag, plus typed
 * Content in the generic form.
 */
using System.Net;

namespace elretec.API.Responses
{
    public class StatusResponse()
    {
        public HttpStatusCode StatusCode { get; set; }
        public string? Message { get; set; }
        public bool IsError { get; set; }
    }

    public class StatusResponse<T>() : StatusResponse()
    {
        public T? Content { get; set; }
    }
}
