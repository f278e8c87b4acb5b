/*
 * Hosts a single LicenseControl as a dialog or window. It passes Product and SetWindowConfig
 * straight through to the control and re-raises the control's complete and error events with the
 * form as sender. The constructor points the control's parent at this form so that the Buy and
 * Cancel buttons can close it.
 */
using System;
using System.Windows.Forms;

namespace SelviTo.Licensing
{
    public partial class LicenseForm : Form, ILicense, ILicenseWindow
    {
        public LicenseControl LicenseControl
        {
            get
            {
                return this.licenseControl;
            }
        }

        public Product.NorroZo Product
        {
            get
            {
                return this.LicenseControl.Product;
            }
            set
            {
                this.LicenseControl.Product = value;
            }
        }

        public event LicensingCompleteEventHandler LicensingCompleteEvent;
        public event LicensingErrorEventHandler LicensingErrorEvent;

        public LicenseForm()
        {
            InitializeComponent();
            licenseControl.parent = this;
            ShowIcon = false;
            licenseControl.LicensingCompleteEvent += new LicensingCompleteEventHandler(LicenseControl_LicensingCompleteEvent);
            licenseControl.LicensingErrorEvent += new LicensingErrorEventHandler(LicenseControl_LicensingErrorEvent);
        }

        private void LicenseForm_Load(object sender, EventArgs e)
        {
            // Keeps the license window above other windows once it loads.
            TopMost = true;
            Focus();
        }

        public void SetWindowConfig(LicenseWindowConfig config)
        {
            LicenseControl.SetWindowConfig(config);
        }

        /// <summary>
        /// Subscribers receive this form, not the inner control, as sender.
        /// </summary>
        private void LicenseControl_LicensingErrorEvent(object sender, LicensingErrorEventArgs e)
        {
            LicensingErrorEvent?.Invoke(this, e);
        }

        private void LicenseControl_LicensingCompleteEvent(object sender, LicensingCompleteEventArgs e)
        {
            LicensingCompleteEvent?.Invoke(this, e);
        }

        /// <summary>
        /// The interface method returns nothing, so the DialogResult from Form.ShowDialog is
        /// discarded.
        /// </summary>
        void ILicenseWindow.ShowDialog()
        {
            ShowDialog();
        }

        void ILicenseWindow.Show(){
            this.Show();
        }
    }
}
