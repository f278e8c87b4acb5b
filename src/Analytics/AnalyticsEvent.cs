/*
 * Holds one tracked action and builds the dictionary sent for it. The constructor fixes the
 * action, the caller's properties and a UTC timestamp. GetPayloadForProduct gathers app, OS,
 * device, hardware and language properties from IDeviceInfo and the environment, then overlays the
 * caller's properties. It wraps the result with the action, the timestamp, the product's write key
 * from IAnalyticsConfig and the device identifier as actor.
 */
namespace SelviTo.Analytics
{
    using Product;
    using System;
    using System.Collections.Generic;
    using System.Reflection;
    using Util;
    using Util.ServiceLocator;

    class AnalyticsEvent
    {
        public string Action { get; set; }
        public string Timestamp { get; set; }
        public Dictionary<string, string> Properties { get; set; } = new Dictionary<string, string>();

        public AnalyticsEvent(string action, Dictionary<string, string> properties)
        {
            this.Action = action;
            // A null or empty argument keeps the default empty dictionary, so Properties is not
            // null after construction; a non-empty one is stored by reference, not copied.
            if (properties != null && properties.Count > 0)
            {
                this.Properties = properties;
            }
            
            var dateTime = DateTime.UtcNow;
            // UTC time to the second with a literal Z. The invariant culture keeps the digits and
            // separators from varying with the user's locale.
            this.Timestamp = dateTime.ToString("yyyy-MM-ddTHH:mm:ssZ", System.Globalization.CultureInfo.InvariantCulture);
        }

        internal Dictionary<string, object> GetPayloadForProduct(NorroZo product)
        {
            // payload holds the top-level fields and applicationProperties becomes its nested
            // "properties" object. Values have mixed types: the build number, CPU count and RAM
            // size in megabytes stay ints.
            Dictionary<string, object> payload = new Dictionary<string, object>();
            Dictionary<string, object> applicationProperties = new Dictionary<string, object>();

            var deviceInfo = ServiceLocator.Locator.GetInstance<IDeviceInfo>();
            

            applicationProperties.Add("Application.Version", AssemblyHelper.GetEntryAssemblyVersion().ToString());
            applicationProperties.Add("Application.Build", AssemblyHelper.GetEntryAssemblyVersion().Build);
            applicationProperties.Add("Application.SDKVersion", Assembly.GetExecutingAssembly().GetName().Version.ToString());
            applicationProperties.Add("Application.Platform", "windows");
            applicationProperties.Add("OS.VersionMajor", Environment.OSVersion.Version.Major.ToString());
            applicationProperties.Add("OS.VersionMinor", Environment.OSVersion.Version.Minor.ToString());
            applicationProperties.Add("OS.Type", "windows");

            applicationProperties.Add("Device.Varient", "windows");
            applicationProperties.Add("Device.Type", "desktop");
            applicationProperties.Add("Device.SubVarient", deviceInfo.GetModelName());
            applicationProperties.Add("Device.Identifier", deviceInfo.GetModelName());

            applicationProperties.Add("HW.CPU_COUNT", Environment.ProcessorCount);
            applicationProperties.Add("HW.RAM_SIZE", deviceInfo.GetRamSize());
            applicationProperties.Add("HW.CPU_TYPE", deviceInfo.GetCpuName());
            applicationProperties.Add("HW.GPU_MODEL", deviceInfo.GetGpuName());


            applicationProperties.Add("User.Language", System.Globalization.CultureInfo.CurrentCulture.TwoLetterISOLanguageName);

            payload.Add("action_name", this.Action);
            payload.Add("timestamp", this.Timestamp);
            // Empty when no write key has been saved yet.
            payload.Add("write_key", ServiceLocator.Locator.GetInstance<IAnalyticsConfig>().GetAnalyticsKey(AnalyticsConfig.WRITE_KEY, product));
            payload.Add("actor", deviceInfo.GetDeviceIdentifier());
            

            // A caller property with a name already set above, such as "OS.Type", replaces it.
            foreach (var p in this.Properties)
            {
                applicationProperties[p.Key] = p.Value;
            }

            payload.Add("properties", applicationProperties);

            return payload;
        }

    }
}
