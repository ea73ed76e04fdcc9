/*
 * Fetches the app list with a GET to api/App/app-new on the configured host, with no body and no
 * auth token. The response deserializes to a list of App models.
 */
using System.Collections.Generic;
using elretec.API.Responses;
using elretec.Models;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Storage;
using System.Net.Http;

namespace elretec.API.Requests
{
    public class GetAppsRequest : ApiRequest<List<global::elretec.Models.App>>
    {
        protected override UriBuilder GetUriBuilder()
        {
            var uriBuilder = base.GetUriBuilder();

            uriBuilder.Path = "api/App/app-new";

            return uriBuilder;
        }

        protected override HttpMethod GetHttpMethod() => HttpMethod.Get;
    }
}
