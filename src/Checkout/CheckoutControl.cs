/*
 * A WinForms user control that runs a purchase inside an embedded web browser, with a loading
 * spinner and a status label drawn over it. Both constructors build the child controls, fetch an
 * IWebBrowser from the service locator, attach the embedded browser to it, and only then create a
 * CheckoutControlController and call SetupControl. StartPurchase validates the IDs, the event
 * subscriptions and the price overrides, then hands off to the controller. Outcomes come back
 * through the internal Fire methods, which re-raise them as public events, and through properties
 * with internal setters such as LicenseCode and OrderID.
 */
using SelviTo.Extensions;
using SelviTo.Product;
using SelviTo.Util;
using SelviTo.Util.ServiceLocator;
using SelviTo.Web;
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace SelviTo.Checkout
{
    public class CheckoutControl : UserControl, ICheckout
    {
        private ProcessStatus _processStatus;

        /// <summary>
        /// Assigned in every constructor after WebBrowser is wired; the forwarding members
        /// (ShowLoadingCircle, StartPurchase, WebBrowserVersion, LaunchDefaultBrowser) all
        /// dereference it.
        /// </summary>
        internal CheckoutControlController controller;

        public Form parent;

        private IContainer components;

        private System.Windows.Forms.WebBrowser webBrowser;

        internal LoadingCircle loadingCircle;

        internal Label labelCompleting;

        /// <summary>
        /// The DefaultValue attribute matches the initializer, so the designer only serializes the
        /// property when it differs from 60.
        /// </summary>
        [DefaultValue(60)]
        public int TimeOut { get; set; } = 60;

        /// <summary>
        /// The text lives in labelCompleting itself, so this property and the label always agree;
        /// the default matches the text set in InitializeComponent.
        /// </summary>
        [DefaultValue("Completing Purchase")]
        public string CompletingPurchaseText
        {
            private get { return this.labelCompleting.Text; }
            set { this.labelCompleting.Text = value; }
        }

        public bool TransactionComplete { get; internal set; }

        public string VendorID { internal get; set; }

        public string AppName { internal get; set; }

        public string ProductID { internal get; set; }

        private NorroZo _product;

        public NorroZo Product
        {
            internal get { return _product; }
            // Setting Product also copies its ProductId into ProductID, which is what
            // StartPurchase validates; assigning null throws a NullReferenceException on that
            // copy.
            set
            {
                _product = value;
                this.ProductID = _product.ProductId;
            }
        }

        /// <summary>
        /// Stores the License Code that may be returned by the processing system.
        /// </summary>
        public string LicenseCode { get; internal set; }

        /// <summary>
        /// Stores the Locker ID that may be returned by the processing system.
        /// </summary>
        public string LockerID { get; internal set; }

        /// <summary>
        /// Stores the Order ID that may be returned by the processing system.
        /// </summary>
        public string OrderID { get; internal set; }

        /// <summary>
        /// Stores the User's email once the transaction is complete.
        ///
        /// Use UserSubmittedEmail, if you need the email before a transaction is complete.
        ///
        /// </summary>
        public string CustomerEmail { get; internal set; }

        public ProcessStatus ProcessStatus
        {
            get { return _processStatus; }
            set { _processStatus = value; }
        }

        public string WebBrowserVersion { get { return controller.WebBrowserVersion; } }

        public event TransactionCompleteEventHandler TransactionCompleteEvent;

        public event TransactionBeginEventHandler TransactionBeginEvent;

        public event TransactionErrorEventHandler TransactionErrorEvent;

        public event PageSumbittedEventHandler PageSubmitted;

        public event LicensingStartingEventHandler LicensingStarting;

        /// <summary>
        /// Get-only, so it is set only in the constructors, where it receives the designer-created
        /// webBrowser.
        /// </summary>
        internal IWebBrowser WebBrowser { get; }

        public string UserCountry { get; set; }
        public string UserSubmittedEmail { get; set; }
        public string PaymentMethod { get; internal set; }
        public string PaypalUrl { get; internal set; }

        public string AppVersion { internal get; set; } = "1.0";
        public string SDKVersion { internal get; set; } = "1.0";

        /// <summary>
        /// Starts as an empty options object; SetCheckoutOptions(null) keeps whatever is already
        /// here.
        /// </summary>
        public CheckoutOptions CheckoutOptions { get; set; } = new CheckoutOptions();

        // Allow for when Form builder wants to use us.
        public CheckoutControl()
        {
            // InitializeComponent must run first because it creates the webBrowser field that is
            // handed to WebBrowser two lines later.
            InitializeComponent();
            this.WebBrowser = ServiceLocator.Locator.GetInstance<IWebBrowser>();
            this.WebBrowser.Browser = webBrowser;
            controller = new CheckoutControlController(this);
            controller.SetupControl();
        }

        public CheckoutControl(string VendorID, string ProductID, string AppName, CheckoutOptions Options = null)
        {
            InitializeComponent();
            // The IDs and options are stored before the controller is created, so SetupControl
            // already sees them.
            this.VendorID = VendorID;
            this.ProductID = ProductID;
            this.AppName = AppName;
            SetCheckoutOptions(Options);
            this.WebBrowser = ServiceLocator.Locator.GetInstance<IWebBrowser>();
            this.WebBrowser.Browser = webBrowser;
            controller = new CheckoutControlController(this);
            controller.SetupControl();
        }

        public void SetCheckoutOptions(CheckoutOptions options)
        {
            if (options == null)
                return;

            this.CheckoutOptions = options;
        }

        public void ShowLoadingCircle(bool showLabel = false)
        {
            controller.ShowLoadingCircle(showLabel);
        }

        public void HideLoadingCircle(bool showLabel = false)
        {
            controller.HideLoadingCircle();
        }

        /// <summary>
        /// A new worker is created on each call, and its DoWork only copies the string into
        /// e.Result. BackgroundWorker raises RunWorkerCompleted through the synchronization context
        /// captured by RunWorkerAsync, so when this is called from the UI thread, subscribers get
        /// the error back on that thread.
        /// </summary>
        internal void SendErrorAsync(string errorString)
        {
            BackgroundWorker backgroundWorker1 = new BackgroundWorker();
            backgroundWorker1.DoWork += FireErrorEvent;
            backgroundWorker1.RunWorkerCompleted += SendError_RunWorkerCompleted;
            backgroundWorker1.RunWorkerAsync(errorString);
        }

        private void FireErrorEvent(object sender, DoWorkEventArgs e)
        {
            e.Result = e.Argument;
        }

        private void SendError_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Fire this on main UI thread, to allow "sane" version of this control.
            var args = new TransactionErrorEventArgs();
            args.Error = e.Result as string;
            // With no subscriber the error is dropped without any exception.
            TransactionErrorEvent?.Invoke(this, args);
        }

        internal void FireTransactionCompleteEvent(TransactionCompleteEventArgs e)
        {
            TransactionCompleteEvent?.Invoke(this, e);
        }

        internal void FireTransactionBeginEvent()
        {
            var args = new TransactionBeginEventArgs();
            TransactionBeginEvent?.Invoke(this, args);
        }

        internal void FirePageSubmittedEvent(PageSubmittedEventArgs e)
        {
            // This is a little differnt, we just pass through for our "outer" code
            PageSubmitted?.Invoke(this, e);
        }

        internal void FireLicensingStartingEvent(LicensingStartingEventArgs e)
        {
            LicensingStarting?.Invoke(this, e);
        }

        public void StartPurchase()
        {
            // The checks run in a fixed order, and the first failure throws before anything
            // starts. For example, ProductID "12a" fails the numeric check even when VendorID is
            // empty.
            if (string.IsNullOrEmpty(this.ProductID))
                throw new InvalidOperationException("Product ID must be set BEFORE starting purchase");
            if (!ProductID.IsNumeric())
                throw new InvalidOperationException("Product ID should be an Numeric value");
            if (string.IsNullOrEmpty(this.VendorID))
                throw new InvalidOperationException("Vendor ID must be set BEFORE starting purchase");
            if (!VendorID.IsNumeric())
                throw new InvalidOperationException("Vendor ID should be a Numeric Value");

            // Completion has no other outlet, so a subscriber is required; the begin and error
            // events stay optional.
            if (TransactionCompleteEvent is null)
                throw new InvalidOperationException(
                    "TransactionCompleteEvent event must be set BEFORE starting purchase");

            // Every fixed and recurring price override needs a non-empty Authorization. A single
            // blank entry in either list aborts the purchase.
            if (this.CheckoutOptions?.PriceOverrides.Prices != null)
            {
                for(int i = 0; i <  this.CheckoutOptions.PriceOverrides.Prices.Count; i++)
                {
                    if (string.IsNullOrEmpty(this.CheckoutOptions.PriceOverrides.Prices[i].Authorization))
                        throw new InvalidOperationException("Price changes requires Authorization to be set in each PriceOverride structure");
                }
            }

            if (this.CheckoutOptions?.PriceOverrides.RecurringPrices != null)
            {
                for (int i = 0; i < this.CheckoutOptions.PriceOverrides.RecurringPrices.Count; i++)
                {
                    if (string.IsNullOrEmpty(this.CheckoutOptions.PriceOverrides.RecurringPrices[i].Authorization))
                        throw new InvalidOperationException("Recurring Price changes requires Authorization to be set in each PriceOverride structure");
                }
            }

            // Start the process.
            controller.StartPurchase();
        }

        internal void LaunchDefaultBrowser()
        {
            controller.LaunchDefaultBrowser();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// The label is added first and so sits on top of the z-order, then the spinner, with the
        /// browser at the back. The spinner and the browser both fill the control, and the label is
        /// anchored to None so it stays centered.
        /// </summary>
        private void InitializeComponent()
        {
            this.webBrowser = new System.Windows.Forms.WebBrowser();
            this.labelCompleting = new System.Windows.Forms.Label();
            this.loadingCircle = new LoadingCircle();
            this.SuspendLayout();
            // 
            // webBrowser
            // 
            this.webBrowser.Dock = System.Windows.Forms.DockStyle.Fill;
            this.webBrowser.IsWebBrowserContextMenuEnabled = false;
            this.webBrowser.Location = new System.Drawing.Point(0, 0);
            this.webBrowser.MinimumSize = new System.Drawing.Size(20, 20);
            this.webBrowser.Name = "webBrowser";
            this.webBrowser.Size = new System.Drawing.Size(150, 150);
            this.webBrowser.TabIndex = 0;
            this.webBrowser.WebBrowserShortcutsEnabled = false;
            // 
            // labelCompleting
            // 
            this.labelCompleting.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.labelCompleting.BackColor = System.Drawing.SystemColors.Window;
            this.labelCompleting.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.labelCompleting.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelCompleting.ForeColor = System.Drawing.Color.DimGray;
            this.labelCompleting.Location = new System.Drawing.Point(0, 0);
            this.labelCompleting.Margin = new System.Windows.Forms.Padding(0);
            this.labelCompleting.Name = "labelCompleting";
            this.labelCompleting.Size = new System.Drawing.Size(300, 29);
            this.labelCompleting.TabIndex = 2;
            this.labelCompleting.Text = "Completing Purchase";
            this.labelCompleting.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // loadingCircle
            // 
            this.loadingCircle.Active = false;
            this.loadingCircle.BackColor = System.Drawing.SystemColors.Window;
            this.loadingCircle.Color = System.Drawing.Color.Black;
            this.loadingCircle.Dock = System.Windows.Forms.DockStyle.Fill;
            this.loadingCircle.InnerCircleRadius = 16;
            this.loadingCircle.Location = new System.Drawing.Point(0, 0);
            this.loadingCircle.Margin = new System.Windows.Forms.Padding(6);
            this.loadingCircle.Name = "loadingCircle";
            this.loadingCircle.NumberSpoke = 24;
            this.loadingCircle.OuterCircleRadius = 18;
            this.loadingCircle.RotationSpeed = 100;
            this.loadingCircle.Size = new System.Drawing.Size(300, 288);
            this.loadingCircle.SpokeThickness = 2;
            this.loadingCircle.StylePreset = LoadingCircle.StylePresets.IE7;
            this.loadingCircle.TabIndex = 1;
            this.loadingCircle.Text = "loadingCircle1";
            // 
            // CheckoutControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(12F, 25F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.labelCompleting);
            this.Controls.Add(this.loadingCircle);
            this.Controls.Add(this.webBrowser);
            this.Margin = new System.Windows.Forms.Padding(6);
            this.Name = "CheckoutControl";
            this.Size = new System.Drawing.Size(300, 288);
            this.ResumeLayout(false);

        }
    }
}
