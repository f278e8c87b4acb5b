/*
 * Reply shapes that Json.NET fills from the API's JSON, each attributed property bound to the
 * snake_case key in its JsonProperty. The four price dictionaries start empty, so a reply that
 * omits one leaves an empty map rather than null, while Trial and the LicenseResponse fields stay
 * null when absent. AnalyticsResponse and its parts have no attributes, so their own property
 * names are the JSON keys they bind to.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace SelviTo.Api
{
    public class ProductResponse
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("vendor_name")]
        public string VendorName { get; set; }

        [JsonProperty("image")]
        public string Image { get; set; }

        /// <summary>
        /// Values are typed object, so each one stays whatever Json.NET parsed, such as a long, a
        /// double or a string, and needs converting before use.
        /// </summary>
        [JsonProperty("current_prices")]
        public Dictionary<string, object> CurrentPrices { get; set; } = new Dictionary<string, object>();

        [JsonProperty("base_prices")]
        public Dictionary<string, object> BasePrices { get; set; } = new Dictionary<string, object>();

        [JsonProperty("discount_value")]
        public Dictionary<string, object> DiscountValue { get; set; } = new Dictionary<string, object>();

        [JsonProperty("discount_percentage")]
        public Dictionary<string, object> DiscountPercentage { get; set; } = new Dictionary<string, object>();

        [JsonProperty("trial")]
        public ProductTrial Trial { get; set; }
    }

    public class ProductTrial
    {
        /// <summary>
        /// Days; -99999 marks a trial without end.
        /// </summary>
        [JsonProperty("duration")]
        public int Duration { get; set; }

        [JsonProperty("text")]
        public string Text { get; set; }
    }

    public class PricesResponse
    {
        [JsonProperty("products")]
        public List<Product> Products { get; set; }
    }

    public class LicenseResponse
    {
        [JsonProperty("activation_id")]
        public string ActivationId { get; set; }

        /// <summary>
        /// Nullable, so a reply without the field stays distinct from an explicit false.
        /// </summary>
        [JsonProperty("expires")]
        public bool? Expires { get; set; }

        /// <summary>
        /// Seconds since 1970.
        /// </summary>
        [JsonProperty("expiry_date")]
        public long? ExpiryDate { get; set; }

        [JsonProperty("type")]
        public string Type { get; set; }
    }

    /// <summary>
    /// The tools/list reply, which carries its own success flag instead of the usual envelope.
    /// </summary>
    public class AnalyticsResponse
    {
        /// <summary>
        /// Read from the reply itself, not from an ApiResponse envelope.
        /// </summary>
        public bool success { get; set; }
        public List<Response> response { get; set; }
    }

    public class Response
    {
        public string tool { get; set; }
        public Plan plan { get; set; }
    }

    public class Plan
    {
        public string uid { get; set; }
    }
}
