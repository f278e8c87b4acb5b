namespace SelviTo.Licensing
{
    /// <summary>
    /// A wrapper object for setting properties which will be reflected in the SDK UI.
    /// </summary>
    public class LicenseWindowConfig
    {
        /// <summary>
        /// Sets the title that shows up in the activation/licensing UI. When null, the default header will be shown.
        /// </summary>
        public string Header { get; set; }

        /// <summary>
        /// Sets the subheading that shows up in the activation/licensing UI. When null, the default subheader will be shown.
        /// </summary>
        public string SubHeader { get; set; }

        /// <summary>
        /// Pre-loads the activation/licensing fields with prepopulated data. In,
        /// make sure to set UserEmail & LicenseCode properties.
        /// </summary>
        public bool PreloadFields { get; internal set; }

        /// <summary>
        /// Email entered by the user.
        /// </summary>
        public string UserEmail { get; internal set; }

        /// <summary>
        /// The license key.
        /// </summary>
        public string LicenseCode { get; internal set; }
    }
}
