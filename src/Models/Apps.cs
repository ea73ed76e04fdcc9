/*
 * Plain data model with settable properties: an outer record holding ids, region, key, bucket and
 * package strings, plus a nested App record.
 */
using System;

namespace elretec.Models
{
    public class Apps
    {
        public int id { get; set; }
        public int appId { get; set; }
        public string awsRegion { get; set; }
        public string awsAccessKey { get; set; }
        public string awsSecretKey { get; set; }
        public string appBucket { get; set; }
        public string appPackage { get; set; }
        /// <summary>
        /// Stays null until assigned, so check it before reading appName or version.
        /// </summary>
        public App app { get; set; }

        public class App
        {
            public int id { get; set; }
            public String appName { get; set; }
            public String version { get; set; }
            public bool update { get; set; }
        }

    }
}
