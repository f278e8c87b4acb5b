using System.Configuration;

namespace SelviTo.Util
{
    /// <summary>
    /// The addresses the SDK talks to. The host's appSettings key "SelviTo.ServerUrl" replaces
    /// every host with one server (for example http://127.0.0.1:8765/); without it the vendor's
    /// own addresses are used.
    /// </summary>
    internal class UrlManager
    {
        public const string SERVER_URL_SETTING = "SelviTo.ServerUrl";

        public static UrlManager Instance { get; } = new UrlManager();

        private string serverUrl = ConfigurationManager.AppSettings[SERVER_URL_SETTING];

        /// <summary>
        /// Read from the host's config file once, when the SDK first needs an address.
        /// </summary>
        internal string ServerUrl
        {
            get { return string.IsNullOrWhiteSpace(serverUrl) ? null : serverUrl.TrimEnd('/') + "/"; }
            set { serverUrl = value; }
        }

        public string ApiUrl
        {
            get { return ServerUrl == null ? "https://v3.vendorapi.example/" + Constants.API_V3 + "/" : ServerUrl + Constants.API_V3 + "/"; }
        }

        public string CheckoutApiUrl
        {
            get { return ServerUrl == null ? "https://checkout.vendorapi.example/api/2.0/" : ServerUrl + "api/2.0/"; }
        }

        public string AnalyticsUrl
        {
            get { return ServerUrl == null ? Constants.ANALYTICS_BASE_URL : ServerUrl + "track"; }
        }

        private string CheckoutUrl
        {
            get { return ServerUrl == null ? Constants.BASE_CHECKOUT_URL : ServerUrl + "api"; }
        }

        public string GetCheckoutPageUrl(string productId)
        {
            return CheckoutUrl + "/checkout/" + productId;
        }

        public string GetCheckoutCompleterPollUrl(string transactionId)
        {
            return CheckoutUrl + "/order?checkout_id=" + transactionId;
        }
    }
}
