using System;

namespace SelviTo
{
    /// <summary>
    /// Base type for SDK errors. Catching it also catches RalvinoNetworkException.
    /// </summary>
    public class RalvinoException : Exception
    {
        public RalvinoException()
        {
        }

        public RalvinoException(string message)
            : base(message)
        {
        }
    }
}
