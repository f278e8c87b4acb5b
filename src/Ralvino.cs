/*
 * Ralvino is the process-wide entry point: Configure builds the single instance under a lock,
 * creates the SDK product and starts analytics, and Instance throws until that has happened. The
 * Show methods resolve a license, product-access or recovery window from the service locator, or
 * build a new CheckoutForm. They detach the handlers from the previous window, attach them to the
 * new one, record a UI event and show the window either modally or modelessly. Handlers re-raise
 * the windows' transaction and licensing events on Ralvino's own events. A completed transaction
 * is kept in _lastCheckout, and the LicensingStarting handler later uses its email and license
 * code to activate or to prefill the activation window.
 */
using SelviTo.Analytics;
using SelviTo.Analytics.Internal;
using SelviTo.Checkout;
using SelviTo.Extensions;
using SelviTo.Licensing;
using SelviTo.Product;
using SelviTo.Util;
using SelviTo.Util.ServiceLocator;
using StructureMap;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Forms;

namespace SelviTo
{
    public class Ralvino : ICheckout, ILicense
    {
        /// <summary>
        /// Guards only creation and comparison inside Configure; the Instance getter reads
        /// _instance without taking it.
        /// </summary>
        private static readonly object _lock = new object();
        private static Ralvino _instance;

        
        /// <summary>
        /// The default that ShowCheckoutWindowForProduct falls back to when a call passes no
        /// options of its own.
        /// </summary>
        public CheckoutOptions CheckoutOptions { get; set; } = new CheckoutOptions();
        public NorroZo Product { get; private set; }
        public CheckoutForm CheckoutForm { get; private set; }
        public ILicenseWindow LicenseForm { get; private set; }
        public IProductInfoWindow ProductForm { get; private set; }
        public ILicenseRecoveryWindow LicenseRecoveryForm { get; private set; }

        public bool AllowWindowsDarkMode { get; set; } = false;
        
        /// <summary>
        /// Any value of zero or less means the factor has not been read yet; -1 starts it in that
        /// state so that ScalingFactor fetches it on first use.
        /// </summary>
        private float scalingFactor = -1;
        
        /// <summary>
        /// Configure must run first, and Reset sends this getter back to throwing.
        /// </summary>
        public static Ralvino Instance
        {
            get
            {
                if(_instance == null)
                {
                    throw new InvalidOperationException("Configure(...) has not yet been called. You must call this to configure the SelviTo before using the Instance property.");
                }

                return _instance;
            }
        }

        /// <summary>
        /// ShowCheckoutWindowForProduct refuses to open a checkout while this event has no
        /// subscriber.
        /// </summary>
        public event TransactionCompleteEventHandler TransactionCompleteEvent;

        /// <summary>
        /// Re-raised with this Ralvino as sender. TransactionBegin and TransactionComplete pass the
        /// checkout form's sender through instead.
        /// </summary>
        private void CheckoutControl_PageSubmitted(object sender, PageSubmittedEventArgs e)
        {
            if (PageSubmitted != null)
            {
                PageSubmitted.Invoke(this, e);
            }
        }

        public event TransactionBeginEventHandler TransactionBeginEvent;
        public event TransactionErrorEventHandler TransactionErrorEvent;
        public event PageSumbittedEventHandler PageSubmitted;
        /// <summary>
        /// Whether anything subscribes here decides which path CheckoutForm_LicensingStarting
        /// takes, and subscribers steer it through the event args.
        /// </summary>
        public event LicensingStartingEventHandler LicensingStarting;
        public event LicensingCompleteEventHandler LicensingCompleteEvent;
        public event LicensingErrorEventHandler LicensingErrorEvent;
        public event LicensingRecoveryCompleteEventHandler RecoveryCompleteEvent;
        public event LicensingRecoveryErrorEventHandler RecoveryErrorEvent;

        public List<NorroZo> AllProducts { get; private set; }
        public string ApiKey { get; private set; }
        public string VendorId { get; private set; }
        public string ProductId { get; private set; }

