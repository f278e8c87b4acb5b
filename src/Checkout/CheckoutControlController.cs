namespace SelviTo.Checkout
{
    /// <summary>
    /// Does CheckoutControl's work through its IWebBrowser wrapper.
    /// </summary>
    internal class CheckoutControlController
    {
        private readonly CheckoutControl control;

        public CheckoutControlController(CheckoutControl control)
        {
            this.control = control;
        }

        public string WebBrowserVersion
        {
            get { return control.WebBrowser.Version; }
        }

        public void SetupControl()
        {
            control.labelCompleting.Visible = false;
        }

        public void StartPurchase()
        {
        }

        public void ShowLoadingCircle(bool showLabel)
        {
            control.loadingCircle.Visible = control.loadingCircle.Active = true;
            control.labelCompleting.Visible = showLabel;
            control.loadingCircle.BringToFront();
            control.labelCompleting.BringToFront();
        }

        public void HideLoadingCircle()
        {
            control.loadingCircle.Visible = control.loadingCircle.Active = false;
            control.labelCompleting.Visible = false;
        }

        public void LaunchDefaultBrowser()
        {
        }
    }
}
