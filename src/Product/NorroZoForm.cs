using System.Windows.Forms;

namespace SelviTo.Product
{
    /// <summary>
    /// The built-in product access window, hosting a NorroZoControl.
    /// </summary>
    public class NorroZoForm : Form, IProductInfoWindow
    {
        private readonly NorroZoControl productControl;

        public NorroZoForm()
        {
            productControl = new NorroZoControl { Dock = DockStyle.Fill, parent = this };
            Controls.Add(productControl);
            ShowIcon = false;
        }

        public NorroZo Product
        {
            get { return productControl.Product; }
            set { productControl.Product = value; }
        }

        public void SetWindowConfig(ProductWindowConfig config)
        {
        }

        void IProductInfoWindow.ShowDialog()
        {
            ShowDialog();
        }

        void IProductInfoWindow.Show()
        {
            Show();
        }
    }
}
