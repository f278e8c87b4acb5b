/*
 * Shared string values for the SDK: request parameter names, license type names, registry
 * locations, API and checkout base addresses with endpoint paths, license file extensions, error
 * domains and the analytics address.
 */
namespace SelviTo
{
    class Constants
    {
        #region PARAMS
        public const string PARAMS_EMAIL = "email";
        public const string PARAMS_COUNTRY = "country";
        public const string PARAMS_POSTCODE = "postcode";
        public const string PARAMS_PASSTHROUGH = "passthrough";
        public const string PARAMS_COUPON = "coupon";
        public const string PARAMS_PRICES = "prices";
        public const string PARAMS_RECURRING_PRICES = "recurringPrices";
        public const string PARAMS_LOCALE = "locale";        
        public const string PARAMS_DARKMODE = "display_mode_theme";
        #endregion
        #region Generic
        /// <summary>
        /// This is static readonly rather than const, so other assemblies read the current value
        /// instead of a compiled-in copy. RalvinoWebClient checks the native user agent for this
        /// exact text before appending it, so changing the text appends a new token.
        /// </summary>
        public static readonly string RALVINO_USER_AGENT = "Ralvino-Win-Sdk";
        /// <summary>
        /// Relative path with no hive prefix, so it has to be opened under a hive key such as the
        /// current user's, unlike the Windows theme key below.
        /// </summary>
        public const string RALVINO_REGISTRY_ROOT = @"Software\Ralvino"; 
        public const string RALVINO_LICENSE_IDENTIFIER = @"license";        

        /// <summary>
        /// Two license type names that distinguish an activation license from a feature license.
        /// </summary>
        public const string LICENSE_TYPE_ACTIVATION = "activation_license";
        public const string LICENSE_TYPE_FEATURE = "feature_license";
        #endregion

        #region API
        internal const string BASE_URL = "https://v3.paddleapi.com";

        internal const string BASE_CHECKOUT_URL = "https://checkout.ralvino.com/api";
        internal const string API_V3 = "3.2";
        internal const string ENDPOINT_PRODUCT_DATA = "product/data";
        internal const string ENDPOINT_LICENSE_VERIFY = "license/verify";
        internal const string ENDPOINT_LICENSE_DEACTIVATE = "license/deactivate";
        internal const string ENDPOINT_LICENSE_ACTIVATE = "license/activate";
        internal const string ENDPOINT_USER_HISTORY = "user/history";
        internal const string ENDPOINT_PRICES = "prices";
        internal const string ENDPOINT_TOOLS_LIST = "tools/list";
        internal const string ENDPOINT_TOOLS_KEYS = "tools/keys";

        /// <summary>
        /// Both extensions include the leading dot, so they can be appended to a base file name as
        /// they stand.
        /// </summary>
        internal const string PADL_EXTENSION = ".padl";
        internal const string SPADL_EXTENSION = ".spadl";

        internal const string RALVINO_ERROR_DOMAIN = "com.ralvino.ralvino";
        internal const string PADDLEAPI_ERROR_DOMAIN = "com.ralvino.paddleapi";
        #endregion

        #region ANALYTICS
        public const string ANALYTICS_BASE_URL = "https://analytics.ralvino.com/track";
        #endregion

        #region REGISTRY
        /// <summary>
        /// The full path starts with the hive name, which is the form
        /// Microsoft.Win32.Registry.GetValue expects for its key argument.
        /// </summary>
        public const string REGISTRY_APPS_USE_LIGHT_THEME_KEY = @"HKEY_CURRENT_USER\Software\Microsoft\Windows\CurrentVersion\Themes\Personalize";
        /// <summary>
        /// Windows stores 1 in this value when apps use the light theme and 0 when they use the
        /// dark theme.
        /// </summary>
        public const string REGISTRY_APPS_USE_LIGHT_THEME_VALUE = "AppsUseLightTheme";
        #endregion
    }
}
