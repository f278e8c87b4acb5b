/*
 * Manages one licensed product's local state and its calls to the Ralvino API. Each product keeps
 * two encrypted files whose names come from its Base64 id: a .padl product file holding name,
 * prices, trial settings and verify dates, and a .spadl license file holding the trial start,
 * license code and hash, and activation details. A hashed trial credential is also kept in the
 * credential manager. CreateProduct loads or creates these files, Refresh and GetPrices pull
 * product data from the server, and ActivateWithEmail, VerifyActivation and Deactivate change the
 * activation. On load the stored credential is compared with the license file, so a deleted or
 * mismatched license file expires the trial.
 */
using Newtonsoft.Json;
using SelviTo.Util;
using SelviTo.Util.ServiceLocator;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Text;


using SelviTo.Api;
using SelviTo.Security;
using SelviTo.Extensions;
using SelviTo.IO;
using SelviTo.Analytics;
using SelviTo.Analytics.Internal;

namespace SelviTo.Product
{
    public class NorroZo
    {
        /// <summary>
        /// Encryption keys for the product file and the license file. The constructor derives both
        /// from the product id, so the same id always decrypts its own files.
        /// </summary>
        private string productEncryption;
        private string licenseEncryption;

        /// <summary>
        /// Handles to this product's .padl and .spadl files. They stay null when the object is
        /// built without an id.
        /// </summary>
        private IFile padlFile;
        private IFile spadlFile;

        /// <summary>
        /// Prefixed to license bytes in HashLicense and to the trial credential string. A different
        /// value changes every hash, so stored LicenseCodeHash values and trial credentials would
        /// no longer match.
        /// </summary>
        private const string padSecret = "<LICENSE_SALT>";

        /**
        Id of the product being checked.
        */
        public string ProductId { get; private set; }
        public string VendorName { get; private set; }
        public string ProductName { get; private set; }
        /// <summary>
        /// Takes the values None, Limited or Unlimited as Refresh uses them. It is set from the
        /// configuration, from the product file, or from the server trial data.
        /// </summary>
        public TrialType TrialType { get; private set; }
        public string TrialText { get; private set; }

        /**
        Date in which the product is started.
        This is NOT the date of which the license file was created, this is the date that the software was first initialized on the machine.
        */
        public DateTime TrialStartDate { get; private set; }

        /**
        How many days remain of the trial.
        */
        public int TrialDaysRemaining
        {
            get
            {
                if (TrialType == TrialType.Limited && TrialStartDate != default(DateTime))
                {
                    // The result is in whole days rounded up. For example, if the trial started 10
                    // days and 12 hours ago with a TrialLength of 14, 3.5 days remain and the
                    // result is 4. After the end the value can go below zero. An expired trial,
                    // whose start date is default, returns 0.
                    return (int)Math.Ceiling((TrialStartDate.AddDays(TrialLength) - DateTime.Now).TotalDays);
                }
                else
                {
                    return 0;
                }
            }
        }
        /// <summary>
        /// Counted in days, because it is passed to AddDays. A server duration of -99999 makes
        /// Refresh set TrialType to Unlimited.
        /// </summary>
        public int TrialLength { get; private set; }

        /**
        License string inputted to the SDK by the user.
        */
        public string LicenseCode { get; private set; }

        /**
        A hash of the license, this used to check verify that a license is valid.
        */
        public string LicenseCodeHash { get; private set; }
        /// <summary>
        /// Stays default unless the server reports that the license expires and sends an expiry
        /// time.
        /// </summary>
        public DateTime LicenseExpiryDate { get; private set; }

        /**
        Email that is last used to Activate this product. Will be null if the product has never been activated.
        */
        public string ActivationEmail { get; private set; }
        /// <summary>
        /// Device identifier recorded on successful activation and restored from the license file.
        /// UpdateLicenseFile treats a non-empty value as a sign that the license data is intact.
        /// </summary>
        internal string licenseUUID;

        public bool Activated
        {
            get
            {
                // Needs a non-blank code and hash and a stored hash equal to one recomputed from
                // LicenseCode. A license file edited to hold a different code therefore reads as
                // not activated.
                if (!LicenseCode.IsNullOrBlank() && !LicenseCodeHash.IsNullOrBlank() && LicenseIsValid()) return true;
                else return false;
            }
        }

        /**
        Id of which the instance of the product was activated.
        Will be null if product has never been activated.
        */
        public string ActivationId { get; private set; }
        /// <summary>
        /// Local time of the last successful activation. DestroyActivation resets it to default.
        /// </summary>
        public DateTime ActivationDate { get; private set; }

