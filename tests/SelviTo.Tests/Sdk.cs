using System;
using System.IO;
using System.Threading;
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

        public static void Reset()
        {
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
            var done = new ManualResetEventSlim();
            T result = default(T);
            start(value => { result = value; done.Set(); });
            Assert.True(done.Wait(timeoutMs), "no result within the timeout");
            return result;
        }
    }
}
