/*
 * Reasons carried by a RalvinoNetworkException; TlsChecker raises TlsVersionNotSupported.
 */
namespace SelviTo
{
    public enum RalvinoNetworkErrorCodes
    {
        Unknown,
        TlsVersionNotSupported
    }
}