        /**
        Last date a verification of the license was attempted.
        */
        public DateTime LastVerifyDate { get; private set; }

        /**
        Last date and time that the product was successfully verified.
        */
        public DateTime LastSuccessfulVerifiedDate { get; private set; }

        /// <summary>
        /// BasePrice and CurrentPrice come from the configuration, the product file, or Refresh.
        /// Discount and DiscountPercent are set only by the region-based branch in PopulateProduct.
        /// </summary>
        public decimal BasePrice { get; private set; }
        public decimal CurrentPrice { get; private set; }
        public decimal DiscountPercent { get; private set; }
        public decimal Discount { get; private set; }
        public string Currency { get; private set; }

        public bool DisableTrial { get; private set; }
        /// <summary>
        /// With a BasePrice of 20 and a CurrentPrice of 15 this is true. With equal prices it is
        /// false, as right after CreateProduct sets both from configuration.Price.
        /// </summary>
        public bool OnSale { get { return CurrentPrice < BasePrice; } }
        public string ImagePath { get; private set; }
        /// <summary>
        /// ImagePath comes only from the configuration. ImageUrl comes from the server in
        /// PopulateProduct.
        /// </summary>
        public string ImageUrl { get; private set; }
        /*
        Date in which the product info was last fetched from Ralvino API.
        */
        public DateTime LastRefreshDate { get; private set; }

        /// <summary>
        /// Decides what CanActivate and CanShowProductAccess return. A successful activation
        /// overwrites it according to the license type the server returns.
        /// </summary>
        public ProductType ProductType { get; private set; }

        /// <summary>
        /// These two flags are written to and restored from the product file. Nothing here sets
        /// them beyond that.
        /// </summary>
        public bool WillContinueAtTrialEnd { get; set; }
        public bool CanForceExit { get; set; }

        /// <summary>
        /// Made of the constant, a dash and TrialStartDate in sortable "s" form
        /// (yyyy-MM-ddTHH:mm:ss). Its hash is the stored credential, so any change to the start
        /// date changes the expected credential.
        /// </summary>
        internal string TrialCredentialString { get { return padSecret + "-" + TrialStartDate.ToString("s"); } }
        /// <summary>
        /// Only trial types that have a start date take part in the credential checks of
        /// LoadOrInitializeLicenseData.
        /// </summary>
        private bool ShouldTrackTrialStartDate { get { return (TrialType == TrialType.Limited || TrialType == TrialType.Unlimited); } }

        /// <summary>
        /// Set from the configuration only when the product type is SubscriptionPlan; otherwise
        /// loaded from the product file.
        /// </summary>
        public decimal RecurringBasePrice { get; private set; }
        public int SubscriptionPlanLength { get; private set; }
        public SubscriptionPlanType SubscriptionPlanType { get; private set; }
        public int SubscriptionTrialLength { get; private set; }



        //************ FILE FUNCTIONS ************
        [JsonConstructor]
        public NorroZo(string productId = null)
        {
            // A blank id leaves ProductId, the keys and the file handles unset, so only JSON
            // property population fills the object.
            if (!productId.IsNullOrBlank())
            {
                ProductId = productId;
                // The Base64 id names both files and seeds both keys. Each key is the hash of the
                // file name including its extension.
                string productHash = productId.ToBase64String();
                productEncryption = Cryptography.HashString(productHash + ".padl");
                licenseEncryption = Cryptography.HashString(productHash + ".spadl");

                // Resolves a file handle for each name through the service locator container.
                padlFile = ServiceLocator.Locator.Container.With<string>(productHash + ".padl").GetInstance<IFile>();
                spadlFile = ServiceLocator.Locator.Container.With<string>(productHash + ".spadl").GetInstance<IFile>();
            }
        }

        /// <summary>
        /// Opens a product whose .padl file already exists. If the product file cannot be loaded,
        /// product data is requested from the server. License and trial data are then loaded or
        /// initialised.
        /// </summary>
        public static NorroZo CreateProduct(string productId)
        {
            if (!productId.IsNullOrBlank())
            {
                if (ProductExists(productId))
                {
                    NorroZo pp = new NorroZo(productId);

                    // When loading fails, Refresh rebuilds the product data. Its callback checks
                    // that the product file can now be loaded and throws if it still cannot.
                    if (!pp.LoadProductFile())
                    {
                        pp.Refresh((s) =>
                        {
                            if (!pp.ProductFileIsValid())
                            {
                                //An error occured when calling LoadProductFile, the file is potentially corrupted or accessed remotely.
                                throw new RalvinoException("Error occurred when trying to load license file for product id: " + pp.ProductId + ". Product file is invalid or corrupted.");
                            }
                        });
                    }

                    // Runs after the product data so that TrialType, which LoadProductFile
                    // restores, decides whether the trial start date is tracked.
                    pp.LoadOrInitializeLicenseData();

                    return pp;
                }
                else
                {
                    throw new RalvinoException("Product does not exist, it needs to be created using CreateProduct(string id, ProductType productType, NorroZoConfig configuration)");
                }
            }
            else
            {
                throw new ArgumentNullException("ProductID cannot be null or blank");
            }
        }