        /// <summary>
        /// Re-raised with this Ralvino as sender, like PageSubmitted.
        /// </summary>
        private void CheckoutControl_TransactionErrorEvent(object sender, TransactionErrorEventArgs e)
        {
            if (TransactionErrorEvent != null)
            {
                TransactionErrorEvent.Invoke(this, e);
            }
        }

        private void CheckoutControl_TransactionBeginEvent(object sender, TransactionBeginEventArgs e)
        {

            if (TransactionBeginEvent != null)
            {
                TransactionBeginEvent.Invoke(sender, e);
            }
        }

        /// <summary>
        /// Reads through the current CheckoutForm, so it needs a checkout window to have been set
        /// up by ShowCheckoutWindowForProduct first.
        /// </summary>
        public ProcessStatus ProcessStatus
        {
            get
            {
                return CheckoutForm.CheckoutControl.ProcessStatus;
            }
        }

        /// <summary>
        /// Writes only to the current form; the next ShowCheckoutWindowForProduct builds a new
        /// CheckoutForm that does not carry this value.
        /// </summary>
        public string UserSubmittedEmail
        {
            set
            {
                this.CheckoutForm.UserSubmittedEmail = value;
            }
        }

        /// <summary>
        /// Subscribers run before _lastCheckout is updated, so during the event _lastCheckout still
        /// holds the previous transaction, or null on the first one.
        /// </summary>
        private void CheckoutControl_TransactionCompleteEvent(object sender, TransactionCompleteEventArgs e)
        {
            if (TransactionCompleteEvent != null)
            {
                TransactionCompleteEvent.Invoke(sender, e);
            }
            _lastCheckout = e.ProcessStatus;
        }

        private void LicenseForm_LicensingErrorEvent(object sender, LicensingErrorEventArgs e)
        {
            if (LicensingErrorEvent != null)
            {
                LicensingErrorEvent.Invoke(sender, e);
            }
        }

        private void LicenseForm_LicensingCompleteEvent(object sender, LicensingCompleteEventArgs e)
        {
            if (LicensingCompleteEvent != null)
            {
                LicensingCompleteEvent.Invoke(sender, e);
            }
        }
        
        private void LicenseRecoveryForm_RecoveryErrorEvent(object sender, LicensingRecoveryErrorEventArgs e)
        {
            if (RecoveryErrorEvent != null)
            {
                RecoveryErrorEvent.Invoke(sender, e);
            }
        }
        
        private void LicenseRecoveryForm_RecoveryCompleteEvent(object sender, LicensingRecoveryCompleteEventArgs e)
        {
            if (RecoveryCompleteEvent != null)
            {
                RecoveryCompleteEvent.Invoke(sender, e);
            }
        }

        /// <summary>
        /// Registers the built-in window types in the container so the Setup methods can resolve
        /// them; later Override calls replace these registrations.
        /// </summary>
        private Ralvino(string apiKey, string vendorId, string productId)
        {
            ApiKey = apiKey;
            VendorId = vendorId;
            ProductId = productId;

            this.OverrideProductInfoWindow<NorroZoForm>();
            this.OverrideLicenseWindow<LicenseForm>();
            this.OverrideLicenseRecoveryWindow<LicenseRecoveryForm>();
        }

        /// <summary>
        /// Clears only the static reference, so Configure can build a fresh instance; the old
        /// instance and its container registrations stay as they were.
        /// </summary>
        internal void Reset()
        {
            _instance = null;
        }

