/*
 * Builds, sends and interprets one HTTP call for a request object whose own public shape serves as
 * its payload. Dispatch asks the overridable hooks for the URI, method, body and bearer token,
 * sends the message through the caller's HttpClient, then maps the status code into a
 * StatusResponse. Success codes deserialize the body as T, and error codes set IsError and a
 * message. Subclasses typically override only the path and method. Any exception thrown along the
 * way becomes a synthetic 500 response instead of propagating.
 */
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Web;
using elretec.API.Responses;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using HttpClient = System.Net.Http.HttpClient;


namespace elretec.API.Requests
{

    public abstract class ApiRequest<T> : IApiRequest<T>
    {
        /// <summary>
        /// Explicit interface implementation, so callers reach it only through
        /// IApiRequest&lt;T&gt;. The passed client is not disposed here, and the cancellation token
        /// flows into SendAsync.
        /// </summary>
        async Task<StatusResponse<T>> IApiRequest<T>.Dispatch(
            HttpClient client,
            CancellationToken token)
        {
            try
            {
                var uriBuilder = GetUriBuilder();
                var uri = uriBuilder.Uri;

                var method = GetHttpMethod();

                var request = new System.Net.Http.HttpRequestMessage
                {
                    Method = method,
                    RequestUri = uri
                };

                // Only POST and PUT get a body. For GET the fields travel in the query string
                // built by GetUriBuilder instead.
                if (method == HttpMethod.Post || method == HttpMethod.Put)
                {
                    request.Content = GetHttpContent();
                }

                var authToken = GetAuthToken();
                // The base token is empty, so no Authorization header is sent unless a subclass
                // overrides GetAuthToken.
                if (!string.IsNullOrEmpty(authToken))
                {
                    request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", authToken);
                }
                using var response = await client.SendAsync(request, token);
                using var responseContent = GetContent(response);

                var resp = new StatusResponse<T>();

                resp.StatusCode = response.StatusCode;
                resp.IsError = false;

                JObject data = null;

                var val = await responseContent.ReadAsStringAsync();

                switch (resp.StatusCode)
                {
                    case HttpStatusCode.OK:
                    case HttpStatusCode.Created:
                        // The body is deserialized as T only for 200 and 201. A malformed body
                        // throws and is reported through the catch as a 500.
                        resp.Content = JsonConvert.DeserializeObject<T>(val);
                        break;
                    case HttpStatusCode.Unauthorized:
                        resp.IsError = true;
                        resp.Message = "User login has expired or is invalid.";
                        break;
                    case HttpStatusCode.InternalServerError:
                        resp.IsError = true;
                        resp.Message = "An Internal error has occurred";
                        break;
                    case HttpStatusCode.BadRequest:
                        resp.IsError = true;

                        if (string.IsNullOrWhiteSpace(val))
                        {
                            resp.Message = "";
                        }
                        else
                        {
                            // JObject.Parse throws when the body is not a JSON object, such as an
                            // HTML error page, so such a 400 surfaces from the catch as a 500.
                            data = JObject.Parse(val);
                            if (data.ContainsKey("message"))
                            {
                                if (!string.IsNullOrWhiteSpace((string)data["message"]))
                                {
                                    resp.Message = (string)data["message"];
                                }
                            }
                        }

                        break;
                    default:
                        // Other codes count as errors only outside 2xx, so 204 succeeds with
                        // Content left unset while 404 fails. A non-blank "message" field becomes
                        // the Message.
                        resp.IsError = !response.IsSuccessStatusCode;
                        if (string.IsNullOrWhiteSpace(val))
                        {
                            resp.Message = "";
                        }
                        else
                        {
                            data = JObject.Parse(val);
                            if (data.ContainsKey("message"))
                            {
                                if (!string.IsNullOrWhiteSpace((string)data["message"]))
                                {
                                    resp.Message = (string)data["message"];
                                }
                            }
                        }

                        break;
                }

                request.Dispose();

                return resp;
            }
            catch(Exception e) {

                Console.Write(e.ToString());
                // Exceptions, including cancellation, become a synthetic 500. Message joins the
                // outer and inner messages with a space.
                return new StatusResponse<T>
                {
                    StatusCode = HttpStatusCode.InternalServerError,
                    IsError = true,
                    Message = e.Message + ' ' + e.InnerException?.Message,
                    Content = default
                };
            }
        }
        protected virtual string GetAuthToken()
        {
            return "";
        }

        protected virtual HttpMethod GetHttpMethod() => HttpMethod.Post;

        protected virtual UriBuilder GetUriBuilder()
        {

            var uri = new UriBuilder();
            uri.Scheme = "https";
            uri.Host = elretec.App.Host;

            // Non-GET methods carry their fields in the JSON body instead, so only GET gets a
            // query string.
            if (GetHttpMethod() == HttpMethod.Get)
            {
                uri.Query = GetUriBuilderQueryString();
            }

            return uri;
        }

        protected virtual string GetUriBuilderQueryString()
        {
            var parameters = GetQueryParameters();
            var fields = string.Empty;
            foreach (var kvp in parameters)
            {
                // Pairs are URL-encoded and joined with &. For example, {a: "1", b: "x y"} gives
                // a=1&b=x+y, and an empty dictionary gives an empty query.
                fields += (!string.IsNullOrWhiteSpace(fields) ? "&" : "") + HttpUtility.UrlEncode(kvp.Key) + "=" + HttpUtility.UrlEncode(kvp.Value);
            }
            return fields;
        }

        protected virtual Dictionary<string, string> GetQueryParameters() => elretec.API.Serialize.ToDictionary(this);

        protected virtual HttpContent GetHttpContent()
        {
            // The request object itself is serialized, so its public properties form the JSON
            // body.
            return new StringContent(JsonConvert.SerializeObject(this), Encoding.UTF8, "application/json");
        }


        private static HttpContent GetContent(HttpResponseMessage response)
        {
            return response.Content;
        }
    }
}
