using System;
using System.Threading;
using System.Windows.Forms;
using SelviTo;
using SelviTo.Product;

namespace ExampleHost
{
    /// <summary>
    /// A host application as a vendor writes it: it configures the SDK for its product and opens
    /// the product access window, from which Buy, Activate and Recover are reached.
    /// </summary>
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            // The SDK's web replies come back to this UI thread.
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());

            Ralvino.Configure("test-api-key", "1001", "500100", new NorroZoConfig
            {
                ProductName = "Photo Studio",
                VendorName = "Example Software",
                TrialType = TrialType.Limited,
                TrialLength = 14,
                TrialText = "Try every feature for 14 days",
                Price = 19.99m,
                Currency = "USD"
            });

            Ralvino.Instance.TransactionCompleteEvent += (sender, e) =>
                MessageBox.Show("Thank you for your order " + e.OrderID + ". Your license code is " + e.LicenseCode + ".");

            Ralvino.Instance.ShowProductAccessWindowForProduct(Ralvino.Instance.Product);
        }
    }
}
