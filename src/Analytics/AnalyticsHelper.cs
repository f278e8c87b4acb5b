/*
 * Records lifecycle, custom and payment events through the ITracker and keeps the opt-in state in
 * RalvinoSettings. StartTrackingForProduct queues install, launch and update events from the saved
 * first-launch flag and version. Track and Payment add prefixed events. The opt-in methods store
 * the user's choice, and EnableOptIn shows the dialog only until it has been answered. Every
 * method that changes settings saves them before it returns.
 */
namespace SelviTo.Analytics
{
    using System;
    using System.Collections.Generic;
    using Product;
    using Util;
    using Util.ServiceLocator;

    public class AnalyticsHelper : IAnalyticsHelper
    {

        public bool IsOptedIn
        {
            get { return RalvinoSettings.Default.AnalyticsOptedIn; }
        }

        void IAnalyticsHelper.StartTrackingForProduct(NorroZo product)
        {
            // Upgrade copies settings saved by an earlier version, before they are read or changed
            // below.
            if (!RalvinoSettings.Default.ApplicationVersion.Equals(AssemblyHelper.GetEntryAssemblyVersion().ToString()))
            {
                RalvinoSettings.Default.Upgrade();
                RalvinoSettings.Default.Save();
            }

            // FirstLaunch is cleared right after the install event, so "PSDK.Install" is queued
            // once per settings store, while "PSDK.Launch" below is queued and counted on every
            // call.
            if (RalvinoSettings.Default.FirstLaunch)
            {
                ServiceLocator.Locator.GetInstance<ITracker>().AddEvent("PSDK.Install", null);
                RalvinoSettings.Default.FirstLaunch = false;
                RalvinoSettings.Default.FirstLaunchDate = DateTime.Now;
                RalvinoSettings.Default.Save();
            }

            ServiceLocator.Locator.GetInstance<ITracker>().AddEvent("PSDK.Launch", null);
            RalvinoSettings.Default.LaunchCounter += 1;
            RalvinoSettings.Default.Save();

            // PreviousVersion below reads the value that Upgrade copied, and the new version is
            // stored afterwards.
            if (!RalvinoSettings.Default.ApplicationVersion.Equals(AssemblyHelper.GetEntryAssemblyVersion().ToString()))
            {
                Dictionary<string, string> updateProperties = new Dictionary<string, string>()
                {
                    {"Update.PreviousVersion", RalvinoSettings.Default.ApplicationVersion},
                    {"Update.CurrentVersion", AssemblyHelper.GetEntryAssemblyVersion().ToString() }
                };
                ServiceLocator.Locator.GetInstance<ITracker>().AddEvent("PSDK.Update", updateProperties);
                RalvinoSettings.Default.ApplicationVersion = AssemblyHelper.GetEntryAssemblyVersion().ToString();
                RalvinoSettings.Default.Save();
            }
        }

        public void Track(string action, Dictionary<string, string> properties)
        {
            // Custom events all get the "PSDK.Custom." prefix, and names starting with "PSDK" are
            // refused so they stay apart from built-in events. Example: "Click" becomes
            // "PSDK.Custom.Click", while "PSDKTest" throws. The check is case-sensitive, and a
            // null action throws NullReferenceException.
            if(action.Length >= 4 && action.StartsWith("PSDK"))
            {
                throw new RalvinoException("Custom events cannot begin with 'PSDK'");
            }

            ServiceLocator.Locator.GetInstance<ITracker>().AddEvent("PSDK.Custom." + action, properties);
        }

        internal void Payment(decimal amount, string currency, string productId)
        {
            // Invariant formatting turns 9.99m into "9.99", not "9,99" under a comma-decimal
            // culture.
            Dictionary<string, string> paymentProperties = new Dictionary<string, string>()
            {
                {"Payment.Store", ""},
                {"$sale_value", amount.ToString(System.Globalization.CultureInfo.InvariantCulture)},
                {"$sale_currency", currency},
                {"Payment.Product", productId},
            };

            ServiceLocator.Locator.GetInstance<ITracker>().AddEvent("PSDK.Payment", paymentProperties);
        }

        public void DisableTracking()
        {
            RalvinoSettings.Default.AnalyticsOptedIn = false;
            RalvinoSettings.Default.Save();
        }

        public void EnableTracking()
        {
            RalvinoSettings.Default.AnalyticsOptedIn = true;
            RalvinoSettings.Default.Save();
        }

        /// <summary>
        /// PresentOptInDialog sets AnalyticsOptInSetByUser on either answer, so the dialog is not
        /// shown again after that.
        /// </summary>
        public void EnableOptIn()
        {
            if(RalvinoSettings.Default.AnalyticsOptInSetByUser == false)
            {
                PresentOptInDialog();
            }
        }

        public void PresentOptInDialog()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NorroZoControl));

            // The message resource is a format string whose {0} placeholder, if present, receives
            // the entry assembly's name.
            var result = System.Windows.Forms.MessageBox.Show(String.Format(resources.GetString("txtOptinMessage.Text"), AssemblyHelper.GetEntryAssemblyName()), resources.GetString("txtOptinHeader.Text"), System.Windows.Forms.MessageBoxButtons.YesNo);
            // YesNo buttons return Yes or No. Any other result leaves both opt-in settings
            // unchanged and only saves.
            if (result == System.Windows.Forms.DialogResult.Yes)
            {
                this.EnableTracking();
                RalvinoSettings.Default.AnalyticsOptInSetByUser = true;
            }
            else if(result == System.Windows.Forms.DialogResult.No)
            {
                this.DisableTracking();
                RalvinoSettings.Default.AnalyticsOptInSetByUser = true;
            }

            RalvinoSettings.Default.Save();
        }
    }
}
