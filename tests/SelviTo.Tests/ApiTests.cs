/*
 * Exercises the product's API calls: refresh, prices, activation, deactivation, recovery and
 * verification, as well as how raw replies are parsed. Each call reports through a callback, so
 * Sdk.Wait hands it a done delegate and blocks until the callback passes its value on. Most tests
 * check both what the callback reports and what the product holds or has saved afterwards. Some
 * use WithServerAt to point the SDK at a local address where the request cannot be completed, to
 * see how failures are reported.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Net;
using SelviTo.Api;
using SelviTo.Product;
using SelviTo.Util.ServiceLocator;
using Xunit;

namespace SelviTo.Tests
{
    /// <summary>
    /// The SDK's API calls, through the real web client, against the stand-in vendor server.
    /// </summary>
    public class ApiTests
    {
        /// <summary>
        /// The catalogue product the server knows, with its name, prices and trial.
        /// </summary>
        private const string CatalogueProduct = "500100";

        [Fact]
        public void Refresh_SavesTheCatalogueProductAndStartsTheTrialThatAppears()
        {
            var product = Sdk.ConfigureCatalogueProduct(CatalogueProduct);
            // Before a refresh the locally created product has no trial type; it comes from the
            // server's data.
            Assert.Equal(TrialType.None, product.TrialType);

            Assert.True(Sdk.Wait<bool>(done => { product.Refresh(done); return true; }));

            // Creating the product again from its id reads what Refresh saved. These checks
            // therefore prove that the data was written, not just held in memory.
            var reloaded = NorroZo.CreateProduct(CatalogueProduct);
            Assert.Equal("Photo Studio", reloaded.ProductName);
            Assert.Equal("Example Software", reloaded.VendorName);
            Assert.Equal(TrialType.Limited, reloaded.TrialType);
            Assert.Equal("Try every feature for 14 days", reloaded.TrialText);
            Assert.Equal(14, reloaded.TrialDaysRemaining);
            Assert.Equal("USD", reloaded.Currency);
            Assert.Equal(19.99m, reloaded.CurrentPrice);
            Assert.Equal(29.99m, reloaded.BasePrice);
            Assert.True(reloaded.OnSale);
        }

        [Fact]
        public void Refresh_ReportsFalseForAProductTheServerDoesNotKnow()
        {
            // Configure alone creates a product the server has no record of, so Refresh calls back
            // with false.
            Sdk.Configure();

            Assert.False(Sdk.Wait<bool>(done => { Ralvino.Instance.Product.Refresh(done); return true; }));
        }

        [Fact]
        public void GetPrices_ReadsTheCataloguePrice()
        {
            var product = Sdk.ConfigureCatalogueProduct(CatalogueProduct);

            // GetPrices answers with ok, response and error; only the response is passed on.
            var prices = Sdk.Wait<PricesResponse>(done => { product.GetPrices((ok, response, error) => done(response)); return true; });

            var price = Assert.Single(prices.Products);
            Assert.Equal(500100, price.ProductId);
            Assert.Equal("USD", price.Currency);
            Assert.Equal(19.99m, price.Price.Gross);
            Assert.Equal(29.99m, price.ListPrice.Gross);
        }

        [Fact]
        public void Activate_IsRefusedByTheLicenceServer()
        {
            var product = Sdk.ConfigureCatalogueProduct(CatalogueProduct);

            // The server refuses this key. The state stays Unverified, and the server's message
            // becomes the error text.
            var result = Sdk.Wait<Tuple<VerificationState, string>>(done => { product.ActivateWithEmail("buyer@example.com", "KEY-1", (s, error) => done(Tuple.Create(s, error))); return true; });

            Assert.Equal(VerificationState.Unverified, result.Item1);
            Assert.Equal("The licence KEY-1 is not valid for Photo Studio.", result.Item2);
            Assert.False(product.Activated);
        }

        [Fact]
        public void Activate_WithTheServerDown_IsUnableToVerify()
        {
            var product = Sdk.ConfigureCatalogueProduct(CatalogueProduct);
            var state = VerificationState.Verified;

            // No server reply reaches the client at this address, so activation ends in
            // UnableToVerify rather than Unverified, and the product stays unactivated.
            Sdk.WithServerAt("http://127.0.0.1:9/", () =>
                state = Sdk.Wait<VerificationState>(done => { product.ActivateWithEmail("buyer@example.com", "KEY-1", (s, error) => done(s)); return true; }));

            Assert.Equal(VerificationState.UnableToVerify, state);
            Assert.False(product.Activated);
        }

        [Fact]
        public void Deactivate_ForgetsTheActivationTheServerDoesNotKnow()
        {
            var product = Sdk.ConfigureCatalogueProduct(CatalogueProduct);

            // The server does not know this activation, yet Deactivate reports success and clears
            // the local activation and its id.
            Assert.True(Sdk.Wait<bool>(done => { product.Deactivate((ok, error) => done(ok)); return true; }));
            Assert.False(product.Activated);
            Assert.Null(product.ActivationId);
        }

        [Fact]
        public void Recover_ReportsTheServersMessageForAnEmailWithoutOrders()
        {
            var product = Sdk.ConfigureCatalogueProduct(CatalogueProduct);

            var result = Sdk.Wait<Tuple<bool, string>>(done => { product.RecoverActivationWithEmail("nobody@example.com", (ok, message) => done(Tuple.Create(ok, message))); return true; });

            Assert.False(result.Item1);
            Assert.Equal("No orders were found for nobody@example.com.", result.Item2);

            // With no server reachable, recovery still fails, and it must still produce a
            // non-empty message even though there is no server text to pass on.
            Sdk.WithServerAt("http://127.0.0.1:9/", () =>
                result = Sdk.Wait<Tuple<bool, string>>(done => { product.RecoverActivationWithEmail("nobody@example.com", (ok, message) => done(Tuple.Create(ok, message))); return true; }));
            Assert.False(result.Item1);
            Assert.False(string.IsNullOrEmpty(result.Item2));
        }

        [Fact]
        public void Replies_ThatReportAFailureOrCannotBeRead_ReachTheContinuationOnce()
        {
            Sdk.Configure();
            // Product 999 is unknown to the server, so tools/list replies with a failure report.
            var values = new NameValueCollection { { "api_key", Sdk.ApiKey }, { "vendor_id", Sdk.VendorId }, { "product_id", "999" } };

            var tools = Sdk.Wait<ApiResponse<AnalyticsResponse>>(done => { ServiceLocator.Locator.GetInstance<IRalvinoApi>().MakeApiRequestAsync("tools/list", values, done); return true; });
            // A reply that the server itself formats as a failure sets Success to false and puts
            // the message in Error, with no Exception.
            Assert.False(tools.Success);
            Assert.Null(tools.Exception);
            Assert.Equal("The product 999 does not exist.", tools.Error.Message);

            // An HTML page and a null reply both cannot be parsed. Each must reach the
            // continuation exactly once, as a failure that carries an Exception.
            foreach (var reply in new[] { "<html>Bad gateway</html>", null })
            {
                var answers = new List<ApiResponse<ProductResponse>>();
                new RalvinoApi().ProcessApiResponse<ProductResponse>(reply, answers.Add);
                Assert.False(Assert.Single(answers).Success);
                Assert.NotNull(answers[0].Exception);
            }
        }

        [Fact]
        public void Verify_SendsNothingForAProductThatIsNotActivated()
        {
            var product = Sdk.ConfigureCatalogueProduct(CatalogueProduct);
            var answered = false;

            // An unactivated product sends no verify request, so the callback is not called within
            // half a second and no verify date is recorded.
            product.VerifyActivation((s, error) => answered = true);

            Sdk.PumpUntil(() => answered, 500);
            Assert.False(answered);
            Assert.Equal(default(DateTime), product.LastVerifyDate);
        }

        [Fact]
        public void Requests_AreRefusedWithoutTls12()
        {
            Sdk.Configure();
            var enabled = ServicePointManager.SecurityProtocol;
            // Only TLS 1.0 is allowed, so the SDK refuses to send. SecurityProtocol is a
            // process-wide static, which is why the earlier value is restored in finally.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls;
            try
            {
                Sdk.WithServerAt("https://127.0.0.1:9/", () =>
                {
                    // Refresh throws synchronously with TlsVersionNotSupported instead of
                    // reporting through its callback.
                    var error = Assert.Throws<RalvinoNetworkException>(() => Ralvino.Instance.Product.Refresh(ok => { }));
                    Assert.Equal(RalvinoNetworkErrorCodes.TlsVersionNotSupported, error.ErrorCode);
                });
            }
            finally
            {
                ServicePointManager.SecurityProtocol = enabled;
            }
        }
    }
}