        /// <summary>
        /// A repeated call with the same key, vendor and product returns without doing anything and
        /// ignores config; any difference throws. For example, Configure("k","v","p",c) followed by
        /// Configure("k","v","q",c) throws InvalidOperationException.
        /// </summary>
        public static void Configure(string apiKey, string vendorId, string productId, NorroZoConfig config)
        {
            if (apiKey.IsNullOrBlank())
            {
                throw new ArgumentException("ApiKey cannot be null or blank");
            }
            if (vendorId.IsNullOrBlank())
            {
                throw new ArgumentException("Vendor ID cannot be null or blank");
            }
            if (productId.IsNullOrBlank())
            {
                throw new ArgumentException("Product ID cannot be null or blank");
            }

            lock (_lock)
            {
                if (_instance == null)
                {
                    _instance = new Ralvino(apiKey, vendorId, productId);
                    // The configured product is always an SDK product, which
                    // ShowProductAccessWindowForProduct shows even when it is activated.
                    _instance.Product = NorroZo.CreateProduct(productId, ProductType.SDKProduct, config);

                    // Product tracking is set up before the internal tracker starts and logs
                    // App.launched, all while the lock is held.
                    _instance.SetupTrackingForProduct(_instance.Product);
                    ServiceLocator.Locator.GetInstance<IInternalTracker>().Start();
                    ServiceLocator.Locator.GetInstance<IInternalTracker>().AddEvent("App.launched", null);

                    return;
                }

                // string.Equals(string) is ordinal and case-sensitive, so "Key" and "key" count as
                // different values and lead to the throw.
                var configured = _instance.ApiKey.Equals(apiKey) && _instance.VendorId.Equals(vendorId) && _instance.ProductId.Equals(productId);

                if (configured)
                {
                    return;
                }

                throw new InvalidOperationException("Configure(...) has already been called to configure the SelviTo.");
            }
        }

        /// <summary>
        /// If the cached write-key JSON already has an entry for this product id, tracking starts
        /// at once. Otherwise IAnalyticsConfig fetches the tools, and tracking starts only when its
        /// callback reports true, possibly after this method has returned.
        /// </summary>
        public void SetupTrackingForProduct(NorroZo product)
        {
            if (product == null)
            {
                throw new RalvinoException(nameof(SetupTrackingForProduct) + ": cannot be called with a null product");
            }

            if (!string.IsNullOrEmpty(RalvinoSettings.Default.AnalyticsWriteKeys))
            {
                // JSON text of null deserialises to a null dictionary, which then falls through to
                // the remote lookup like a missing key.
                var dict = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, string>>(RalvinoSettings.Default.AnalyticsWriteKeys);
                if (dict != null && dict.ContainsKey(product.ProductId))
                {
                    StartTracking(product);
                    return;
                }

                ServiceLocator.Locator.GetInstance<IAnalyticsConfig>().GetToolsForProduct(product, (success) =>
                {
                    if (success == true)
                    {
                        StartTracking(product);
                    }
                });
            }
            else
            {
                ServiceLocator.Locator.GetInstance<IAnalyticsConfig>().GetToolsForProduct(product, (success) =>
                {
                    if (success == true)
                    {
                        StartTracking(product);
                    }
                });
            }
        }

        /// <summary>
        /// The tracker gets the product before Open is called, and the licensing start event is
        /// recorded only after the analytics helper has been started.
        /// </summary>
        private void StartTracking(NorroZo product)
        {
            ServiceLocator.Locator.GetInstance<ITracker>().Product = product;
            ServiceLocator.Locator.GetInstance<ITracker>().Open();
            ServiceLocator.Locator.GetInstance<IAnalyticsHelper>().StartTrackingForProduct(product);

            TrackTrialType(product);
        }

        /// <summary>
        /// With a limited trial and 3 days left, status is InTrial; with 0 left it is ExpiredTrial.
        /// Any activated product gets Activated. A product that is neither activated nor on a
        /// limited trial gets no status key at all, only trial_type FeatureTrial.
        /// </summary>
        private void TrackTrialType(NorroZo product)
        {
            if (product == null)
            {
                throw new RalvinoException(nameof(SetupTrackingForProduct) + ": cannot be called with a null product");
            }

            Dictionary<string, string> properties = new Dictionary<string, string>();

            if (product.Activated)
            {
                properties.Add("status", "Activated");
            }
            else if (product.TrialType == TrialType.Limited)
            {
                properties.Add("status", product.TrialDaysRemaining > 0 ? "InTrial" : "ExpiredTrial");
            }

            if (product.TrialType == TrialType.Limited)
            {
                properties.Add("trial_type", "TimeTrial");
            }
            else
            {                
                properties.Add("trial_type", "FeatureTrial");
            }

            ServiceLocator.Locator.GetInstance<ITracker>().AddEvent("PSDK.Licensing.Start", properties);
        }

