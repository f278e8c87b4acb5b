using System;
using System.Collections.Generic;
using System.Net;
using Newtonsoft.Json;
using SelviTo.Product;
using SelviTo.Util;
using SelviTo.Web;

namespace SelviTo.Analytics
{
    /// <summary>
    /// Sends the host's events for its Product, from Open until Stop, while the user is opted in.
    /// </summary>
    internal class Tracker : ITracker
    {
        private volatile bool open;

        public NorroZo Product { get; set; }

        public void Open()
        {
            open = true;
        }

        public void Stop()
        {
            open = false;
        }

        public void AddEvent(string name, Dictionary<string, string> properties)
        {
            var product = Product;
            if (open && product != null)
            {
                Send(product, name, properties);
            }
        }

        /// <summary>
        /// Posts the event's payload as JSON to the analytics address; nothing is sent while the
        /// user is opted out.
        /// </summary>
        internal static void Send(NorroZo product, string name, Dictionary<string, string> properties)
        {
            if (!RalvinoSettings.Default.AnalyticsOptedIn)
            {
                return;
            }

            var payload = JsonConvert.SerializeObject(new AnalyticsEvent(name, properties).GetPayloadForProduct(product));
            var webClient = Util.ServiceLocator.ServiceLocator.Locator.GetInstance<IWebClient>();
            webClient.Headers[HttpRequestHeader.ContentType] = "application/json";
            webClient.UploadStringAsync(new Uri(UrlManager.Instance.AnalyticsUrl), payload);
        }
    }
}