        /// <summary>
        /// An existing product is opened by the single-argument overload, and the productType and
        /// configuration are ignored. Otherwise a new product is built and its files are written.
        /// </summary>
        public static NorroZo CreateProduct(string id, ProductType productType, NorroZoConfig configuration = null)
        {
            if (!id.IsNullOrBlank())
            {
                if (ProductExists(id))
                {
                    return CreateProduct(id);
                }
                else
                {
                    NorroZo product = new NorroZo(id);

                    // With a null configuration only the id is set, and every other field,
                    // including TrialType, keeps its default.
                    if (configuration != null)
                    {
                        product.ProductName = configuration.ProductName;
                        product.VendorName = configuration.VendorName;
                        product.TrialType = configuration.TrialType;
                        product.TrialLength = configuration.TrialLength;
                        product.TrialText = configuration.TrialText;

                        product.ImagePath = configuration.ImagePath;
                        // Both prices start equal, so OnSale is false until server prices differ.
                        product.BasePrice = product.CurrentPrice = configuration.Price;
                        product.Currency = configuration.Currency;
                        product.ProductType = productType;

                        if (productType == ProductType.SubscriptionPlan)
                        {
                            product.RecurringBasePrice = configuration.RecurringPrice;
                            product.SubscriptionPlanLength = configuration.SubscriptionPlanLength;
                            product.SubscriptionPlanType = configuration.SubscriptionPlanType;
                            product.SubscriptionTrialLength = configuration.SubscriptionTrialLength;
                        }
                    }

                    // License data is set up first, which starts the trial or expires it if a
                    // credential already exists. Writing the product file afterwards makes
                    // ProductExists true for later calls.
                    product.LoadOrInitializeLicenseData();
                    product.SaveProductFile();

                    return product;
                }
            }
            else
            {
                throw new ArgumentNullException("Must provide a non-null product ID and product configuration");
            }
        }
        //************ FILE FUNCTIONS ************

        //************ LICENSING FUNCTIONS ************
        public void VerifyActivation(Action<VerificationState, string> continuation = null)
        {
            // Does nothing when the product is not activated, and the continuation is then never
            // called. The attempt time is saved before the request and the success time only when
            // the server confirms.
            if (Activated)
            {
                LastVerifyDate = DateTime.Now;
                SaveProductFile();

                var values = new NameValueCollection
                {
                    { "api_key", Ralvino.Instance.ApiKey },
                    { "vendor_id", Ralvino.Instance.VendorId },
                    { "activation_id", ActivationId },
                    { "license_key", LicenseCode },
                };

                // When no IRalvinoApi is registered, the `?.` skips the request and the
                // continuation is never called. The other API methods behave the same way.
                ServiceLocator.Locator.GetInstance<IRalvinoApi>()?.MakeApiRequestAsync<ProductResponse>("license/verify", values, (result) =>
                {
                    if (result.Success == true)
                    {
                        LastSuccessfulVerifiedDate = DateTime.Now;
                        SaveProductFile();

                        continuation?.Invoke(VerificationState.Verified, null);
                    }
                    else
                    {
                        // A failure carrying an exception, meaning the request itself failed, is
                        // reported as UnableToVerify. A failure without one uses the server error
                        // message and is reported as Unverified.
                        if (result.Exception != null)
                        {
                            continuation?.Invoke(VerificationState.UnableToVerify, result.Exception.Message);
                        }
                        else
                        {
                            continuation?.Invoke(VerificationState.Unverified, result.Error.Message);
                        }
                    }
                });
            }
        }

        /// <summary>
        /// Clears every activation field and rewrites both files. TrialStartDate and licenseUUID
        /// are left unchanged.
        /// </summary>
        public void DestroyActivation()
        {
            ActivationId = null;
            LicenseCode = null;
            LicenseCodeHash = null;
            ActivationEmail = null;
            ActivationDate = default(DateTime);
            LastVerifyDate = default(DateTime);
            LastSuccessfulVerifiedDate = default(DateTime);
            LicenseExpiryDate = default(DateTime);

            SaveLicenseFile();
            SaveProductFile();
        }

