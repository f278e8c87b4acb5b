/*
 * Uses the same envelope layout as the product file, but the fourth field is license_data. The
 * private readonly fields still serialize because they carry JsonProperty, and the byte array is
 * written as base64.
 */
using System;
using System.Reflection;
using Newtonsoft.Json;

namespace SelviTo.IO
{
    internal class SpadlFile
    { 
        [JsonProperty(Order = 1, PropertyName = "file_version")]
        private readonly int fileVersion = 1;

        [JsonProperty(Order = 2, PropertyName = "sdk_version")]
        private readonly string sdkVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();

        [JsonProperty(Order = 3, PropertyName = "file_platform")]
        private readonly string filePlatform = "windows";

        [JsonProperty(Order = 4, PropertyName = "license_data")]
        public Byte[] LicenseData { get; private set; }

        public SpadlFile(Byte[] data)
        {
            this.LicenseData = data;
        }
    }
}
