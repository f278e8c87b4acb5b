/*
 * Payload that FireTransactionCompleteEvent passes to TransactionCompleteEvent handlers, holding
 * product, customer, license and order details plus a status; Flagged defaults to false.
 */
using System;

namespace SelviTo.Checkout
{
    public class TransactionCompleteEventArgs : EventArgs
    {

        public string ProductID { get; set; }

        public string UserEmail { get; set; }

        public string UserCountry { get; set; }
        public string LicenseCode { get; set; }

        public string OrderID { get; set; }

        public bool Flagged { get; set; } = false;

        public ProcessStatus ProcessStatus { get; set; }

    }
}
