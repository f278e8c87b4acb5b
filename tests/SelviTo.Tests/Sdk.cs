using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Diagnostics;
using SelviTo.Extensions;
using SelviTo.Product;
using SelviTo.Util;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SelviTo.Tests
{
    /// <summary>
    /// Configures the SDK as a host does, each time for a product id of its own.
    /// </summary>
    internal static class Sdk
    {
        public const string ApiKey = "test-api-key";
        public const string VendorId = "1001";

        public static string NewProductId()
        {
            return (100000 + Math.Abs(Guid.NewGuid().GetHashCode() % 899999)).ToString();
        }

        public static NorroZoConfig TrialConfig(int days = 14)
        {
            return new NorroZoConfig
            {
                ProductName = "Test Product",
                VendorName = "Test Vendor",
                TrialType = TrialType.Limited,
                TrialLength = days,
                TrialText = "Try it",
                Price = 9.99m,
                Currency = "USD"
            };
        }

        /// <summary>
        /// Runs the test as a host's UI thread: the SDK's web replies come back to this thread,
        /// and are handled while a test waits.
        /// </summary>
        public static void OnUiThread()
        {
            if (!(SynchronizationContext.Current is WindowsFormsSynchronizationContext))
            {
                SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            }
        }

        /// <summary>
        /// Handles the UI thread's messages until the condition holds or the time is up.
        /// </summary>
        public static bool PumpUntil(Func<bool> condition, int timeoutMs = 20000)
        {
            var clock = Stopwatch.StartNew();
            while (!condition() && clock.ElapsedMilliseconds < timeoutMs)
            {
                Application.DoEvents();
                Thread.Sleep(5);
            }
            return condition();
        }

        public static void Reset()
        {
            OnUiThread();
            try
            {
                Ralvino.Instance.Reset();
            }
            catch (InvalidOperationException)
            {
            }
        }

        /// <summary>
        /// Starts the SDK afresh for a new product and returns that product's id.
        /// </summary>
        public static string Configure(NorroZoConfig config = null)
        {
            Reset();
            var productId = NewProductId();
            Ralvino.Configure(ApiKey, VendorId, productId, config ?? TrialConfig());
            return productId;
        }

        /// <summary>
        /// Starts the SDK afresh for a product of the stand-in server's catalogue, as on a machine
        /// that has never run it.
        /// </summary>
        public static NorroZo ConfigureCatalogueProduct(string productId, NorroZoConfig config = null)
        {
            Reset();
            File.Delete(ProductFilePath(productId, ".padl"));
            File.Delete(ProductFilePath(productId, ".spadl"));
            Util.ServiceLocator.ServiceLocator.Locator.GetInstance<Security.ICredentialManager>().RemoveCredential(productId);
            Ralvino.Configure(ApiKey, VendorId, productId, config ?? new NorroZoConfig { ProductName = "Photo Studio" });
            return Ralvino.Instance.Product;
        }

        /// <summary>
        /// Points the SDK at another server while the action runs.
        /// </summary>
        public static void WithServerAt(string url, Action action)
        {
            var original = UrlManager.Instance.ServerUrl;
            UrlManager.Instance.ServerUrl = url;
            try
            {
                action();
            }
            finally
            {
                UrlManager.Instance.ServerUrl = original;
            }
        }

        /// <summary>
        /// Starts the SDK for the catalogue's product 500100 and waits until its analytics are
        /// set up; returns the server's output from before the start.
        /// </summary>
        public static Func<string> ConfigureTrackedProduct()
        {
            RalvinoSettings.Default.AnalyticsOptedIn = true;
            var output = ServerOutputFromNow();
            ConfigureCatalogueProduct("500100");
            Assert.True(PumpUntil(() => output().Contains("event PSDK.Licensing.Start write_key=write-key-500100")));
            return output;
        }

        /// <summary>
        /// Acts on the next window of type T that opens while the call runs (a modal one
        /// included), and returns it.
        /// </summary>
        public static T OnNextWindow<T>(Action<T> act, Action call) where T : Form
        {
            var before = Application.OpenForms.OfType<T>().ToList();
            T seen = null;
            var timer = new System.Windows.Forms.Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                var window = Application.OpenForms.OfType<T>().LastOrDefault(f => !before.Contains(f) && f.Visible);
                if (window != null)
                {
                    timer.Stop();
                    seen = window;
                    act(window);
                }
            };
            timer.Start();
            call();
            PumpUntil(() => seen != null, 10000);
            timer.Dispose();
            Assert.NotNull(seen);
            return seen;
        }

        public static T Find<T>(Control root, string name) where T : Control
        {
            return root.Controls.Find(name, true).OfType<T>().Single();
        }

        public static void CloseWindows()
        {
            foreach (var form in Application.OpenForms.Cast<Form>().ToList())
            {
                form.Close();
            }
        }

        /// <summary>
        /// What the stand-in server has printed since this call, its events among them.
        /// </summary>
        public static Func<string> ServerOutputFromNow()
        {
            var path = Environment.GetEnvironmentVariable("SELVITO_SERVER_LOG");
            var start = new FileInfo(path).Length;
            return () =>
            {
                using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    stream.Seek(start, SeekOrigin.Begin);
                    return new StreamReader(stream).ReadToEnd();
                }
            };
        }

        public static string ProductFilePath(string productId, string extension)
        {
            var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), AssemblyHelper.GetEntryAssemblyName());
            return Path.Combine(folder, productId.ToBase64String() + extension);
        }

        /// <summary>
        /// Waits for an asynchronous result, failing the test after the timeout.
        /// </summary>
        public static T Wait<T>(Func<Action<T>, bool> start, int timeoutMs = 20000)
        {
            var done = false;
            T result = default(T);
            start(value => { result = value; done = true; });
            Assert.True(PumpUntil(() => done, timeoutMs), "no result within the timeout");
            return result;
        }
    }
}
