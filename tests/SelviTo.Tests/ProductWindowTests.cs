/*
 * Tests the product access window: the product and trial details it shows, where its buttons lead,
 * and how it looks once the trial has ended. Each window is shown without a modal loop through the
 * shared Ralvino instance and is found again as its ProductForm.
 */
using System.Windows.Forms;
using SelviTo.Checkout;
using SelviTo.Licensing;
using SelviTo.Product;
using SelviTo.Security;
using SelviTo.Util.ServiceLocator;
using Xunit;

namespace SelviTo.Tests
{
    public class ProductWindowTests
    {
        private static NorroZoForm ShowProductWindow(NorroZo product, ProductWindowConfig config = null)
        {
            // The show call returns true when the window was shown; the test fails at once if it
            // returns false.
            Assert.True(Ralvino.Instance.ShowProductAccessWindowForProduct(product, config, isDialog: false));
            return (NorroZoForm)Ralvino.Instance.ProductForm;
        }

        [Fact]
        public void ProductWindow_ShowsTheProductInItsTrial()
        {
            var output = Sdk.ConfigureTrackedProduct();
            // Refresh is awaited so the trial's remaining days and the catalogue price are loaded
            // before the window reads them; the name, vendor and price checked below are those the
            // server gives product 500100.
            Assert.True(Sdk.Wait<bool>(done => { Ralvino.Instance.Product.Refresh(done); return true; }));

            var window = ShowProductWindow(Ralvino.Instance.Product);

            Assert.Equal("Photo Studio", Sdk.Find<Label>(window, "lblHeading").Text);
            Assert.Equal("by Example Software", Sdk.Find<Label>(window, "lblSubheading").Text);
            Assert.Contains("14 days remaining", Sdk.Find<Label>(window, "lblTrial").Text);
            Assert.Equal("19.99 USD", Sdk.Find<Label>(window, "lblPrice").Text);
            Assert.True(Sdk.Find<Label>(window, "lblBasePrice").Visible);
            Assert.Equal("Activate", Sdk.Find<Button>(window, "btnActivate").Text);
            Assert.True(Sdk.PumpUntil(() => output().Contains("event UI.productaccess.show")));
            window.Close();

            window = ShowProductWindow(Ralvino.Instance.Product, new ProductWindowConfig { Header = "Welcome back" });
            Assert.Equal("Welcome back", Sdk.Find<Label>(window, "lblHeading").Text);
            window.Close();
        }

        [Fact]
        public void ProductWindow_LeadsToCheckoutActivationOrTheTrial()
        {
            Sdk.Configure();
            var product = Ralvino.Instance.Product;
            Ralvino.Instance.TransactionCompleteEvent += (s, e) => { };

            var window = ShowProductWindow(product);
            // Buy opens checkout for this product and hides the product window; Activate then
            // opens a LicenseForm for the same product instance.
            var checkout = Sdk.OnNextWindow<CheckoutForm>(f => f.Close(), Sdk.Find<Button>(window, "btnBuy").PerformClick);
            Assert.Equal(product.ProductId, checkout.ProductID);
            Assert.False(window.Visible);

            window = ShowProductWindow(product);
            var activation = Sdk.OnNextWindow<LicenseForm>(f => f.Close(), Sdk.Find<Button>(window, "btnActivate").PerformClick);
            Assert.Same(product, activation.Product);

            window = ShowProductWindow(product);
            Sdk.Find<Button>(window, "btnContinue").PerformClick();
            Assert.False(window.Visible);
        }

        [Fact]
        public void ProductWindow_OffersNoContinuingOnceTheTrialHasEnded()
        {
            var productId = Sdk.Configure();
            // A credential the SDK did not write is stored under the new product id before the
            // product is created, and the test expects that product to report an ended trial.
            ServiceLocator.Locator.GetInstance<ICredentialManager>().SetCredential(productId, "copied-from-another-machine");
            var expired = NorroZo.CreateProduct(productId);

            var window = ShowProductWindow(expired);

            Assert.Equal("Your trial has ended.", Sdk.Find<Label>(window, "lblTrial").Text);
            // With the trial over, Continue is hidden, which leaves Buy as the visible way
            // forward.
            Assert.False(Sdk.Find<Button>(window, "btnContinue").Visible);
            Assert.True(Sdk.Find<Button>(window, "btnBuy").Visible);
            window.Close();
        }
    }
}
