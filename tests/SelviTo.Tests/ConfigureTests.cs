/*
 * Covers Ralvino.Configure and the product files it writes: the argument checks, the single
 * configured instance, the encrypted .padl and .spadl files, and how the trial is computed from
 * them. Several tests create the product again from its id with NorroZo.CreateProduct to prove
 * that its state survives a restart. Others alter a file or the stored credential to make the
 * trial expire.
 */
using System;
using System.IO;
using SelviTo.Product;
using SelviTo.Security;
using SelviTo.Util.ServiceLocator;
using Xunit;

namespace SelviTo.Tests
{
    public class ConfigureTests
    {
        [Fact]
        public void Configure_CreatesTheSdkProductAndStartsItsTrial()
        {
            // Configure returns the new product id, and both of its files exist right after the
            // call.
            var productId = Sdk.Configure();

            var product = Ralvino.Instance.Product;
            Assert.Equal(productId, product.ProductId);
            Assert.Equal(ProductType.SDKProduct, product.ProductType);
            Assert.Equal("Test Product", product.ProductName);
            Assert.Equal(14, product.TrialDaysRemaining);
            Assert.False(product.Activated);
            Assert.True(File.Exists(Sdk.ProductFilePath(productId, ".padl")));
            Assert.True(File.Exists(Sdk.ProductFilePath(productId, ".spadl")));
        }

        [Fact]
        public void Configure_RefusesMissingIdsAndAChangedConfiguration()
        {
            Sdk.Reset();
            // Before any Configure call, reading Instance throws instead of returning null.
            Assert.Throws<InvalidOperationException>(() => Ralvino.Instance);
            // Whitespace, empty and null ids are each refused with ArgumentException.
            Assert.Throws<ArgumentException>(() => Ralvino.Configure(" ", Sdk.VendorId, "1", null));
            Assert.Throws<ArgumentException>(() => Ralvino.Configure(Sdk.ApiKey, "", "1", null));
            Assert.Throws<ArgumentException>(() => Ralvino.Configure(Sdk.ApiKey, Sdk.VendorId, null, null));

            var productId = Sdk.Configure();
            var configured = Ralvino.Instance;

            // Configuring again with the same ids keeps the existing instance, but a different
            // product id is refused.
            Ralvino.Configure(Sdk.ApiKey, Sdk.VendorId, productId, null);
            Assert.Same(configured, Ralvino.Instance);
            Assert.Throws<InvalidOperationException>(() => Ralvino.Configure(Sdk.ApiKey, Sdk.VendorId, Sdk.NewProductId(), null));
        }

        [Fact]
        public void ProductFiles_AreEncryptedAndReadBackOnTheNextStart()
        {
            var productId = Sdk.Configure();
            var started = Ralvino.Instance.Product.TrialStartDate;

            foreach (var extension in new[] { ".padl", ".spadl" })
            {
                // Neither the product name nor its id appears as plain text in either file.
                var text = File.ReadAllText(Sdk.ProductFilePath(productId, extension));
                Assert.DoesNotContain("Test Product", text);
                Assert.DoesNotContain(productId, text);
            }

            var reloaded = NorroZo.CreateProduct(productId);

            Assert.Equal("Test Product", reloaded.ProductName);
            Assert.Equal("Test Vendor", reloaded.VendorName);
            Assert.Equal(TrialType.Limited, reloaded.TrialType);
            Assert.Equal(14, reloaded.TrialLength);
            Assert.Equal(started, reloaded.TrialStartDate);
            Assert.Equal(14, reloaded.TrialDaysRemaining);
        }

        [Fact]
        public void Trial_ExpiresWhenTheStoredCredentialDoesNotMatchAndResetRestartsIt()
        {
            var productId = Sdk.Configure(Sdk.TrialConfig(days: 7));
            // A stored credential that does not match makes the product read as expired.
            // ResetTrial restores the 7 days and saves them, as the reload below shows.
            ServiceLocator.Locator.GetInstance<ICredentialManager>().SetCredential(productId, "copied-from-another-machine");

            var copied = NorroZo.CreateProduct(productId);
            Assert.Equal(0, copied.TrialDaysRemaining);

            copied.ResetTrial();
            Assert.Equal(7, copied.TrialDaysRemaining);
            Assert.Equal(7, NorroZo.CreateProduct(productId).TrialDaysRemaining);
        }

        [Fact]
        public void Trial_ExpiresWhenTheLicenceFileIsDeleted()
        {
            var productId = Sdk.Configure();
            // Without the .spadl file the trial counts as ended, not restarted.
            File.Delete(Sdk.ProductFilePath(productId, ".spadl"));

            Assert.Equal(0, NorroZo.CreateProduct(productId).TrialDaysRemaining);
        }

        [Fact]
        public void ProductFile_WrittenAfterItWasFoundMissing_CanBeDeleted()
        {
            // The container builds an IFile for the given file name before that file exists.
            // Exists therefore starts false, Write creates the file and DeleteFile removes it from
            // disk.
            var file = ServiceLocator.Locator.Container.With<string>(Sdk.NewProductId() + ".padl").GetInstance<IO.IFile>();
            Assert.False(file.Exists);

            file.Write("{}");
            Assert.True(file.Exists);

            file.DeleteFile();
            Assert.False(File.Exists(file.FilePath));
        }

        [Fact]
        public void ScalingFactor_IsMeasuredOnThisDisplay()
        {
            Sdk.Configure();
            float measured;
            using (var graphics = System.Drawing.Graphics.FromHwnd(IntPtr.Zero))
            {
                // DPI is divided by 96, the 100% baseline, so a display at 144 DPI gives a factor
                // of 1.5.
                measured = graphics.DpiY / 96f;
            }

            Assert.Equal(measured, Ralvino.Instance.ScalingFactor);
            // Turning on HighDpiMode leaves the scaling factor at the value measured from the
            // display.
            Ralvino.Instance.HighDpiMode = true;
            Assert.True(Ralvino.Instance.HighDpiMode);
            Assert.Equal(measured, Ralvino.Instance.ScalingFactor);
        }
    }
}
