using System;
using System.Net;

namespace SelviTo.Web
{
    /// <summary>
    /// Refuses an https address while the process's enabled protocols lack TLS 1.2 or newer.
    /// </summary>
    internal class TlsChecker : ITlsChecker
    {
        /// <summary>
        /// TLS 1.3's value, which the net48 enum may lack.
        /// </summary>
        private const SecurityProtocolType Tls13 = (SecurityProtocolType)12288;

        public void TestForTLSVersion(string url)
        {
            if (!new Uri(url).Scheme.Equals(Uri.UriSchemeHttps, StringComparison.OrdinalIgnoreCase))
            {
                return;
            }

            var protocols = ServicePointManager.SecurityProtocol;
            // SystemDefault (0) leaves the choice to the operating system, which offers TLS 1.2.
            if (protocols == SecurityProtocolType.SystemDefault || (protocols & (SecurityProtocolType.Tls12 | Tls13)) != 0)
            {
                return;
            }

            throw new RalvinoNetworkException("TLS 1.2 or newer must be enabled to reach " + url, RalvinoNetworkErrorCodes.TlsVersionNotSupported);
        }
    }
}
