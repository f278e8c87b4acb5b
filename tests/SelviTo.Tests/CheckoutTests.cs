/*
 * Drives the checkout window through a whole purchase with no user. It opens the form for a
 * product and posts the checkout page's form directly over HTTP. It then marks the order paid
 * through the server's test/pay address and makes the embedded browser raise Navigating for the
 * addresses it would visit. The checkout control reacts to those navigations by raising the SDK's
 * submission, transaction and licensing events, which the tests capture in handlers. Blocking HTTP
 * calls run on a worker thread while the UI thread keeps pumping messages, and tests that open a
 * form close it at the end.
 */
using System;
using System.IO;
using System.Net;
using System.Reflection;
using System.Threading.Tasks;
using System.Web;
using System.Windows.Forms;
using SelviTo.Checkout;
using SelviTo.Licensing;
using SelviTo.Product;
using SelviTo.Util;
using Xunit;

namespace SelviTo.Tests
{
    public class CheckoutTests
    {
        private static CheckoutForm OpenCheckout(NorroZo product, CheckoutOptions options)
        {
            // Passing isDialog as false keeps this call from blocking, so the test can go on
            // pumping messages while the checkout address is built.
            Ralvino.Instance.ShowCheckoutWindowForProduct(product, options, isDialog: false);
            var form = Ralvino.Instance.CheckoutForm;
            // The address is set asynchronously, so the form is returned only once the address
            // exists.
            Assert.True(Sdk.PumpUntil(() => form.CheckoutControl.controller.CheckoutUrl != null));
            return form;
        }

        /// <summary>
        /// Posts the checkout page's form as the browser would, and returns the completion address
        /// that the stand-in sends the browser on to.
        /// </summary>
        private static string SubmitCheckoutPage(CheckoutForm form, string email)
        {
            var page = new Uri(form.CheckoutControl.controller.CheckoutUrl);
            // The submit address is the checkout page's path plus /submit, with the vendor id
            // added as a query value.
            var request = (HttpWebRequest)WebRequest.Create(new Uri(page, page.AbsolutePath + "/submit?vendor=" + Sdk.VendorId));
            request.Method = "POST";
            // Redirects are not followed, so the Location header, which is the completion address,
            // can be read. It may be relative, which is why it is resolved against the page Uri.
            request.AllowAutoRedirect = false;
            request.ContentType = "application/x-www-form-urlencoded";
            return OffUiThread(() =>
            {
                using (var body = new StreamWriter(request.GetRequestStream()))
                {
                    // The body is form-encoded, and the email is URL-encoded so that characters
                    // such as @ and + arrive intact.
                    body.Write("amount=19.99&email=" + HttpUtility.UrlEncode(email));
                }
                using (var response = request.GetResponse())
                {
                    return new Uri(page, response.Headers["Location"]).ToString();
                }
            });
        }

        private static void Pay(string completionUrl)
        {
            // The completion address carries the checkout id in its query. UploadString sends it
            // to test/pay as a POST with an empty body.
            var checkoutId = HttpUtility.ParseQueryString(new Uri(completionUrl).Query)["checkout_id"];
            OffUiThread(() => new WebClient().UploadString(UrlManager.Instance.ServerUrl + "test/pay?checkout_id=" + checkoutId, ""));
        }

        /// <summary>
        /// Makes a blocking request on another thread while the test's UI thread goes on handling
        /// its messages: the SDK's pending requests finish there, and until they do, their
        /// connections are not free for this one.
        /// </summary>
        private static T OffUiThread<T>(Func<T> request)
        {
            var task = Task.Run(request);
            Sdk.PumpUntil(() => task.IsCompleted);
            // Result rethrows any failure of the request wrapped in an AggregateException.
            return task.Result;
        }

        private static void BrowserNavigates(CheckoutForm form, string url)
        {
            // OnNavigating is protected on WebBrowser, so it is called through reflection. This
            // raises Navigating as if the browser were starting to load the url, though no page is
            // fetched.
            var onNavigating = typeof(WebBrowser).GetMethod("OnNavigating", BindingFlags.NonPublic | BindingFlags.Instance);
            onNavigating.Invoke(form.CheckoutControl.WebBrowser.Browser, new object[] { new WebBrowserNavigatingEventArgs(new Uri(url), "") });
        }

        [Fact]
        public void Checkout_OpensThePageForTheOptions()
        {
            var product = Sdk.ConfigureCatalogueProduct("500100");
            var began = false;
            Ralvino.Instance.TransactionCompleteEvent += (s, e) => { };
            Ralvino.Instance.TransactionBeginEvent += (s, e) => began = true;
            // Each option should land in its own query value. The price override becomes
            // currency:amount:authorization, here USD:5.00:auth-1, and DarkMode becomes
            // display_mode_theme=dark.
            var options = new CheckoutOptions { Email = "buyer@example.com", Country = "GB", Coupon = "SAVE10", PassThroughData = "a b&c", Locale = "en", DarkMode = true };
            options.PriceOverrides.Prices.Add(new PriceOverride { Currency = "USD", Amount = 5.00m, Authorization = "auth-1" });

            var form = OpenCheckout(product, options);

            Assert.True(began && form.Visible);
            Assert.True(form.CheckoutControl.loadingCircle.Active);
            var url = form.CheckoutControl.controller.CheckoutUrl;
            Assert.StartsWith(UrlManager.Instance.ServerUrl + "api/checkout/500100?vendor=1001&", url);
            var query = HttpUtility.ParseQueryString(new Uri(url).Query);
            Assert.Equal(new[] { "buyer@example.com", "GB", "SAVE10", options.PassThroughData, "en", "dark", "USD:5.00:auth-1" },
                new[] { query["email"], query["country"], query["coupon"], query["passthrough"], query["locale"], query["display_mode_theme"], query["prices"] });
            // Fetching the page confirms that the server applied the 5.00 override rather than the
            // catalogue price.
            var page = OffUiThread(() => new WebClient().DownloadString(url));
            Assert.Contains("5.00 USD", page);
            form.Close();
        }