        /// <summary>
        /// Clears local activation data only after the server accepts the deactivation.
        /// </summary>
        public void Deactivate(Action<bool, string> continuation)
        {
            var values = new NameValueCollection
            {
                { "api_key", Ralvino.Instance.ApiKey },
                { "vendor_id", Ralvino.Instance.VendorId },
                { "activation_id", ActivationId },
                { "product_id", ProductId },
                { "license_key", LicenseCode },
                { "email", ActivationEmail }
            };

            ServiceLocator.Locator.GetInstance<IRalvinoApi>()?.MakeApiRequestAsync<ProductResponse>("license/deactivate", values, (result) =>
            {
                // A failure with error domain "com.ralvino.paddleapi" and code 106 is handled like
                // success, so local activation data is destroyed in that case too.
                if (result.Success || (result.Error != null && result.Error.Domain == "com.ralvino.paddleapi" && result.Error.Code == 106))
                {
                    DestroyActivation();
                    continuation?.Invoke(true, null);
                }
                else
                {
                    if (result.Exception != null)
                    {
                        continuation?.Invoke(false, result.Exception.Message);
                    }
                    else
                    {
                        continuation?.Invoke(false, result.Error.Message);
                    }
                }
            });
        }

        /// <summary>
        /// Asks the checkout API for prices for this product in the machine's current region. The
        /// continuation is invoked directly, without a null check, on every result.
        /// </summary>
        public void GetPrices(Action<bool, PricesResponse, string> continuation)
        {
            var values = new NameValueCollection
            {
                { "product_ids", ProductId },
                { "customer_country", RegionInfo.CurrentRegion.TwoLetterISORegionName }
            };

            ServiceLocator.Locator.GetInstance<IRalvinoApi>()?.MakeCheckoutApiRequestAsync<PricesResponse>("prices", values, (result) =>
            {
                if (result.Success)
                {
                    // Unlike the other outcomes, success passes the response and the server
                    // message through unchanged.
                    continuation.Invoke(result.Success, result.Response, result.Message);
                }
                else
                {
                    if (result.Error != null)
                    {
                        continuation.Invoke(result.Success, null, result.Error.Message);
                    }
                    else if (result.Exception != null)
                    {
                        continuation.Invoke(result.Success, null, result.Exception.Message);
                    }
                    else
                    {
                        continuation.Invoke(false, null, "Unknown Error.");
                    }
                }
            });
        }

        /// <summary>
        /// Sends the email and product id to the checkout API's user history endpoint. The
        /// continuation is optional and receives the success flag with a message.
        /// </summary>
        public void RecoverActivationWithEmail(string email, Action<bool, string> continuation)
        {
            var values = new NameValueCollection
            {
                { "api_key", Ralvino.Instance.ApiKey },
                { "email", email },
                { "product_id", ProductId }
            };

            ServiceLocator.Locator.GetInstance<IRalvinoApi>()?.MakeCheckoutApiRequestAsync<string>("user/history", values, (result) =>
            {
                if (continuation != null)
                {
                    if (result.Success)
                    {
                        continuation.Invoke(result.Success, result.Message);
                    }
                    else
                    {
                        if (result.Error != null)
                        {
                            continuation.Invoke(result.Success, result.Error.Message);
                        }
                        else if (result.Exception != null)
                        {
                            continuation.Invoke(result.Success, result.Exception.Message);
                        }
                        else
                        {
                            continuation.Invoke(false, "Unknown Error.");
                        }
                    }
                }
            });
        }

