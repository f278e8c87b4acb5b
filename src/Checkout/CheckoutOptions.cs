/*
 * Collects purchase options. Each string or flag setter stores its value and also mirrors it into
 * Parameters under a fixed key, so Parameters holds only the options that have been assigned.
 * PriceOverrides stands apart and never enters the dictionary. ClearCheckoutParameters empties the
 * dictionary but not the backing fields, so after a clear the getters still return the old values.
 */
using SelviTo.Product;
using System.Collections.Generic;
using System.Web;

namespace SelviTo.Checkout
{
    public class CheckoutOptions
    {
        private string email;
        private string country;
        private string postcode;
        private string passthrough;
        private string coupon;
        private string locale;
        private bool darkMode;

        public string Email
        {
            get { return email; }
            set
            {
                email = value;
                AddCheckoutParameters("email", value);
            }
        }

        public string Country
        {
            get { return country; }
            set
            {
                country = value;
                AddCheckoutParameters("country", value);
            }
        }

        public string PostCode
        {
            get { return postcode; }
            set
            {
                postcode = value;
                AddCheckoutParameters("postcode", value);
            }
        }

        public string PassThroughData
        {
            get { return passthrough; }
            set
            {
                // The value is URL-encoded before it is stored, so the getter and the dictionary
                // both return the encoded form; "a b" becomes "a+b".
                passthrough = HttpUtility.UrlEncode(value);
                AddCheckoutParameters("passthrough", passthrough);
            }
        }

        public LorviTia PriceOverrides { get; set; } = new LorviTia();

        public string Coupon
        {
            get { return coupon; }
            set
            {
                coupon = value;
                AddCheckoutParameters("coupon", value);
            }
        }

        public string Locale
        {
            get { return locale; }
            set
            {
                locale = value;
                AddCheckoutParameters("locale", value);
            }
        }

        /// <summary>
        /// True will enable dark mode, false will enable light mode.
        /// </summary>
        public bool DarkMode
        {
            get { return darkMode; }
            set { darkMode = value;
                // The dictionary gets "dark" or "light" under display_mode_theme only after this
                // setter runs; an options object that never sets DarkMode has no such key, even
                // though the field is false.
                AddCheckoutParameters("display_mode_theme", (value ? "dark" : "light"));
            }
        }

        /// <summary>
        /// Inserts or overwrites, so setting Email twice leaves one "email" entry holding the
        /// latest value. A null value is stored as a null entry, and a null key makes the
        /// Dictionary throw ArgumentNullException.
        /// </summary>
        public void AddCheckoutParameters(string key, object value)
        {
            if (!Parameters.ContainsKey(key))
                Parameters.Add(key, value);
            else
                Parameters[key] = value;
        }

        public void ClearCheckoutParameters()
        {
            Parameters.Clear();
        }
        /// <summary>
        /// Replacing this dictionary drops every value the setters have mirrored so far, while the
        /// property getters keep returning them.
        /// </summary>
        public Dictionary<string, object> Parameters { get; set; } = new Dictionary<string, object>();
    }
}
