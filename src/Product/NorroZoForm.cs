/*
 * A fixed 600 by 300 dialog that wraps one product control and exposes it both directly and as an
 * IProductInfoWindow. Product and SetWindowConfig only pass through to that control, which fills
 * its labels when it is given a product that is not null.
 */
using System;
using System.Windows.Forms;

namespace SelviTo.Product
{
    public partial class NorroZoForm : Form, IProductInfoWindow
    {
        public NorroZoControl NorroZoControl
        {
            get
            {
                return this.norroZoControl;
            }
        }

        public NorroZo Product
        {
            get
            {
                return this.NorroZoControl.Product;
            }
            set
            {
                this.NorroZoControl.Product = value;
            }
        }

        public NorroZoForm()
        {
            InitializeComponent();
            // Lets the inner control close this form from its buttons.
            norroZoControl.parent = this;
            ShowIcon = false;
        }

        private void NorroZoForm_Load(object sender, EventArgs e)
        {
            TopMost = true;
            Focus();
        }

        /// <summary>
        /// Call this after setting Product, because setting a product rewrites both heading labels
        /// and would replace any header applied earlier.
        /// </summary>
        public void SetWindowConfig(ProductWindowConfig config)
        {
            NorroZoControl.SetWindowConfig(config);
        }

        void IProductInfoWindow.ShowDialog()
        {
            ShowDialog();
        }

        void IProductInfoWindow.Show()
        {
            this.Show();
        }
    }
}
