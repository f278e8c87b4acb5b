/*
 * Carries no data; TransactionBeginEvent subscribers learn only that the event fired.
 */
using System;

namespace SelviTo.Checkout
{
    public class TransactionBeginEventArgs : EventArgs
    {

    }
}
