/*
 * Holds the license fields of a NorroZo product in a form Json.NET can write and read back. Each
 * property carries JsonProperty, so Json.NET can fill its private setter on deserialization. The
 * explicit cast from NorroZo is the way to build one with values in code.
 */
namespace SelviTo.IO
{
    using System;

    using Newtonsoft.Json;
    using SelviTo.Product;

    /// <summary>
    ///     Represents the data that gets persisted to disk, related to license data.
    /// </summary>
    internal class LicenseFileData
    {
        [JsonProperty]
        public string ProductId { get; private set; }

        [JsonProperty]
        public DateTime TrialStartDate { get; private set; }

        [JsonProperty]
        public string LicenseCode { get; private set; }

        [JsonProperty]
        public string LicenseCodeHash { get; private set; }

        [JsonProperty]
        public DateTime LicenseExpiryDate { get; private set; }

        [JsonProperty]
        public string ActivationEmail { get; private set; }

        [JsonProperty]
        public string ActivationId { get; private set; }

        [JsonProperty]
        public DateTime ActivationDate { get; private set; }
        
        /// <summary>
        /// Serialized under the name license_uuid and filled from the product's licenseUUID member.
        /// </summary>
        [JsonProperty]
        public string license_uuid { get; private set; }

        /// <summary>
        /// Copies each field one to one. p must not be null, because every member is read from it.
        /// </summary>
        public static explicit operator LicenseFileData(NorroZo p)
        {
            return new LicenseFileData(){
                ProductId = p.ProductId,
                TrialStartDate = p.TrialStartDate,
                LicenseCode = p.LicenseCode,
                LicenseCodeHash = p.LicenseCodeHash,
                LicenseExpiryDate = p.LicenseExpiryDate,
                ActivationEmail = p.ActivationEmail,
                ActivationId = p.ActivationId,
                ActivationDate = p.ActivationDate,
                license_uuid = p.licenseUUID
            };
        }
    }
}
