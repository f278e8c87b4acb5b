/*
 * Asks for an email address and requests license recovery for a NorroZo product. Assigning Product
 * fills in the picture, the email box and the window title. Recover is enabled only for text that
 * contains '@'. The product's recovery callback either raises RecoveryCompleteEvent and closes the
 * form, or raises RecoveryErrorEvent and leaves the form open.
 */
using System;
using System.Windows.Forms;
using SelviTo.Util;
using SelviTo.Util.ServiceLocator;
using SelviTo.Analytics.Internal;
using System.Collections.Generic;
using SelviTo.Product;
using System.ComponentModel;
using System.Linq;

namespace SelviTo.Licensing
{
    public partial class LicenseRecoveryForm : Form, ILicenseRecoveryWindow
    {
        private NorroZo _product;

        public NorroZo Product
        {
            get
            {
                return _product;
            }
            set
            {
                _product = value;
                // This runs on every assignment with no null check, so Product must be non-null.
                PopulateData();
            }
        }

        public event LicensingRecoveryCompleteEventHandler RecoveryCompleteEvent;
        public event LicensingRecoveryErrorEventHandler RecoveryErrorEvent;

        private void PopulateData()
        {
            // ImageUrl is used whenever it is non-null, even if it is empty. ImagePath is used
            // only when ImageUrl is null.
            pictureBox1.ImageLocation = this.Product.ImageUrl != null ? this.Product.ImageUrl : this.Product.ImagePath;
            // Setting the text fires tbEmail_TextChanged, which recomputes whether Recover is
            // enabled.
            tbEmail.Text = this.Product.ActivationEmail;
            ShowIcon = false;

            ComponentResourceManager resources = new ComponentResourceManager(typeof(LicenseRecoveryForm));
            // The resource string is a format pattern, and any {0} in it receives the product
            // name.
            this.Text = String.Format(resources.GetString("$this.Text"), this.Product.ProductName);
        }

        public LicenseRecoveryForm()
        {
            InitializeComponent();

            btnRecover.Enabled = !string.IsNullOrEmpty(tbEmail.Text) && tbEmail.Text.Contains("@");
        }

        private void btnRecover_Click(object sender, EventArgs e)
        {
            this.Product.RecoverActivationWithEmail(tbEmail.Text, (s, err) =>
            {
                if (s)
                {
                    // On success, err is passed along as the completion message.
                    RecoveryCompleteEvent?.Invoke(this, new LicensingRecoveryCompleteEventArgs(err));
                    this.Close();
                }
                else
                {
                    RecoveryErrorEvent?.Invoke(this, new LicensingRecoveryErrorEventArgs(err));
                }
            });
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            var properties = new Dictionary<string, string>()
            {
                { "product_id", this.Product.ProductId },
                { "dialog_close_reason", "cancel" }
            };
            // Records the cancel, with the product id, before the form closes.
            ServiceLocator.Locator.GetInstance<IInternalTracker>().AddEvent("UI.activation.licenserecovery.close", properties);
            this.Close();
        }

        void ILicenseRecoveryWindow.ShowDialog()
        {
            ShowDialog();
        }

        void ILicenseRecoveryWindow.Show(){
            this.Show();
        }

        private void tbEmail_TextChanged(object sender, EventArgs e)
        {
            // A minimal email check requires non-empty text that contains '@'. For example, "a@b"
            // enables Recover while "ab" does not.
            btnRecover.Enabled = !string.IsNullOrEmpty(tbEmail.Text) && tbEmail.Text.Contains("@");
        }
    }
}
