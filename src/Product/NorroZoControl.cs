using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Forms;
using SelviTo.Extensions;

namespace SelviTo.Product
{
    /// <summary>
    /// Shows what NorroZo holds for a product: its art, name, vendor, trial and price, with the way
    /// to buy, to activate, or to go on with the trial. Its resources also hold texts that the
    /// licence window and the analytics opt-in read.
    /// </summary>
    public partial class NorroZoControl : UserControl
    {
        public Form parent;
        private NorroZo product;

        public NorroZo Product
        {
            get { return product; }
            set
            {
                product = value;
                if (product != null)
                    PopulateData();
            }
        }

        public NorroZoControl()
        {
            InitializeComponent();
        }

        public void SetWindowConfig(ProductWindowConfig config = null)
        {
            if (config != null)
            {
                lblHeading.Text = config.Header.IsNullOrBlank() ? lblHeading.Text : config.Header;
                lblSubheading.Text = config.SubHeader.IsNullOrBlank() ? lblSubheading.Text : config.SubHeader;
            }
        }

        private void PopulateData()
        {
            // A remote image URL takes precedence over the local path; missing art leaves the box blank.
            pictureBox.ImageLocation = product.ImageUrl.IsNullOrBlank() ? product.ImagePath : product.ImageUrl;

            lblHeading.Text = product.ProductName;
            lblSubheading.Text = product.VendorName.IsNullOrBlank() ? string.Empty : "by " + product.VendorName;

            if (product.Activated)
            {
                lblTrial.Text = product.ProductName + " is activated.";
            }
            else if (product.TrialType == TrialType.Limited)
            {
                lblTrial.Text = product.TrialDaysRemaining > 0
                    ? product.TrialText + Environment.NewLine + product.TrialDaysRemaining + " days remaining in your trial."
                    : "Your trial has ended.";
            }
            else
            {
                lblTrial.Text = product.TrialText;
            }

            lblPrice.Text = FormatPrice(product.CurrentPrice);
            lblBasePrice.Text = FormatPrice(product.BasePrice);
            lblBasePrice.Visible = product.OnSale;

            btnActivate.Visible = product.CanActivate() && !product.Activated;
            btnBuy.Visible = !product.Activated;
            // Once a limited trial has ended, or where there is no trial, the product must be
            // bought or activated to go on.
            btnContinue.Visible = product.Activated || product.TrialType == TrialType.Unlimited || product.TrialDaysRemaining > 0;
        }

        private string FormatPrice(decimal price)
        {
            return price.ToString("0.00", CultureInfo.CurrentCulture) + " " + product.Currency;
        }

        private void btnBuy_Click(object sender, EventArgs e)
        {
            parent.Close();
            Ralvino.Instance.ShowCheckoutWindowForProduct(this.Product);
        }

        private void btnActivate_Click(object sender, EventArgs e)
        {
            parent.Close();
            Ralvino.Instance.ShowLicenseActivationWindowForProduct(this.Product);
        }

        private void btnContinue_Click(object sender, EventArgs e)
        {
            parent.Close();
        }
    }
}
