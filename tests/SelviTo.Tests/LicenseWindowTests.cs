/*
 * Tests the licence activation and licence recovery windows through the shared Ralvino instance,
 * each shown without a modal loop so the test can read and drive its controls directly. Each test
 * configures the SDK afresh through Sdk, opens a window, sets text boxes or clicks buttons, and
 * then checks labels, button states, raised events or the test server's log. Windows that a click
 * opens are caught with Sdk.OnNextWindow, and server replies are awaited with Sdk.PumpUntil, which
 * handles UI messages while it waits.
 */
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using SelviTo.Checkout;
using SelviTo.Licensing;
using SelviTo.Product;
using Xunit;

namespace SelviTo.Tests
{
    public class LicenseWindowTests
    {
        /// <summary>
        /// Passing isDialog false makes the call return while the window is open, so the cast of
        /// Ralvino.Instance.LicenseForm reads the window just created and the caller can work it.
        /// </summary>
        private static LicenseForm ShowActivationWindow(NorroZo product, LicenseWindowConfig config = null)
        {
            Ralvino.Instance.ShowLicenseActivationWindowForProduct(product, config, isDialog: false);
            return (LicenseForm)Ralvino.Instance.LicenseForm;
        }

        /// <summary>
        /// Each named control must be visible, have a positive width and height, and lie wholly
        /// inside the window's client area.
        /// </summary>
        private static void AssertLaidOut(Form window, params string[] names)
        {
            foreach (var name in names)
            {
                var control = Sdk.Find<Control>(window, name);
                Assert.True(control.Visible && control.Width > 0 && control.Height > 0, name);
                // The control's client area is mapped to screen coordinates and back into the
                // window's coordinates, so controls nested in panels are checked in the window's
                // terms. Rectangle.Contains fails if even part of the control is clipped.
                Assert.True(window.ClientRectangle.Contains(window.RectangleToClient(control.RectangleToScreen(control.ClientRectangle))), name);
            }
        }

        [Fact]
        public void ActivationWindow_ShowsTheProductAndEnablesActivateWithBothFields()
        {
            Sdk.Configure();
            var window = ShowActivationWindow(Ralvino.Instance.Product);

            Assert.Equal("Activate Test Product", Sdk.Find<Label>(window, "lblHeading").Text);
            AssertLaidOut(window, "textboxEmail", "textboxLicence", "btnActivate", "btnBuyNow", "btnCancel", "linkForgotLicense", "lblEmail", "lblKey");
            var activate = Sdk.Find<Button>(window, "btnActivate");
            // Activate stays disabled until both the email and the key hold text; filling only the
            // email must not enable it.
            Assert.False(activate.Enabled);
            Sdk.Find<TextBox>(window, "textboxEmail").Text = "buyer@example.com";
            Assert.False(activate.Enabled);
            Sdk.Find<TextBox>(window, "textboxLicence").Text = "KEY-1";
            Assert.True(activate.Enabled);
            window.Close();

            // With PreloadFields true the config's header, subheader, email and key replace the
            // defaults shown in the first window.
            var preloaded = ShowActivationWindow(Ralvino.Instance.Product, new LicenseWindowConfig { Header = "Welcome", SubHeader = "Enter your key", PreloadFields = true, UserEmail = "paid@example.com", LicenseCode = "KEY-2" });
            Assert.Equal("Welcome", Sdk.Find<Label>(preloaded, "lblHeading").Text);
            Assert.Equal("Enter your key", Sdk.Find<Label>(preloaded, "lblSubheading").Text);
            Assert.Equal("paid@example.com", Sdk.Find<TextBox>(preloaded, "textboxEmail").Text);
            Assert.Equal("KEY-2", Sdk.Find<TextBox>(preloaded, "textboxLicence").Text);
            preloaded.Close();
        }

        [Fact]
        public void Activate_ShowsTheLicenceServersRefusal()
        {
            // Product 500100 is configured with no saved licence files or credential, so the
            // activation request goes to the server, which refuses this key.
            var product = Sdk.ConfigureCatalogueProduct("500100");
            string error = null;
            Ralvino.Instance.LicensingErrorEvent += (s, e) => error = e.Error;
            var window = ShowActivationWindow(product);
            Sdk.Find<TextBox>(window, "textboxEmail").Text = "buyer@example.com";
            Sdk.Find<TextBox>(window, "textboxLicence").Text = "KEY-1";
            var activate = Sdk.Find<Button>(window, "btnActivate");

            // The refusal also opens a message box, possibly modal, so the OK click is scheduled
            // to run when it appears; otherwise PerformClick could block the test.
            Sdk.OnNextWindow<Form>(box => AnalyticsTests.Click(box, "OK"), activate.PerformClick);

            // Activate is disabled while the request runs; its return to enabled marks the reply
            // as handled.
            Assert.True(Sdk.PumpUntil(() => activate.Enabled));
            Assert.Equal("The licence KEY-1 is not valid for Photo Studio.", error);
            Assert.True(Sdk.Find<Button>(window, "btnBuyNow").Enabled && Sdk.Find<Button>(window, "btnCancel").Enabled);
            Assert.False(product.Activated);
            window.Close();
        }

