/*
 * Request for one AppSetting, sent as a POST to api/account/setting.
 */
using System.Net.Http;
using elretec.API.Responses;
using elretec.Models;
namespace elretec.API.Requests
{
    public class GetAppSettingRequest : ApiRequest<AppSetting>
    {
        public string Name { get; set; }

        protected override UriBuilder GetUriBuilder()
        {
            var uriBuilder = base.GetUriBuilder();

            // The base builder's scheme and host stay; only the path is replaced.
            uriBuilder.Path = "api/account/setting";

            return uriBuilder;
        }

        protected override HttpMethod GetHttpMethod() => HttpMethod.Post;

    }
}
