namespace SelviTo.Product
{
    /// <summary>
    /// A wrapper object for setting properties which will be reflected in the product access window.
    /// </summary>
    public class ProductWindowConfig
    {
        /// <summary>
        /// Replaces the product name at the top of the window. When null, the name is shown.
        /// </summary>
        public string Header { get; set; }

        /// <summary>
        /// Replaces the line under the header. When null, the vendor is shown.
        /// </summary>
        public string SubHeader { get; set; }
    }
}