        /// <summary>
        /// Passing null resets the stored options to a new default CheckoutOptions rather than
        /// keeping the old ones.
        /// </summary>
        public void SetCheckoutOptions(CheckoutOptions options)
        {
            CheckoutOptions = new CheckoutOptions();

            if (options != null)
            {
                CheckoutOptions = options;
            }            
        }

        /// <summary>
        /// product must not be null, because its ProductId is read for the event. Only the built-in
        /// LicenseForm receives config and is logged as ralvino; an overriding window is logged as
        /// seller and never sees config. With isDialog true the call blocks until the window
        /// closes.
        /// </summary>
        public void ShowLicenseActivationWindowForProduct(NorroZo product, LicenseWindowConfig config = null, bool isDialog = true)
        {
            SetupLicenseForm();
            LicenseForm.Product = product;

            var properties = new Dictionary<string, string>();
            properties.Add("product_id", product.ProductId);

            var form = LicenseForm as LicenseForm;
            if (form != null)
            {
                properties.Add("dialog_source", "ralvino");
                
                form.SetWindowConfig(config);
            }
            else
            {
                properties.Add("dialog_source", "seller");
            }
            ServiceLocator.Locator.GetInstance<IInternalTracker>().AddEvent("UI.activation.show", properties);

            if (isDialog)
            {
                LicenseForm.ShowDialog();
            }
            else
            {
                LicenseForm.Show();
            }
        }

        /// <summary>
        /// Returns false without showing anything when a parent or child product is already
        /// activated; SDK products are shown whatever their activation state, and then it returns
        /// true.
        /// </summary>
        public bool ShowProductAccessWindowForProduct(NorroZo product, ProductWindowConfig config = null, bool isDialog = true)
        {
            if(product.ProductType == ProductType.ParentProduct || product.ProductType == ProductType.ChildProduct)
            {
                if(product.Activated == true)
                {
                    return false;
                }
            }

            // Unlike the other Setup methods this one attaches no handlers, so the product
            // window's events are not forwarded onto Ralvino.
            SetupProductForm();
            ProductForm.Product = product;

            var properties = new Dictionary<string, string>();
            properties.Add("product_id", product.ProductId);

            var form = ProductForm as NorroZoForm;
            if (form != null)
            {
                properties.Add("dialog_source", "ralvino");

                form.SetWindowConfig(config);
            }
            else
            {
                properties.Add("dialog_source", "seller");
            }
            ServiceLocator.Locator.GetInstance<IInternalTracker>().AddEvent("UI.productaccess.show", properties);

            if (isDialog)
            {
                ProductForm.ShowDialog();
            }
            else
            {
                ProductForm.Show();
            }

            return true;
        }

        /// <summary>
        /// Works like the activation window, but takes no window config and only checks the
        /// resolved type when choosing between ralvino and seller.
        /// </summary>
        public void ShowLicenseRecoveryWindowForProduct(NorroZo product, bool isDialog = true)
        {
            var properties = new Dictionary<string, string>();
            properties.Add("product_id", product.ProductId);

            SetupLicenseRecoveryForm();
            LicenseRecoveryForm.Product = product;

            if (LicenseRecoveryForm is LicenseRecoveryForm)
            {
                properties.Add("dialog_source", "ralvino");
            }
            else
            {
                properties.Add("dialog_source", "seller");
            }
            ServiceLocator.Locator.GetInstance<IInternalTracker>().AddEvent("UI.activation.licenserecovery.show", properties);

            if (isDialog)
            {
                LicenseRecoveryForm.ShowDialog();
            }
            else
            {
                LicenseRecoveryForm.Show();
            }
        }

        /// <summary>
        /// Replaces the container registration, so it affects the next window resolved by a Show
        /// call, not any window that is already open.
        /// </summary>
        public void OverrideProductInfoWindow<T>() where T : IProductInfoWindow
        {
            ServiceLocator.Locator.Container.Configure(c =>
            {
                c.For<IProductInfoWindow>().Use<T>();
            });
        }

