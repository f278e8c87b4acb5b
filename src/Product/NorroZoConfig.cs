/*
 * Holds the settings that CreateProduct(id, productType, configuration) copies onto a new product
 * when it has no product file yet.
 */
namespace SelviTo.Product
{
    public class NorroZoConfig
    {
        public string ProductName { get; set; }
        public string VendorName { get; set; }
        public TrialType TrialType { get; set; }
        public int TrialLength { get; set; }
        public string TrialText { get; set; }
        public string ActivateMessage { get; set; }
        public string ImagePath { get; set; }
        /// <summary>
        /// Becomes both BasePrice and CurrentPrice of a new product.
        /// </summary>
        public decimal Price { get; set; }
        public string Currency { get; set; }
        /// <summary>
        /// These subscription settings are copied only when the product type is SubscriptionPlan.
        /// </summary>
        public decimal RecurringPrice { get; set; }
        public int SubscriptionPlanLength { get; set; }
        public SubscriptionPlanType SubscriptionPlanType { get; set; }
        public int SubscriptionTrialLength { get; set; }

        public NorroZoConfig()
        {

        }
    }
}
