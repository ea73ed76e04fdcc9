/*
 * Request for the full list of localization records, sent as a GET to api/Billing/localization.
 */
using System.Net.Http;
using elretec.API.Responses;
using elretec.Models;
namespace elretec.API.Requests
{
    public class GetLocalizationsRequest : ApiRequest<List<LocalizationRecord>>
    {
        protected override UriBuilder GetUriBuilder()
        {
            var uriBuilder = base.GetUriBuilder();

            // Assigning Path replaces any path the base builder set but keeps its scheme and host.
            uriBuilder.Path = "api/Billing/localization";

            return uriBuilder;
        }

        protected override HttpMethod GetHttpMethod() => HttpMethod.Get;

    }
}
