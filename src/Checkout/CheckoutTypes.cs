/*
 * Shared checkout types: a write-only email setter that checkout windows implement, the delegates
 * for the checkout events, the order-poll result that Json.NET fills from snake_case keys, and the
 * arguments of a submit post.
 */
using System;
using Newtonsoft.Json;

namespace SelviTo.Checkout
{
    public interface ICheckout
    {
        /// <summary>
        /// Write-only: callers can set the email but never read it back.
        /// </summary>
        string UserSubmittedEmail { set; }
    }

    public delegate void TransactionCompleteEventHandler(object sender, TransactionCompleteEventArgs e);
    public delegate void TransactionBeginEventHandler(object sender, TransactionBeginEventArgs e);
    public delegate void TransactionErrorEventHandler(object sender, TransactionErrorEventArgs e);
    public delegate void PageSumbittedEventHandler(object sender, PageSubmittedEventArgs e);
    public delegate void LicensingStartingEventHandler(object sender, LicensingStartingEventArgs e);

    /// <summary>
    /// What the order poll reports for a paid checkout.
    /// </summary>
    public class ProcessStatus
    {
        /// <summary>
        /// Filled by JObject.ToObject from the paid order reply.
        /// </summary>
        [JsonProperty("order_id")]
        public string OrderId { get; set; }

        [JsonProperty("customer_email")]
        public string CustomerEmail { get; set; }

        [JsonProperty("license_code")]
        public string LicenseCode { get; set; }
    }

    /// <summary>
    /// A form post made by the checkout page.
    /// </summary>
    public class PageSubmittedEventArgs : EventArgs
    {
        /// <summary>
        /// The full address of the post, query included.
        /// </summary>
        public Uri Url { get; set; }
    }
}