        public void OverrideLicenseRecoveryWindow<T>() where T : ILicenseRecoveryWindow
        {
            ServiceLocator.Locator.Container.Configure(c =>
            {
                c.For<ILicenseRecoveryWindow>().Use<T>();
            });
        }

        public void OverrideLicenseWindow<T>() where T : ILicenseWindow
        {
            ServiceLocator.Locator.Container.Configure(c =>
            {
                c.For<ILicenseWindow>().Use<T>();
            });
        }

        /// <summary>
        /// The form is created and wired before the product id and subscriber checks, so a throw
        /// still leaves the new form in place. With showInBrowser the form is never shown; the
        /// checkout page for the product opens in the default browser instead.
        /// </summary>
        public void ShowCheckoutWindowForProduct(NorroZo product, CheckoutOptions options = null, bool showInBrowser = false, bool isDialog = true, bool hideControls = false)
        {
            var properties = new Dictionary<string, string>();
            properties.Add("product_id", product.ProductId);

            SetupCheckoutForm(VendorId, product, hideControls: hideControls);
            if (this.CheckoutForm.ProductID.IsNullOrBlank())
            {
                throw new ArgumentNullException("Product ID must not be null or empty.");
            }

            if(TransactionCompleteEvent == null)
            {
                throw new InvalidOperationException("TransactionCompleteEvent event must be set BEFORE starting a checkout");
            }

            // Options passed per call apply to this form only and do not replace the stored
            // CheckoutOptions.
            CheckoutForm.SetCheckoutOptions(options ?? CheckoutOptions);

           ServiceLocator.Locator.GetInstance<IInternalTracker>().AddEvent("UI.checkout.show", properties);

            if (showInBrowser)
            {
                Process.Start(UrlManager.Instance.GetCheckoutPageUrl(product.ProductId));
                return;
            }

            if (isDialog)
            {
                CheckoutForm.ShowDialog();
            }
            else
            {
                CheckoutForm.Show();
            }
        }

        private bool _highDpiMode = false;
        /// <summary>
        /// Setting the property re-reads the native scaling factor whatever the new value is, so a
        /// display change is picked up when this is set again.
        /// </summary>
        public bool HighDpiMode
        {
            get
            {
                return _highDpiMode;
            }
            set
            {
                _highDpiMode = value;
                scalingFactor = NativeMethods.GetScalingFactor();
            }
        }
        /// <summary>
        /// Fetched lazily and cached: the first read with -1 calls the native method, and later
        /// reads return the cached value until HighDpiMode is set again.
        /// </summary>
        public float ScalingFactor
        {
            get
            {
                if (scalingFactor <= 0)
                {
                    scalingFactor = NativeMethods.GetScalingFactor();
                }
                return scalingFactor;
            }
        }

        /// <summary>
        /// Builds a new CheckoutForm on every call. A product takes precedence over productId,
        /// which is used only when product is null.
        /// </summary>
        private void SetupCheckoutForm(string vendorId, NorroZo product = null, string productId = null, bool hideControls = false)
        {
            // Detaching from the previous form stops it forwarding into Ralvino's events once it is
            // replaced.
            if (this.CheckoutForm != null)
            {
                this.CheckoutForm.TransactionCompleteEvent -= this.CheckoutControl_TransactionCompleteEvent;
                this.CheckoutForm.TransactionBeginEvent -= this.CheckoutControl_TransactionBeginEvent;
                this.CheckoutForm.TransactionErrorEvent -= this.CheckoutControl_TransactionErrorEvent;
                this.CheckoutForm.PageSubmitted -= this.CheckoutControl_PageSubmitted;
                this.CheckoutForm.LicensingStarting -= this.CheckoutForm_LicensingStarting;
            }

            this.CheckoutForm = new CheckoutForm();
            this.CheckoutForm.HideLicensingControls = hideControls;
            this.CheckoutForm.VendorID = vendorId;
            
            if (product != null)
            {
                this.CheckoutForm.Product = product;
            }
            else
            {
                this.CheckoutForm.ProductID = productId;
            }
            this.CheckoutForm.TransactionCompleteEvent += this.CheckoutControl_TransactionCompleteEvent;
            this.CheckoutForm.TransactionBeginEvent += this.CheckoutControl_TransactionBeginEvent;
            this.CheckoutForm.TransactionErrorEvent += this.CheckoutControl_TransactionErrorEvent;
            this.CheckoutForm.PageSubmitted += this.CheckoutControl_PageSubmitted;
            this.CheckoutForm.LicensingStarting += this.CheckoutForm_LicensingStarting;
        }

