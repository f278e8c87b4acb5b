using System.Collections.Generic;
using Newtonsoft.Json;
using SelviTo.Product;

namespace SelviTo.Analytics.Internal
{
    /// <summary>
    /// Sends the SDK's own events for the configured product, from Start on, once that product's
    /// write key is known.
    /// </summary>
    internal class InternalTracker : IInternalTracker
    {
        private volatile NorroZo product;

        public void Start()
        {
            product = Ralvino.Instance.Product;
        }

        public void AddEvent(string name, Dictionary<string, string> properties)
        {
            var started = product;
            if (started != null && HasWriteKey(started))
            {
                Tracker.Send(started, name, properties);
            }
        }

        private static bool HasWriteKey(NorroZo product)
        {
            var stored = RalvinoSettings.Default.AnalyticsWriteKeys;
            var keys = string.IsNullOrEmpty(stored) ? null : JsonConvert.DeserializeObject<Dictionary<string, string>>(stored);
            return keys != null && keys.ContainsKey(product.ProductId);
        }
    }
}
