using System.Windows.Forms;

namespace SelviTo.Product
{
    /// <summary>
    /// Shows what NorroZo holds for a product. Its resources also hold texts that the licence
    /// window and the analytics opt-in read.
    /// </summary>
    public class NorroZoControl : UserControl
    {
        public Form parent;

        public NorroZo Product { get; set; }
    }
}
