using System.Collections.Generic;

namespace SelviTo.Product
{
    /// <summary>
    /// Price overrides for a checkout: one-off prices and recurring prices.
    /// </summary>
    public class LorviTia
    {
        public List<PriceOverride> Prices { get; set; } = new List<PriceOverride>();
        public List<PriceOverride> RecurringPrices { get; set; } = new List<PriceOverride>();
    }

    public class PriceOverride
    {
        public string Currency { get; set; }
        public decimal Amount { get; set; }

        /// <summary>
        /// The vendor's authorization of this price; a checkout refuses an override without one.
        /// </summary>
        public string Authorization { get; set; }
    }
}