        /// <summary>
        /// On success, stores the license, its hash, the activation id and email, the device
        /// identifier and the expiry date, then saves both files before calling the continuation.
        /// </summary>
        public void ActivateWithEmail(string email, string license, Action<VerificationState, string> continuation)
        {
            var values = new NameValueCollection
            {
                { "api_key", Ralvino.Instance.ApiKey },
                { "vendor_id", Ralvino.Instance.VendorId },
                { "license_key", license },
                { "email", email },
                { "product_id", ProductId }
            };

            ServiceLocator.Locator.GetInstance<IRalvinoApi>()?.MakeApiRequestAsync<LicenseResponse>("license/activate", values, (result) =>
            {
                if (result.Success)
                {
                    LicenseCode = license;
                    // Storing the hash here is what makes Activated true from now on.
                    LicenseCodeHash = HashLicense(license);
                    LastSuccessfulVerifiedDate = DateTime.Now;
                    ActivationId = result.Response.ActivationId;
                    ActivationEmail = email;
                    ActivationDate = DateTime.Now;
                    licenseUUID = ServiceLocator.Locator.GetInstance<IDeviceInfo>().GetDeviceIdentifier();

                    if (result.Response.Expires == true)
                    {
                        if (result.Response.ExpiryDate.HasValue)
                        {
                            // The expiry time is read as seconds after midnight on 1 January 1970;
                            // for example, 86400 gives midnight on 2 January 1970. The DateTime
                            // kind is left unspecified.
                            DateTime time = new DateTime(1970, 1, 1, 0, 0, 0);
                            LicenseExpiryDate = time.AddSeconds(result.Response.ExpiryDate.Value);
                        }
                    }

                    // Any license type other than the two below leaves ProductType as it was.
                    if (result.Response.Type.Equals("activation_license"))
                    {
                        ProductType = ProductType.SDKProduct;
                    }
                    else if (result.Response.Type.Equals("feature_license"))
                    {
                        ProductType = ProductType.ChildProduct;
                    }

                    // Files are written before the success event and the continuation, so a
                    // continuation that reads the files sees the new activation.
                    SaveLicenseFile();
                    SaveProductFile();
                    ServiceLocator.Locator.GetInstance<ITracker>().AddEvent("PSDK.Licensing.Activate.Success", null);
                    continuation?.Invoke(VerificationState.Verified, null);
                }
                else
                {
                    // Uses the same mapping from failure to state as VerifyActivation, and records
                    // a failure event after calling the continuation.
                    if (result.Exception != null)
                    {
                        continuation?.Invoke(VerificationState.UnableToVerify, result.Exception.Message);
                    }
                    else
                    {
                        continuation?.Invoke(VerificationState.Unverified, result.Error.Message);
                    }
                    ServiceLocator.Locator.GetInstance<ITracker>().AddEvent("PSDK.Licensing.Activate.Failure", null);
                }
            });
        }

        /// <summary>
        /// Restarts the trial at the current time. SaveLicenseFile also stores the credential for
        /// the new start date, so the next load finds a match.
        /// </summary>
        public void ResetTrial()
        {
            TrialStartDate = DateTime.Now;
            SaveLicenseFile();
        }

        /// <summary>
        /// A default start date makes TrialDaysRemaining return 0. SaveLicenseFile stores the
        /// credential hashed from that default date.
        /// </summary>
        private void ExpireTrial()
        {
            TrialStartDate = default(DateTime);
            SaveLicenseFile();
        }
        //************ LICENSING FUNCTIONS ************

