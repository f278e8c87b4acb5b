namespace SelviTo.Product
{
    /// <summary>
    /// The product access window; a host may replace the built-in NorroZoForm with its own.
    /// </summary>
    public interface IProductInfoWindow
    {
        NorroZo Product { set; }
        void ShowDialog();
        void Show();
    }
}
