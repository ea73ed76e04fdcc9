/*
 * JSON shape of an app entry: its id, name, version, an update flag and a list of per-version
 * settings.
 */
using Newtonsoft.Json;
namespace elretec.Models;

    public class App
    {
        /// <summary>
        /// Each JsonProperty name equals its property name, and Serialize.GetName reads the same
        /// attribute when building query keys.
        /// </summary>
        [JsonProperty("id")]
        public int id { get; set; }

        [JsonProperty("appName")]
        public string appName { get; set; }

        [JsonProperty("versionNumber")]
        public string versionNumber { get; set; }

        [JsonProperty("update")]
        public bool update { get; set; }

        [JsonProperty("appSettings")]
        public List<AppVersion> appSettings { get; set; }

        /// <summary>
        /// Settings for one version of an app, naming the AWS region, access keys, bucket and
        /// package, and linked to its app by appId.
        /// </summary>
        public class AppVersion
        {
            [JsonProperty("id")]
            public int id { get; set; }

            [JsonProperty("appId")]
            public int appId { get; set; }

            [JsonProperty("awsRegion")]
            public string awsRegion { get; set; }

            [JsonProperty("awsAccessKey")]
            public string awsAccessKey { get; set; }

            [JsonProperty("awsSecretKey")]
            public string awsSecretKey { get; set; }

            [JsonProperty("appBucket")]
            public string appBucket { get; set; }

            [JsonProperty("appPackage")]
            public string appPackage { get; set; }

            [JsonProperty("version")]
            public string version { get; set; }
        }
    }
