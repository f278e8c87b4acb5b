/*
 * Wraps a CheckoutControl in an 800 by 640 window and forwards its properties and options to it.
 * Each of the control's events is re-raised from the form with the form as sender, so a host
 * subscribes to the form only. The purchase begins when the window is first shown, so anything set
 * beforehand is in place by then.
 */
using System;
using System.Windows.Forms;
using SelviTo.Product;

namespace SelviTo.Checkout
{
    /// <summary>
    /// The checkout window: a docked CheckoutControl whose purchase starts when the window is shown.
    /// </summary>
    public class CheckoutForm : Form, ICheckout
    {
        public CheckoutControl CheckoutControl { get; }

        /// <summary>
        /// When true, no licensing follows a completed purchase.
        /// </summary>
        public bool HideLicensingControls { get; set; }

        public string VendorID
        {
            get { return CheckoutControl.VendorID; }
            set { CheckoutControl.VendorID = value; }
        }

        public string ProductID
        {
            get { return CheckoutControl.ProductID; }
            set { CheckoutControl.ProductID = value; }
        }

        public NorroZo Product
        {
            get { return CheckoutControl.Product; }
            set { CheckoutControl.Product = value; }
        }

        public string UserSubmittedEmail
        {
            set { CheckoutControl.UserSubmittedEmail = value; }
        }

        public event TransactionCompleteEventHandler TransactionCompleteEvent;
        public event TransactionBeginEventHandler TransactionBeginEvent;
        public event TransactionErrorEventHandler TransactionErrorEvent;
        public event PageSumbittedEventHandler PageSubmitted;
        public event LicensingStartingEventHandler LicensingStarting;

        public CheckoutForm()
        {
            // parent lets the control reach this form.
            CheckoutControl = new CheckoutControl { Dock = DockStyle.Fill, parent = this };
            Controls.Add(CheckoutControl);
            ClientSize = new System.Drawing.Size(800, 640);
            ShowIcon = false;
            Text = "Checkout";

            // Relays replace the sender with the form; the event arguments pass through unchanged.
            CheckoutControl.TransactionCompleteEvent += (s, e) => TransactionCompleteEvent?.Invoke(this, e);
            CheckoutControl.TransactionBeginEvent += (s, e) => TransactionBeginEvent?.Invoke(this, e);
            CheckoutControl.TransactionErrorEvent += (s, e) => TransactionErrorEvent?.Invoke(this, e);
            CheckoutControl.PageSubmitted += (s, e) => PageSubmitted?.Invoke(this, e);
            // HideLicensingControls is read when the event fires, so setting it at any time before
            // completion takes effect.
            CheckoutControl.LicensingStarting += (s, e) =>
            {
                if (!HideLicensingControls)
                {
                    LicensingStarting?.Invoke(this, e);
                }
            };
        }

        public void SetCheckoutOptions(CheckoutOptions options)
        {
            CheckoutControl.SetCheckoutOptions(options);
        }

        /// <summary>
        /// OnShown runs once, on first display, so showing the form is what starts the purchase
        /// rather than constructing it.
        /// </summary>
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            CheckoutControl.StartPurchase();
        }
    }
}
