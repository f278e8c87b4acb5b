/*
 * Lets a user activate a NorroZo product by email and license code, or view and deactivate an
 * existing activation. Assigning Product rebuilds the view through PopulateData, which clears and
 * unlocks both text boxes. For an activated product it then refills them read-only and swaps
 * Activate and Buy for Deactivate. Activation and deactivation run through the product's callbacks
 * and end by calling PopulateData again. The Buy and Cancel handlers close the hosting form held
 * in parent, so that field must be set before either is clicked.
 */
using System;
using System.Windows.Forms;
using SelviTo.Extensions;
using SelviTo.Product;
using System.Collections.Generic;
using SelviTo.Util;
using SelviTo.Util.ServiceLocator;
using SelviTo.Analytics;
using System.ComponentModel;

namespace SelviTo.Licensing
{
    public partial class LicenseControl : UserControl, ILicense
    {
        public Form parent;
        private NorroZo product;
        private ComponentResourceManager resources;
        public event LicensingCompleteEventHandler LicensingCompleteEvent;
        public event LicensingErrorEventHandler LicensingErrorEvent;

        public NorroZo Product
        {
            get { return product; }
            set
            {
                product = value;
                // A null product, which the form's designer code assigns, leaves the controls
                // untouched.
                if (product != null)
                    PopulateData();
            }
        }

        public LicenseControl()
        {
            InitializeComponent();
            // Strings come from NorroZoControl's resources, not this control's; PopulateData
            // reads the key "btnActivate.Text" from there.
            resources = new ComponentResourceManager(typeof(Product.NorroZoControl));

            this.btnActivate.Enabled = false;
        }

        /// <summary>
        /// Call this after Product is set, because PopulateData overwrites both headings and clears
        /// the text boxes, which would lose a config applied earlier. A blank Header or SubHeader
        /// keeps the current text.
        /// </summary>
        public void SetWindowConfig(LicenseWindowConfig config = null)
        {
            if(config != null)
            {
                lblHeading.Text = config.Header.IsNullOrBlank() ? lblHeading.Text : config.Header;
                lblSubheading.Text = config.SubHeader.IsNullOrBlank() ? lblSubheading.Text : config.SubHeader;

                if (config.PreloadFields)
                {
                    this.textboxEmail.Text = config.UserEmail;
                    this.textboxLicence.Text = config.LicenseCode;
                }
            }
        }

        private void btnKey_Click(object sender, EventArgs e)
        {
            // All three buttons stay disabled until the activation callback runs, so a second
            // activation cannot start in the meantime. Both branches of the callback re-enable
            // them.
            this.btnBuyNow.Enabled = this.btnActivate.Enabled = this.btnCancel.Enabled = false;
            this.Product.ActivateWithEmail(textboxEmail.Text, textboxLicence.Text, (result, error) => {
                if (result == VerificationState.Verified)
                {
                    PopulateData();
                    LicensingCompleteEvent?.Invoke(this, new LicensingCompleteEventArgs() );
                    this.btnBuyNow.Enabled = this.btnActivate.Enabled = this.btnCancel.Enabled = true;
                }
                else
                {
                    LicensingErrorEvent?.Invoke(this, new LicensingErrorEventArgs(error));
                    MessageBox.Show(error);

                    this.btnBuyNow.Enabled = this.btnActivate.Enabled = this.btnCancel.Enabled = true;
                }
            });
        }
        
        private void PopulateData()
        {
            lblHeading.Visible = lblSubheading.Visible = true;

            // Clearing the boxes fires their TextChanged handlers. With both boxes empty, the
            // check below disables Activate until the user types into both.
            textboxEmail.Text = textboxLicence.Text = string.Empty;
            textboxEmail.ReadOnly = textboxLicence.ReadOnly = false;
            btnActivate.Visible = true;
            btnDeactivate.Visible = false;
            
            btnBuyNow.Visible = btnCancel.Visible = true;

            lblHeading.Text = resources.GetString("btnActivate.Text") + " " + product.ProductName;
            lblSubheading.Text = "Thank you for purchasing " + product.ProductName + ". Please activate your license.";
            btnActivate.Enabled = !string.IsNullOrEmpty(textboxEmail.Text) && !string.IsNullOrEmpty(textboxLicence.Text);

            // For an activated product the boxes are refilled, which re-enables Activate through
            // TextChanged. Activate is hidden here, so the user sees only Deactivate.
            if (product.Activated)
            {
                textboxEmail.Text = product.ActivationEmail;
                textboxLicence.Text = product.LicenseCode;
                textboxEmail.ReadOnly = textboxLicence.ReadOnly = true;

                btnBuyNow.Visible = btnActivate.Visible = false;
                btnDeactivate.Visible = true;

                lblHeading.Text = product.ProductName + " is Activated.";
                lblSubheading.Text = "Thank you for purchasing " + product.ProductName + ". This product is activated.";
            }
        }

        /// <summary>
        /// Activate is enabled only when both boxes hold at least one character. Whitespace counts,
        /// so a single space in each box enables it.
        /// </summary>
        private void textboxEmail_TextChanged(object sender, EventArgs e)
        {
            btnActivate.Enabled = !string.IsNullOrEmpty(textboxEmail.Text) && !string.IsNullOrEmpty(textboxLicence.Text);
        }

        private void textboxLicence_TextChanged(object sender, EventArgs e)
        {
            textboxEmail_TextChanged(sender, e);
        }

        private void btnBuyNow_Click(object sender, EventArgs e)
        {
            ServiceLocator.Locator.GetInstance<ITracker>().AddEvent("PSDK.Licensing.Button.Buy", new Dictionary<string, string>() {
                { "variation", "LicenseView"}
            });
            // The license window closes before the checkout window opens.
            parent.Close();
            Ralvino.Instance.ShowCheckoutWindowForProduct(this.Product, null, false, true, false);
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            ServiceLocator.Locator.GetInstance<ITracker>().AddEvent("PSDK.Licensing.Button.Cancel", null);
            parent.Close();
        }

        private void btnDeactivate_Click(object sender, EventArgs e)
        {
            // The callback ignores result and error and redraws from the product's current state.
            this.Product.Deactivate((result, error) => {
                PopulateData();
            });
        }

        private void linkForgotLicense_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            ServiceLocator.Locator.GetInstance<ITracker>().AddEvent("PSDK.Licensing.Button.ForgotLicense", new Dictionary<string, string>() {
                { "variation", "LicenseView" }
            });
            Ralvino.Instance.ShowLicenseRecoveryWindowForProduct(this.Product, true);
        }
    }
}
