using System.Net;
using SelviTo.Product;
using Xunit;

namespace SelviTo.Tests
{
    public class ApiTests
    {
        [Fact]
        public void Activate_WithTheServerUnreachable_IsUnableToVerify()
        {
            Sdk.Configure();
            var product = Ralvino.Instance.Product;

            var state = Sdk.Wait<VerificationState>(done => { product.ActivateWithEmail("buyer@example.com", "KEY-1", (s, error) => done(s)); return true; });

            Assert.Equal(VerificationState.UnableToVerify, state);
            Assert.False(product.Activated);
        }

        [Fact]
        public void Requests_AreRefusedWithoutTls12()
        {
            Sdk.Configure();
            var enabled = ServicePointManager.SecurityProtocol;
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls;
            try
            {
                var error = Assert.Throws<RalvinoNetworkException>(() => Ralvino.Instance.Product.Refresh(ok => { }));
                Assert.Equal(RalvinoNetworkErrorCodes.TlsVersionNotSupported, error.ErrorCode);
            }
            finally
            {
                ServicePointManager.SecurityProtocol = enabled;
            }
        }
    }
}