        [Fact]
        public void BuyCancelAndForgotLicence_LeadOnFromTheActivationWindow()
        {
            Sdk.Configure();
            var product = Ralvino.Instance.Product;
            // A handler, even an empty one, is attached to TransactionCompleteEvent before Buy Now
            // is clicked.
            Ralvino.Instance.TransactionCompleteEvent += (s, e) => { };

            var window = ShowActivationWindow(product);
            var checkout = Sdk.OnNextWindow<CheckoutForm>(f => f.Close(), Sdk.Find<Button>(window, "btnBuyNow").PerformClick);
            Assert.Equal(product.ProductId, checkout.ProductID);
            Assert.False(window.Visible);

            window = ShowActivationWindow(product);
            var link = Sdk.Find<LinkLabel>(window, "linkForgotLicense");
            // OnLinkClicked is protected on LinkLabel, so reflection is the way to raise
            // LinkClicked as a user's click on the first link would.
            var onLinkClicked = typeof(LinkLabel).GetMethod("OnLinkClicked", BindingFlags.NonPublic | BindingFlags.Instance);
            var recovery = Sdk.OnNextWindow<LicenseRecoveryForm>(f => f.Close(), () => onLinkClicked.Invoke(link, new object[] { new LinkLabelLinkClickedEventArgs(link.Links[0]) }));
            Assert.Same(product, recovery.Product);

            Sdk.Find<Button>(window, "btnCancel").PerformClick();
            Assert.False(window.Visible);
        }

        [Fact]
        public void RecoveryWindow_ReportsTheServersAnswerAndTracksCancel()
        {
            var output = Sdk.ConfigureTrackedProduct();
            var product = Ralvino.Instance.Product;
            string error = null;
            Ralvino.Instance.RecoveryErrorEvent += (s, e) => error = e.Error;

            Ralvino.Instance.ShowLicenseRecoveryWindowForProduct(product, isDialog: false);
            var window = (LicenseRecoveryForm)Ralvino.Instance.LicenseRecoveryForm;

            Assert.Equal("Recover your license for Photo Studio", window.Text);
            var email = Sdk.Find<TextBox>(window, "tbEmail");
            var recover = Sdk.Find<Button>(window, "btnRecover");
            // The email box starts empty, and "nobody" has no '@' or domain, so Recover stays
            // disabled until a full address is typed.
            Assert.Equal("", email.Text);
            Assert.False(recover.Enabled);
            email.Text = "nobody";
            Assert.False(recover.Enabled);
            email.Text = "nobody@example.com";
            Assert.True(recover.Enabled);

            recover.PerformClick();
            Assert.True(Sdk.PumpUntil(() => error != null));
            Assert.Equal("No orders were found for nobody@example.com.", error);
            // A server refusal raises RecoveryErrorEvent but leaves the window open for another
            // try.
            Assert.True(window.Visible);

            Sdk.Find<Button>(window, "btnCancel").PerformClick();
            Assert.False(window.Visible);
            // Cancel both hides the window and sends an analytics close event, which reaches the
            // server log only after the UI thread handles further messages.
            Assert.True(Sdk.PumpUntil(() => output().Contains("event UI.activation.licenserecovery.close")));
        }

        [Fact]
        public void OverriddenWindows_AreTheOnesShown()
        {
            var output = Sdk.ConfigureTrackedProduct();
            var product = Ralvino.Instance.Product;
            // After these overrides, each Show call creates a HostWindow in place of the built-in
            // form and calls its Show, because isDialog is false.
            Ralvino.Instance.OverrideLicenseWindow<HostWindow>();
            Ralvino.Instance.OverrideLicenseRecoveryWindow<HostWindow>();
            Ralvino.Instance.OverrideProductInfoWindow<HostWindow>();

            Ralvino.Instance.ShowLicenseActivationWindowForProduct(product, null, isDialog: false);
            Ralvino.Instance.ShowLicenseRecoveryWindowForProduct(product, isDialog: false);
            Ralvino.Instance.ShowProductAccessWindowForProduct(product, null, isDialog: false);

            Assert.True(((HostWindow)Ralvino.Instance.LicenseForm).Shown);
            Assert.True(((HostWindow)Ralvino.Instance.LicenseRecoveryForm).Shown);
            Assert.True(((HostWindow)Ralvino.Instance.ProductForm).Shown);
            // The product access show event is still tracked when an overriding window is shown.
            Assert.True(Sdk.PumpUntil(() => output().Contains("event UI.productaccess.show")));
        }

        /// <summary>
        /// One class stands in for all three window interfaces, and its Shown flag records that the
        /// SDK called Show or ShowDialog on it.
        /// </summary>
        public class HostWindow : ILicenseWindow, ILicenseRecoveryWindow, IProductInfoWindow
        {
            public bool Shown;
            public NorroZo Product { get; set; }
            public event LicensingCompleteEventHandler LicensingCompleteEvent;
            public event LicensingErrorEventHandler LicensingErrorEvent;
            public event LicensingRecoveryCompleteEventHandler RecoveryCompleteEvent;
            public event LicensingRecoveryErrorEventHandler RecoveryErrorEvent;
            public void Show() { Shown = true; }
            public void ShowDialog() { Shown = true; }
        }
    }
}
