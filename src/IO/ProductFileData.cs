/*
 * Holds a NorroZo product's catalog, trial, pricing and subscription fields in a shape Json.NET
 * can persist and restore. Every property has a private setter that Json.NET can reach because it
 * carries JsonProperty. Values are therefore set either on deserialization or through the explicit
 * cast from NorroZo, which copies every field one to one.
 */
namespace SelviTo.IO
{
    using System;

    using Newtonsoft.Json;

    using SelviTo.Product;

    /// <summary>
    ///     Represents the data that gets persisted to disk, related to product data.
    /// </summary>
    internal class ProductFileData
    {
        [JsonProperty]
        public string ProductId { get; private set; }

        [JsonProperty]
        public string ProductName { get; private set; }

        [JsonProperty]
        public string VendorName { get; private set; }

        /// <summary>
        /// With Json.NET's default settings, enum values such as this one are stored as numbers, so
        /// reordering the enum's members would change how saved files read back.
        /// </summary>
        [JsonProperty]
        public TrialType TrialType { get; private set; }

        [JsonProperty]
        public string TrialText { get; private set; }

        [JsonProperty]
        public int TrialLength { get; private set; }

        /// <summary>
        /// These three dates are copied as they are from the product. With Json.NET's default date
        /// handling they are written as ISO 8601 text and keep their DateTimeKind when read back.
        /// </summary>
        [JsonProperty]
        public DateTime LastRefreshDate { get; private set; }

        [JsonProperty]
        public DateTime LastVerifyDate { get; private set; }

        [JsonProperty]
        public DateTime LastSuccessfulVerifiedDate { get; private set; }
        
        /// <summary>
        /// Prices use decimal, which Json.NET writes as a JSON number without binary rounding; for
        /// example, 9.99 reads back as 9.99.
        /// </summary>
        [JsonProperty]
        public decimal BasePrice { get; private set; }

        [JsonProperty]
        public decimal CurrentPrice { get; private set; }

        [JsonProperty]
        public decimal DiscountPercent { get; private set; }

        [JsonProperty]
        public string Currency { get; private set; }

        [JsonProperty]
        public string ImagePath { get; private set; }

        [JsonProperty]
        public string ImageUrl { get; private set; }

        [JsonProperty]
        public ProductType ProductType { get; private set; }

        [JsonProperty]
        public bool CanForceExit { get; private set; }

        [JsonProperty]
        public bool WillContinueAtTrialEnd { get; private set; }

        [JsonProperty]
        public decimal RecurringBasePrice { get; private set; }

        [JsonProperty]
        public int SubscriptionPlanLength { get; private set; }

        [JsonProperty]
        public SubscriptionPlanType SubscriptionPlanType { get; private set; }

        [JsonProperty]
        public int SubscriptionTrialLength { get; private set; }

        /// <summary>
        /// p must not be null, since the cast reads each of its members. Any member added here must
        /// also exist on NorroZo for this to compile.
        /// </summary>
        public static explicit operator ProductFileData(NorroZo p)
        {
            return new ProductFileData(){
                ProductId = p.ProductId,
                ProductName = p.ProductName,
                VendorName = p.VendorName,
                TrialType = p.TrialType,
                TrialText = p.TrialText,
                TrialLength = p.TrialLength,
                LastRefreshDate = p.LastRefreshDate,
                LastVerifyDate = p.LastVerifyDate,
                LastSuccessfulVerifiedDate = p.LastSuccessfulVerifiedDate,
                BasePrice = p.BasePrice,
                CurrentPrice = p.CurrentPrice,
                DiscountPercent = p.DiscountPercent,
                Currency = p.Currency,
                ImagePath = p.ImagePath,
                ImageUrl = p.ImageUrl,
                ProductType = p.ProductType,
                CanForceExit = p.CanForceExit,
                WillContinueAtTrialEnd = p.WillContinueAtTrialEnd,
                RecurringBasePrice = p.RecurringBasePrice,
                SubscriptionPlanLength = p.SubscriptionPlanLength,
                SubscriptionPlanType = p.SubscriptionPlanType,
                SubscriptionTrialLength = p.SubscriptionTrialLength
            };
        }
    }
}
