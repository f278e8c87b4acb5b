namespace SelviTo.Product
{
    /// <summary>
    /// Properties that change the product access window.
    /// </summary>
    public class ProductWindowConfig
    {
    }
}