        [Fact]
        public void Checkout_RefusesToStartWithoutWhatItNeeds()
        {
            var product = Sdk.ConfigureCatalogueProduct("500100");
            // Null options are refused before any window opens.
            Assert.Throws<InvalidOperationException>(() => Ralvino.Instance.ShowCheckoutWindowForProduct(product, null, isDialog: false));

            // The first pair has a product id that is not numeric and the second a vendor id that
            // is not numeric; StartPurchase refuses both.
            foreach (var ids in new[] { new[] { "1001", "abc" }, new[] { "10x1", "500100" } })
            {
                var control = new CheckoutControl(ids[0], ids[1], "Host");
                // The completion handler is attached here too, so a missing handler is ruled out
                // as the cause of the failure, leaving the ids.
                control.TransactionCompleteEvent += (s, e) => { };
                Assert.Throws<InvalidOperationException>(() => control.StartPurchase());
            }

            var unauthorised = new CheckoutOptions();
            // A recurring price override without an Authorization makes StartPurchase refuse.
            unauthorised.PriceOverrides.RecurringPrices.Add(new PriceOverride { Currency = "USD", Amount = 1m });
            var overridden = new CheckoutControl("1001", "500100", "Host", unauthorised);
            overridden.TransactionCompleteEvent += (s, e) => { };
            Assert.Throws<InvalidOperationException>(() => overridden.StartPurchase());
        }

        [Fact]
        public void Checkout_CompletedOrderOpensTheActivationWindowPreloaded()
        {
            var product = Sdk.ConfigureCatalogueProduct("500100");
            TransactionCompleteEventArgs completed = null;
            PageSubmittedEventArgs submitted = null;
            Ralvino.Instance.TransactionCompleteEvent += (s, e) => completed = e;
            Ralvino.Instance.PageSubmitted += (s, e) => submitted = e;
            var form = OpenCheckout(product, new CheckoutOptions { Email = "buyer@example.com" });

            var completion = SubmitCheckoutPage(form, "buyer@example.com");
            // Navigating to the submit address raises PageSubmitted. The query is dropped so that
            // the address is the page path plus /submit.
            BrowserNavigates(form, form.CheckoutControl.controller.CheckoutUrl.Split('?')[0] + "/submit");
            // The order is paid before the browser reaches the completion address. Reaching it
            // then opens the activation window, which OnNextWindow closes as soon as it appears.
            Pay(completion);
            var activation = Sdk.OnNextWindow<LicenseForm>(f => f.Close(), () => BrowserNavigates(form, completion));

            Assert.NotNull(submitted);
            Assert.Equal("buyer@example.com", completed.UserEmail);
            Assert.False(string.IsNullOrEmpty(completed.OrderID) || string.IsNullOrEmpty(completed.LicenseCode));
            Assert.True(form.CheckoutControl.TransactionComplete);
            // The activation window arrives filled in with the order's email and licence code.
            Assert.Equal("buyer@example.com", Sdk.Find<TextBox>(activation, "textboxEmail").Text);
            Assert.Equal(completed.LicenseCode, Sdk.Find<TextBox>(activation, "textboxLicence").Text);
            form.Close();
        }

        [Fact]
        public void Checkout_CompletedOrderCanActivateAtOnce()
        {
            var product = Sdk.ConfigureCatalogueProduct("500100");
            TransactionCompleteEventArgs completed = null;
            string error = null;
            Ralvino.Instance.TransactionCompleteEvent += (s, e) => completed = e;
            // Setting AutoActivate in LicensingStarting activates at once instead of opening the
            // window. The server refuses the new licence, so the outcome is a LicensingErrorEvent
            // carrying that message.
            Ralvino.Instance.LicensingStarting += (s, e) => e.AutoActivate = true;
            Ralvino.Instance.LicensingErrorEvent += (s, e) => error = e.Error;
            var form = OpenCheckout(product, new CheckoutOptions());

            var completion = SubmitCheckoutPage(form, "buyer@example.com");
            Pay(completion);
            BrowserNavigates(form, completion);

            Assert.True(Sdk.PumpUntil(() => error != null));
            Assert.Equal("The licence " + completed.LicenseCode + " is not valid for Photo Studio.", error);
            form.Close();
        }

        [Fact]
        public void Checkout_UnpaidOrderFailsOnceTheTimeOutPasses()
        {
            var product = Sdk.ConfigureCatalogueProduct("500100");
            string error = null;
            Ralvino.Instance.TransactionCompleteEvent += (s, e) => { };
            Ralvino.Instance.TransactionErrorEvent += (s, e) => error = e.Error;
            var form = OpenCheckout(product, new CheckoutOptions());
            // TimeOut is in seconds, as the error text below shows; one second keeps the wait for
            // payment short.
            form.CheckoutControl.TimeOut = 1;

            // The completion address is reached without paying, so the control waits out the
            // time-out and then raises TransactionErrorEvent.
            BrowserNavigates(form, SubmitCheckoutPage(form, "buyer@example.com"));

            Assert.True(Sdk.PumpUntil(() => error != null));
            Assert.Equal("The order was not completed within 1 seconds.", error);
            Assert.False(form.CheckoutControl.TransactionComplete);
            form.Close();
        }
    }
}