        //************ STATE FUNCTIONS ************   
        public bool CanActivate()
        {
            // Only license-driven types, which ActivateWithEmail can set, allow activation.
            if (ProductType == ProductType.ChildProduct || ProductType == ProductType.SDKProduct)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Adds the plain Product type to the types CanActivate accepts.
        /// </summary>
        public bool CanShowProductAccess()
        {
            if (ProductType == ProductType.ChildProduct || ProductType == ProductType.SDKProduct || ProductType == ProductType.Product)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        //************ STATE FUNCTIONS ************ 

        //************ API FUNCTIONS ************
        public void Refresh(Action<bool> refreshCallback)
        {
            // Throws at once when there is no API key, before any request is made.
            if (Ralvino.Instance.ApiKey.IsNullOrBlank())
            {
                throw new RalvinoException("API Key needs to be set in order to call the Ralvino API");
            }

            var values = new NameValueCollection
            {
                { "api_key", Ralvino.Instance.ApiKey },
                { "vendor_id", Ralvino.Instance.VendorId },
                { "product_id", ProductId }
            };

            ServiceLocator.Locator.GetInstance<IRalvinoApi>()?.MakeApiRequestAsync<ProductResponse>("product/data", values, (result) =>
            {
                // The server result is handed to PopulateProduct, which calls refreshCallback.
                PopulateProduct(refreshCallback, result);
            });
        }

        /// <summary>
        /// On success, copies name, vendor and image, starts a price request, updates the trial
        /// settings and saves the product file. refreshCallback(true) is invoked only from the
        /// price continuation, after prices are saved. A null or failed result invokes
        /// refreshCallback(false) directly.
        /// </summary>
        internal void PopulateProduct(Action<bool> refreshCallback, ApiResponse<ProductResponse> result)
        {
            if (result != null && result.Success)
            {
                ProductName = result.Response.Name;
                VendorName = result.Response.VendorName;
                ImageUrl = result.Response.Image;

                GetPrices((bool success, PricesResponse response, string error) =>
                {
                    // Product ids in the price response are compared as strings with ProductId.
                    if (success && response.Products != null && response.Products.Any(p => p.ProductId.ToString() == ProductId))
                    {
                        Api.Product productResponse = response.Products.First(p => p.ProductId.ToString() == ProductId);
                        Currency = productResponse.Currency;
                        CurrentPrice = productResponse.Price.Gross;
                        BasePrice = productResponse.ListPrice.Gross;
                    }
                    else
                    {
                        // Fallback to the price dictionaries from product data. The current
                        // region's currency is preferred, and otherwise the first key the
                        // dictionary yields. For example, if the region currency is missing and
                        // the keys are USD and GBP, whichever comes first is used. Base price and
                        // discounts are set only when they exist for that currency.
                        if (result.Response.CurrentPrices.Count > 0)
                        {
                            string currency = RegionInfo.CurrentRegion.ISOCurrencySymbol;

                            if (!result.Response.CurrentPrices.ContainsKey(currency))
                            {
                                currency = result.Response.CurrentPrices.Keys.First();
                            }

                            Currency = currency;
                            CurrentPrice = decimal.Parse(result.Response.CurrentPrices[currency].ToString());

                            if (result.Response.BasePrices.ContainsKey(currency)) BasePrice = decimal.Parse(result.Response.BasePrices[currency].ToString());
                            if (result.Response.DiscountValue.ContainsKey(currency)) Discount = decimal.Parse(result.Response.DiscountValue[currency].ToString());
                            if (result.Response.DiscountPercentage.ContainsKey(currency)) DiscountPercent = decimal.Parse(result.Response.DiscountPercentage[currency].ToString());
                        }
                    }
                    SaveProductFile();
                    refreshCallback.Invoke(true);
                });

                //******************* TRIALS *******************
                TrialType newTrialType;
                // Trial data from the server picks the new type: duration -99999 gives Unlimited,
                // any other duration gives Limited, and no trial data gives None.
                if (result.Response.Trial != null)
                {
                    TrialLength = result.Response.Trial.Duration;
                    TrialText = result.Response.Trial.Text;

                    if (TrialLength == -99999)
                    {
                        newTrialType = TrialType.Unlimited;
                    }
                    else
                    {
                        newTrialType = TrialType.Limited;
                    }
                }
                else
                {
                    newTrialType = TrialType.None;
                }

                // Only two changes touch the start date. None to a trial starts it now, and a
                // trial to None clears it and removes the stored credential. A switch between
                // Limited and Unlimited keeps the existing start date.
                bool changed = false;

                //Previously none...
                if (TrialType == TrialType.None)
                {
                    //Received new trial type...
                    if (newTrialType == TrialType.Unlimited || newTrialType == TrialType.Limited)
                    {
                        TrialStartDate = DateTime.Now;
                        changed = true;
                    }
                }
                //Previously there was a trial...
                else if (TrialType == TrialType.Unlimited || TrialType == TrialType.Limited)
                {
                    //Received none type...
                    if (newTrialType == TrialType.None)
                    {
                        TrialStartDate = default(DateTime);
                        changed = true;
                        ServiceLocator.Locator.GetInstance<ICredentialManager>().RemoveCredential(ProductId);
                    }
                }

                TrialType = newTrialType;

                if (changed)
                {
                    // The license file is rewritten only when the start date changed above.
                    SaveLicenseFile();
                }

                //******************* TRIALS *******************

                //Finished
                LastRefreshDate = DateTime.UtcNow;
                SaveProductFile();
            }
            else
            {
                refreshCallback.Invoke(false);
            }
        }
        //************ API FUNCTIONS ************ 

        private static bool ProductExists(string id)
        {
            // A product exists exactly when its .padl file exists, under the same Base64-based
            // name the constructor uses.
            return ServiceLocator.Locator.Container.With<string>(id.ToBase64String() + ".padl").GetInstance<IFile>().Exists;
        }

        private bool LicenseIsValid()
        {
            if (LicenseCode.IsNullOrBlank() || LicenseCodeHash.IsNullOrBlank())
            {
                return false;
            }

            // Recomputes the hash from LicenseCode and requires an exact string match with the
            // stored hash.
            string hash = HashLicense(LicenseCode);

            if (hash.IsNullOrBlank() || !LicenseCodeHash.Equals(hash))
            {
                return false;
            }

            return true;
        }

        private string HashLicense(string license)
        {
            // Builds the input as the constant's bytes followed by the license bytes. For example,
            // 12 bytes of constant and 20 of license give a 32-byte array with the license
            // starting at offset 12.
            byte[] secretBytes = padSecret.GetBytes();
            byte[] licenseBytes = license.GetBytes();
            byte[] combined = new byte[secretBytes.Length + licenseBytes.Length];

            Buffer.BlockCopy(secretBytes, 0, combined, 0, secretBytes.Length);
            Buffer.BlockCopy(licenseBytes, 0, combined, secretBytes.Length, licenseBytes.Length);

            return Cryptography.HashData(combined);
        }

        //************ CREDENTIAL FUNCTIONS ************       
        internal void SaveLicenseFile()
        {
            // The credential is refreshed before the file write, so it changes even if the write
            // then fails.
            ServiceLocator.Locator.GetInstance<ICredentialManager>().SetCredential(ProductId, Cryptography.HashString(TrialCredentialString));

            try
            {
                // Serialises the LicenseFileData view of this object and encrypts it with the
                // license key. Any failure while serialising or writing is recorded as a tracker
                // event and not thrown.
                var spadlFileData = new SpadlFile(Cryptography.EncryptData(JsonConvert.SerializeObject((LicenseFileData)this), licenseEncryption));

                spadlFile.Write(spadlFileData);
            }
            catch (Exception)
            {
                ServiceLocator.Locator.GetInstance<IInternalTracker>().AddEvent("Product.license.file.error", new Dictionary<string, string> { { "file_path", spadlFile.FilePath } });
            }
        }

        //Should only call during the start stage or whenever there is a serious breaking change
        //Should only ever call this method when LoadProductFile throws a FileLoadException or when the product id doesnt exist.
        private void LoadOrInitializeLicenseData()
        {
            // A missing or unreadable license file leads to an attempt to recover the activation.
            // For tracked trial types it then either expires the trial, when a credential survives
            // from an earlier run, or starts a new trial now.
            bool fileLoaded = LoadLicenseFile();

            if (!fileLoaded)
            {
                //Either all data is corrupted or in a situation where the user has transplanted the license.spadl file to another machine with selvito
                //Reset activation details

                UpdateLicenseFile();

                if (!fileLoaded && ShouldTrackTrialStartDate)
                {
                    //Register this as a trial period finishing.
                    if (!ServiceLocator.Locator.GetInstance<ICredentialManager>().GetCredential(ProductId).IsNullOrBlank())
                    {
                        ExpireTrial();
                    }
                    else
                    {
                        TrialStartDate = DateTime.Now;
                        SaveLicenseFile();
                    }
                }

            }
        }
        //************ CREDENTIAL FUNCTIONS ************   

        //************ FILE HELPER FUNCTIONS ************
        internal void SaveProductFile()
        {
            try
            {
                // Serialises the ProductFileData view and encrypts it with the product key.
                // Failures are recorded and not thrown, as in SaveLicenseFile.
                var padlFileData = new PadlFile(Cryptography.EncryptData(JsonConvert.SerializeObject((ProductFileData)this), productEncryption));

                padlFile.Write(padlFileData);
            }
            catch (Exception)
            {
                ServiceLocator.Locator.GetInstance<IInternalTracker>().AddEvent("Product.file.error", new Dictionary<string, string> { { "file_path", padlFile.FilePath } });
            }
        }

        /// <summary>
        /// Checks only that the file loads, without decrypting it. Only FileLoadException counts as
        /// invalid; other exceptions reach the caller.
        /// </summary>
        private bool ProductFileIsValid()
        {
            try
            {
                var padlFileData = padlFile.Load<PadlFile>();
            }
            catch (System.IO.FileLoadException)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// On success every product field is overwritten from the decrypted file. A
        /// FileLoadException deletes the file and any other exception keeps it. Both return false
        /// and leave the fields as they were.
        /// </summary>
        private bool LoadProductFile()
        {
            try
            {
                var padlFileData = padlFile.Load<PadlFile>();

                // Decryption uses the key derived from the product id, so the file only opens
                // under the id it was written for.
                var productDataData = JsonConvert.DeserializeObject<ProductFileData>(Cryptography.DecryptData(padlFileData.ProductData, productEncryption));

                ProductId = productDataData.ProductId;
                ProductName = productDataData.ProductName;
                VendorName = productDataData.VendorName;
                TrialType = productDataData.TrialType;
                TrialText = productDataData.TrialText;
                TrialLength = productDataData.TrialLength;
                LastVerifyDate = productDataData.LastVerifyDate;
                LastSuccessfulVerifiedDate = productDataData.LastSuccessfulVerifiedDate;
                LastRefreshDate = productDataData.LastRefreshDate;
                BasePrice = productDataData.BasePrice;
                CurrentPrice = productDataData.CurrentPrice;
                DiscountPercent = productDataData.DiscountPercent;
                Currency = productDataData.Currency;
                ImagePath = productDataData.ImagePath;
                ImageUrl = productDataData.ImageUrl;
                ProductType = productDataData.ProductType;
                CanForceExit = productDataData.CanForceExit;
                WillContinueAtTrialEnd = productDataData.WillContinueAtTrialEnd;

                RecurringBasePrice = productDataData.RecurringBasePrice;
                SubscriptionPlanLength = productDataData.SubscriptionPlanLength;
                SubscriptionPlanType = productDataData.SubscriptionPlanType;
                SubscriptionTrialLength = productDataData.SubscriptionTrialLength;

            }
            catch (System.IO.FileLoadException)
            {
                ServiceLocator.Locator.GetInstance<IInternalTracker>().AddEvent("Product.file.error", new Dictionary<string, string> { { "file_path", padlFile.FilePath } });
                padlFile.DeleteFile();
                return false;
            }
            catch (Exception)
            {
                ServiceLocator.Locator.GetInstance<IInternalTracker>().AddEvent("Product.file.error", new Dictionary<string, string> { { "file_path", padlFile.FilePath } });
                return false;
            }

            return true;
        }

        //On very rare occasions the license files encryption will fail if the user has their license.spadl somewhere other than the appdata folder and opens the software on another machine.
        //This accounts for that.
        private void UpdateLicenseFile()
        {
            // Returns early when a device identifier is present or no license and email are known.
            // Otherwise it clears the activation, saving both files, and asynchronously activates
            // again with the same email and license. The outcome of that new activation is not
            // acted on here.
            if (!string.IsNullOrEmpty(licenseUUID))
            {
                //license file is fine, return out
                return;
            }

            if (string.IsNullOrEmpty(LicenseCode) || string.IsNullOrEmpty(ActivationEmail))
            {
                //Not registered, don't need to continue as there is no activation exception
                return;
            }

            string license = LicenseCode;
            string email = ActivationEmail;

            // The license and email are copied above because DestroyActivation clears both
            // properties.
            DestroyActivation();
            ActivateWithEmail(email, license, (VerificationState s, string e) =>
            {
                switch (s)
                {
                    case VerificationState.Unverified:
                        break;
                    case VerificationState.Verified:
                        break;
                    case VerificationState.UnableToVerify:
                        break;
                }
            });
        }

        private bool LoadLicenseFile()
        {
            // The credential is read before the file so that it can be compared with the start
            // date loaded from the file.
            string credential = ServiceLocator.Locator.GetInstance<ICredentialManager>().GetCredential(ProductId);

            if (spadlFile.Exists)
            {
                LicenseFileData data;
                try
                {
                    var spadlFileData = spadlFile.Load<SpadlFile>();

                    data = JsonConvert.DeserializeObject<LicenseFileData>(Cryptography.DecryptData(spadlFileData.LicenseData, licenseEncryption));
                }
                catch (Exception)
                {
                    //If decryption fails. Corrupted license
                    ServiceLocator.Locator.GetInstance<IInternalTracker>().AddEvent("Product.license.file.error", new Dictionary<string, string> { { "file_path", spadlFile.FilePath } });
                    return false;
                }

                // These fields are copied only after decryption and deserialisation both succeed,
                // so a corrupt file changes nothing.
                ProductId = data.ProductId;
                TrialStartDate = data.TrialStartDate;
                LicenseCode = data.LicenseCode;
                LicenseCodeHash = data.LicenseCodeHash;
                LicenseExpiryDate = data.LicenseExpiryDate;
                ActivationEmail = data.ActivationEmail;
                ActivationId = data.ActivationId;
                ActivationDate = data.ActivationDate;

                // An empty stored identifier keeps any value already in licenseUUID.
                if (!string.IsNullOrEmpty(data.license_uuid))
                {
                    licenseUUID = data.license_uuid;
                }

                // The file is accepted and a missing credential is rewritten from it. A credential
                // that differs from the hash of the loaded start date, for example after the start
                // date was edited in the file, expires the trial.
                if (credential.IsNullOrBlank())
                {
                    //Found a start date in license file but there is no credential in the store, store it.
                    ServiceLocator.Locator.GetInstance<ICredentialManager>().SetCredential(ProductId, Cryptography.HashString(TrialCredentialString));
                }
                else if (!credential.Equals(Cryptography.HashString(TrialCredentialString)))
                {
                    //Found a start date in license file but the stored credential doesn't match the license file. Expire trial period.
                    ExpireTrial();
                }

                return true;
            }
            else if (!credential.IsNullOrBlank())
            {
                //License file is deleted.
                ExpireTrial();
            }

            return false;
        }
        //************ FILE HELPER FUNCTIONS ************
    }
}
