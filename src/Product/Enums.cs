namespace SelviTo.Product
{
    /// <summary>
    /// Saved as integers in the product file: keep the order.
    /// </summary>
    public enum TrialType
    {
        None,
        Limited,
        Unlimited
    }

    public enum ProductType
    {
        SDKProduct,
        ParentProduct,
        ChildProduct,
        Product,
        SubscriptionPlan
    }

    public enum SubscriptionPlanType
    {
        Day,
        Week,
        Month,
        Year
    }

    public enum VerificationState
    {
        Verified,
        Unverified,
        UnableToVerify
    }
}
