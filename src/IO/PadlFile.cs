/*
 * Wraps product bytes in a versioned JSON envelope. Order fixes the fields as file_version,
 * sdk_version (the executing assembly's version), file_platform and product_data, and Json.NET
 * writes the byte array as a base64 string.
 */
using System;
using System.Reflection;
using Newtonsoft.Json;

namespace SelviTo.IO
{
    internal class PadlFile
    {
        [JsonProperty(Order = 1, PropertyName = "file_version")]
        private readonly int fileVersion = 1;

        [JsonProperty(Order = 2, PropertyName = "sdk_version")]
        private readonly string sdkVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();

        [JsonProperty(Order = 3, PropertyName = "file_platform")]
        private readonly string filePlatform = "windows";

        [JsonProperty(Order = 4, PropertyName = "product_data")]
        public Byte[] ProductData { get; private set; }

        public PadlFile(Byte[] data)
        {
            this.ProductData = data;
        }
    }
}
