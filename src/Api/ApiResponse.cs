using System;
using Newtonsoft.Json;

namespace SelviTo.Api
{
    /// <summary>
    /// The API's reply envelope: success, the reply itself, a message, or an error.
    /// </summary>
    public class ApiResponse<T>
    {
        [JsonProperty("success")]
        public bool Success { get; set; }

        [JsonProperty("response")]
        public T Response { get; set; }

        [JsonProperty("message")]
        public string Message { get; set; }

        [JsonProperty("error")]
        public ApiError Error { get; set; }

        /// <summary>
        /// Set when the request or its reply failed before the API answered.
        /// </summary>
        [JsonIgnore]
        public Exception Exception { get; set; }
    }

    public class ApiError
    {
        [JsonProperty("message")]
        public string Message { get; set; }

        [JsonProperty("code")]
        public int Code { get; set; }

        [JsonProperty("domain")]
        public string Domain { get; set; }
    }
}