        /// <summary>
        /// With no subscribers, the activation window always opens prefilled from _lastCheckout.
        /// Subscribers can set AutoActivate to activate silently, which wins over everything else,
        /// or clear ShowActivationWindow to suppress the window. Both paths read _lastCheckout, so
        /// a transaction must have completed first.
        /// </summary>
        private void CheckoutForm_LicensingStarting(object sender, LicensingStartingEventArgs e)
        {
            if (LicensingStarting != null)
            {
                LicensingStarting.Invoke(this, e);

                if (e.AutoActivate)
                {
                    // Activation targets the configured SDK product, not the product the checkout
                    // was shown for, and the result is raised on Ralvino's own licensing events
                    // with this Ralvino as sender.
                    this.Product.ActivateWithEmail(this._lastCheckout.CustomerEmail, this._lastCheckout.LicenseCode, (state, error) =>
                    {
                        if (state == VerificationState.Verified)
                        {
                            this.LicensingCompleteEvent?.Invoke(this, new LicensingCompleteEventArgs());
                        }
                        else
                        {
                            this.LicensingErrorEvent?.Invoke(this, new LicensingErrorEventArgs(error));
                        }
                    });
                    return;
                }

                if (!e.ShowActivationWindow)
                {
                    return;
                }
            }

            var activationWindowConfig = new LicenseWindowConfig()
            {
                PreloadFields = true,
                UserEmail = _lastCheckout.CustomerEmail,
                LicenseCode = _lastCheckout.LicenseCode
            };

            this.ShowLicenseActivationWindowForProduct(this.Product, activationWindowConfig);
        }

        /// <summary>
        /// Detaching before resolving keeps a single subscription even if the container hands back
        /// the same window instance again.
        /// </summary>
        private void SetupLicenseForm()
        {
            if (this.LicenseForm != null)
            {
                this.LicenseForm.LicensingCompleteEvent -= this.LicenseForm_LicensingCompleteEvent;
                this.LicenseForm.LicensingErrorEvent -= this.LicenseForm_LicensingErrorEvent;
            }

            this.LicenseForm = ServiceLocator.Locator.GetInstance<ILicenseWindow>();
            this.LicenseForm.LicensingCompleteEvent += this.LicenseForm_LicensingCompleteEvent;
            this.LicenseForm.LicensingErrorEvent += this.LicenseForm_LicensingErrorEvent;
        }

        private void SetupProductForm()
        {
            this.ProductForm = ServiceLocator.Locator.GetInstance<IProductInfoWindow>();
        }

        private void SetupLicenseRecoveryForm()
        {
            if (this.LicenseRecoveryForm != null)
            {
                this.LicenseRecoveryForm.RecoveryCompleteEvent -= this.LicenseRecoveryForm_RecoveryCompleteEvent;
                this.LicenseRecoveryForm.RecoveryErrorEvent -= this.LicenseRecoveryForm_RecoveryErrorEvent;
            }

            this.LicenseRecoveryForm = ServiceLocator.Locator.GetInstance<ILicenseRecoveryWindow>();
            this.LicenseRecoveryForm.RecoveryCompleteEvent += this.LicenseRecoveryForm_RecoveryCompleteEvent;
            this.LicenseRecoveryForm.RecoveryErrorEvent += this.LicenseRecoveryForm_RecoveryErrorEvent;
        }

        /// <summary>
        /// Null until the first TransactionComplete; set after that event's subscribers have run.
        /// </summary>
        private ProcessStatus _lastCheckout;
    }
}
