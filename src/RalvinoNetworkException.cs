/*
 * Network error that may carry a RalvinoNetworkErrorCodes value; the constructors without a code
 * leave ErrorCode at the enum's default.
 */
namespace SelviTo
{
    public class RalvinoNetworkException : RalvinoException
    {
        public RalvinoNetworkErrorCodes ErrorCode { get; private set; }

        public RalvinoNetworkException():base()
        {
        }

        public RalvinoNetworkException(string message) : base(message)
        {
        }

        public RalvinoNetworkException(string message, RalvinoNetworkErrorCodes errorCode) : base(message)
        {
            ErrorCode = errorCode;
        }
    }
}
