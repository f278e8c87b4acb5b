/*
 * Carries the error text that SendErrorAsync delivers to TransactionErrorEvent handlers; it is
 * null by default.
 */
using System;

namespace SelviTo.Checkout
{
    public class TransactionErrorEventArgs : EventArgs
    {
        public string Error { get; set; } = null;
    }
}
