/*
 * Drives a CheckoutControl's embedded browser through one purchase. StartPurchase builds the
 * checkout address from the control's vendor, product, options and price overrides, then navigates
 * to it. The Navigating handler watches each navigation: submit posts are reported, and a
 * navigation carrying a checkout_id is cancelled and handed to a thread-pool loop that polls the
 * order. That loop returns to the UI thread through BeginInvoke, either to fill the control's
 * order fields and raise completion and licensing events, or to report an error.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Web;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using SelviTo.Analytics;
using SelviTo.Api;
using SelviTo.Util;
using SelviTo.Util.ServiceLocator;

namespace SelviTo.Checkout
{
    /// <summary>
    /// Does CheckoutControl's work through its IWebBrowser wrapper: it opens the checkout page,
    /// and when the page completes, polls the order until it is paid or the control's TimeOut
    /// passes.
    /// </summary>
    internal class CheckoutControlController
    {
        /// <summary>
        /// Query key whose presence marks the checkout page's completion redirect.
        /// </summary>
        private const string CHECKOUT_ID = "checkout_id";
        private const string SUBMIT = "/submit";

        private readonly CheckoutControl control;

        /// <summary>
        /// The address the last purchase opened.
        /// </summary>
        internal string CheckoutUrl { get; private set; }

        public CheckoutControlController(CheckoutControl control)
        {
            this.control = control;
        }

        public string WebBrowserVersion
        {
            get { return control.WebBrowser.Version; }
        }

        public void SetupControl()
        {
            control.WebBrowser.ScriptErrorsSuppressed = true;
            control.WebBrowser.IsWebBrowserContextMenuEnabled = false;
            control.WebBrowser.WebBrowserShortcutsEnabled = false;
            control.WebBrowser.Navigating += WebBrowser_Navigating;
            control.WebBrowser.DocumentCompleted += WebBrowser_DocumentCompleted;
            HideLoadingCircle();
        }

        /// <summary>
        /// The checkout page address: the vendor, the product, every checkout option and the price
        /// overrides, each override as "currency:amount:authorization".
        /// </summary>
        private string BuildCheckoutUrl()
        {
            var query = new List<string> { "vendor=" + control.VendorID };
            // Option keys go in as they are; each value is converted with Convert.ToString and
            // then URL-encoded.
            query.AddRange(control.CheckoutOptions.Parameters.Select(p => p.Key + "=" + HttpUtility.UrlEncode(Convert.ToString(p.Value))));

            var overrides = control.CheckoutOptions.PriceOverrides;
            // Currency, amount and authorization are joined before encoding, so USD, 19.99 and abc
            // become USD%3a19.99%3aabc as one value.
            query.AddRange(overrides.Prices.Select(p => Constants.PARAMS_PRICES + "=" + HttpUtility.UrlEncode(p.Currency + ":" + p.Amount + ":" + p.Authorization)));
            query.AddRange(overrides.RecurringPrices.Select(p => Constants.PARAMS_RECURRING_PRICES + "=" + HttpUtility.UrlEncode(p.Currency + ":" + p.Amount + ":" + p.Authorization)));

            // The vendor entry comes first, so the query after "?" is never empty even with no
            // options or overrides.
            return UrlManager.Instance.GetCheckoutPageUrl(control.ProductID) + "?" + string.Join("&", query);
        }

        public void StartPurchase()
        {
            // Kept so LaunchDefaultBrowser opens the same address the embedded browser was sent
            // to.
            CheckoutUrl = BuildCheckoutUrl();
            // Cleared so that a repeated purchase starts out unfinished.
            control.TransactionComplete = false;
            // Spinner without the "completing" label while the page loads; DocumentCompleted hides
            // it again.
            ShowLoadingCircle(false);
            control.FireTransactionBeginEvent();
            control.WebBrowser.Navigate(CheckoutUrl);
        }

        public void ShowLoadingCircle(bool showLabel)
        {
            control.loadingCircle.Visible = control.loadingCircle.Active = true;
            control.labelCompleting.Visible = showLabel;
            control.loadingCircle.BringToFront();
            control.labelCompleting.BringToFront();
        }

        public void HideLoadingCircle()
        {
            control.loadingCircle.Visible = control.loadingCircle.Active = false;
            control.labelCompleting.Visible = false;
        }

        public void LaunchDefaultBrowser()
        {
            // Builds a fresh address when no purchase has started yet.
            Process.Start(CheckoutUrl ?? BuildCheckoutUrl());
        }

        private void WebBrowser_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            HideLoadingCircle();
        }

        private void WebBrowser_Navigating(object sender, WebBrowserNavigatingEventArgs e)
        {
            // A submit post is reported and then allowed to navigate on.
            if (e.Url.AbsolutePath.EndsWith(SUBMIT))
            {
                control.FirePageSubmittedEvent(new PageSubmittedEventArgs { Url = e.Url });
                return;
            }

            var checkoutId = HttpUtility.ParseQueryString(e.Url.Query)[CHECKOUT_ID];
            if (!string.IsNullOrEmpty(checkoutId))
            {
                // The completion stays inside the SDK: the order is polled instead.
                e.Cancel = true;
                ShowLoadingCircle(true);
                var api = ServiceLocator.Locator.GetInstance<IRalvinoApi>();
                // The deadline is fixed here in UTC, so TimeOut counts from the completion
                // redirect; TimeOut 30 ends polling at the first check made 30 seconds or more
                // later.
                var deadline = DateTime.UtcNow.AddSeconds(control.TimeOut);
                // Polling sleeps between requests, so it runs on a pool thread to keep the UI
                // responsive.
                ThreadPool.QueueUserWorkItem(_ => PollForOrder(api, checkoutId, deadline));
            }
        }

        /// <summary>
        /// Runs off the UI thread; the outcome is handed back to it.
        /// </summary>
        private void PollForOrder(IRalvinoApi api, string checkoutId, DateTime deadline)
        {
            try
            {
                while (true)
                {
                    // A failed request or a reply that is not a JSON object throws, which ends the
                    // loop through Fail.
                    var order = JObject.Parse(api.PollForOrder(checkoutId));
                    // Only "paid" completes; any other state, or none at all, keeps polling.
                    if ((string)order["state"] == "paid")
                    {
                        // Complete changes controls, so it is marshalled to the control's UI
                        // thread.
                        control.BeginInvoke((Action)(() => Complete(order)));
                        return;
                    }
                    // Checked after each poll, so a paid reply arriving right at the deadline
                    // still completes; with one-second sleeps, TimeOut 10 allows about eleven
                    // polls plus request time.
                    if (DateTime.UtcNow >= deadline)
                    {
                        Fail("The order was not completed within " + control.TimeOut + " seconds.");
                        return;
                    }
                    Thread.Sleep(1000);
                }
            }
            catch (Exception ex)
            {
                Fail(ex.Message);
            }
        }

        private void Fail(string error)
        {
            // Runs on the UI thread, because the spinner and error reporting touch controls.
            control.BeginInvoke((Action)(() =>
            {
                HideLoadingCircle();
                control.SendErrorAsync(error);
            }));
        }

        private void Complete(JObject order)
        {
            // Maps order_id, customer_email and license_code from the same reply.
            var status = order.ToObject<ProcessStatus>();
            control.OrderID = status.OrderId;
            control.CustomerEmail = status.CustomerEmail;
            control.LicenseCode = status.LicenseCode;
            control.ProcessStatus = status;
            // Set before the events fire, so their handlers already see a finished transaction.
            control.TransactionComplete = true;
            HideLoadingCircle();

            // A payment is recorded only when the reply carries a total; currency is passed as
            // found.
            if (order["total"] != null)
            {
                new AnalyticsHelper().Payment((decimal)order["total"], (string)order["currency"], control.ProductID);
            }

            control.FireTransactionCompleteEvent(new TransactionCompleteEventArgs
            {
                ProductID = control.ProductID,
                UserEmail = status.CustomerEmail,
                UserCountry = control.UserCountry,
                LicenseCode = status.LicenseCode,
                OrderID = status.OrderId,
                ProcessStatus = status
            });
            // Raised after the completion event; CheckoutForm may hold it back.
            control.FireLicensingStartingEvent(new LicensingStartingEventArgs());
        }
    }
}
