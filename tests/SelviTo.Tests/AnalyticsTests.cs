/*
 * Checks the SDK's analytics path end to end. Configuring a tracked product stores its plan and
 * write key in the settings, and the tests then call AnalyticsHelper and read the server output to
 * see which events reached the server. Each output function from Sdk reads what the server has
 * logged, and PumpUntil handles window messages until a condition holds, because events are sent
 * asynchronously. RalvinoSettings.Default is shared by every test, so the tests that depend on a
 * flag set it before acting.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using Newtonsoft.Json;
using SelviTo.Analytics;
using SelviTo.Util.ServiceLocator;
using Xunit;

namespace SelviTo.Tests
{
    public class AnalyticsTests
    {
        /// <summary>
        /// Every event for product 500100 is expected to carry these two fields in this order, so
        /// the assertions append this text to the event name.
        /// </summary>
        private const string Tracked = "write_key=write-key-500100 product=500100";

        [Fact]
        public void Configure_StoresTheAnalyticsKeysAndTracksTheLaunch()
        {
            // Emptying both stored maps and marking a first launch makes this run behave as a
            // fresh install, so an Install event is expected before the Launch event.
            RalvinoSettings.Default.AnalyticsPlans = RalvinoSettings.Default.AnalyticsWriteKeys = "";
            RalvinoSettings.Default.FirstLaunch = true;

            var output = Sdk.ConfigureTrackedProduct();

            Assert.Equal("plan-500100", JsonConvert.DeserializeObject<Dictionary<string, string>>(RalvinoSettings.Default.AnalyticsPlans)["500100"]);
            Assert.Equal("write-key-500100", JsonConvert.DeserializeObject<Dictionary<string, string>>(RalvinoSettings.Default.AnalyticsWriteKeys)["500100"]);
            Assert.Contains("event PSDK.Install " + Tracked, output());
            Assert.Contains("event PSDK.Launch " + Tracked, output());

            // This second configure is no longer a first launch. Its output still shows Launch and
            // later App.launched, but Install must not appear there.
            var again = Sdk.ConfigureTrackedProduct();
            Assert.Contains("event PSDK.Launch " + Tracked, again());
            Assert.True(Sdk.PumpUntil(() => again().Contains("event App.launched " + Tracked)));
            Assert.DoesNotContain("PSDK.Install", again());
        }

        [Fact]
        public void Tracking_StopsForAProductWithoutAnalytics()
        {
            // 500200 has no tools; 500300 has the analytics tool without a plan.
            foreach (var product in new[] { "500200", "500300" })
            {
                Sdk.ConfigureTrackedProduct();
                // The tracked product is configured first and then replaced by a catalogue product
                // without analytics. The one-second pump lets the setup's own requests finish
                // before output is captured.
                Sdk.ConfigureCatalogueProduct(product);
                Sdk.PumpUntil(() => false, 1000);
                var output = Sdk.ServerOutputFromNow();

                new AnalyticsHelper().Track("Exported", null);

                // The condition never holds, so the full second passes and a dropped event has
                // time to appear; its absence below is therefore meaningful.
                Sdk.PumpUntil(() => false, 1000);
                Assert.DoesNotContain("PSDK.Custom.Exported", output());
            }
        }

        [Fact]
        public void Payment_IsSentInTheServersFormatWhateverTheCulture()
        {
            var output = Sdk.ConfigureTrackedProduct();
            var culture = Thread.CurrentThread.CurrentCulture;
            // Finnish culture writes decimals with a comma, so the sale value comes out as 19.99
            // only if the helper formats it without regard to the thread culture.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("fi-FI");
            try
            {
                new AnalyticsHelper().Payment(19.99m, "USD", "500100");
            }
            finally
            {
                // The culture is thread state shared with later tests, so it is restored even if
                // Payment throws.
                Thread.CurrentThread.CurrentCulture = culture;
            }

            Assert.True(Sdk.PumpUntil(() => output().Contains("event PSDK.Payment")));
            // The pattern captures the timestamp and the sale value as the first two tokens
            // without spaces after the tracked fields.
            var sent = Regex.Match(output(), "event PSDK.Payment " + Tracked + " timestamp=(\\S+) sale_value=(\\S+)");
            // The timestamp must be UTC in ISO form with a trailing Z and, as the next line
            // checks, no more than a minute old.
            var timestamp = DateTime.ParseExact(sent.Groups[1].Value, "yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal);
            Assert.InRange(DateTime.UtcNow - timestamp, TimeSpan.Zero, TimeSpan.FromMinutes(1));
            Assert.Equal("19.99", sent.Groups[2].Value);
        }

        [Fact]
        public void Track_SendsCustomEventsAndRefusesTheSdksOwnPrefix()
        {
            var output = Sdk.ConfigureTrackedProduct();
            var analytics = new AnalyticsHelper();

            analytics.Track("Exported", new Dictionary<string, string> { { "format", "png" } });

            Assert.True(Sdk.PumpUntil(() => output().Contains("event PSDK.Custom.Exported " + Tracked)));
            // Names beginning with PSDK. belong to the SDK's own events, so Track throws instead
            // of sending one.
            Assert.Throws<RalvinoException>(() => analytics.Track("PSDK.Exported", null));
        }

        [Fact]
        public void DisableTracking_StopsSendingUntilEnabledAgain()
        {
            Sdk.ConfigureTrackedProduct();
            var analytics = new AnalyticsHelper();
            // Output is captured only after configuring, so the checks below see nothing but the
            // events from the opt-out sequence.
            var output = Sdk.ServerOutputFromNow();

            analytics.DisableTracking();
            analytics.Track("WhileOptedOut", null);
            analytics.EnableTracking();
            analytics.Track("WhileOptedIn", null);

            Assert.True(Sdk.PumpUntil(() => output().Contains("event PSDK.Custom.WhileOptedIn")));
            Assert.DoesNotContain("WhileOptedOut", output());
        }

        [Fact]
        public void EnableOptIn_AsksUntilTheUserHasAnswered()
        {
            Sdk.ConfigureTrackedProduct();
            var analytics = new AnalyticsHelper();
            // Clearing this flag makes EnableOptIn ask the question again.
            RalvinoSettings.Default.AnalyticsOptInSetByUser = false;

            // OnNextWindow runs EnableOptIn and answers the window it opens with No. That answer
            // is stored as opted out and marked as given by the user.
            var asked = Sdk.OnNextWindow<Form>(box => Click(box, "No"), analytics.EnableOptIn);
            Assert.Equal("Help improve this application", asked.Text);
            Assert.False(RalvinoSettings.Default.AnalyticsOptedIn);
            Assert.True(RalvinoSettings.Default.AnalyticsOptInSetByUser);

            // With an answer recorded, this call opens no window and leaves the choice unchanged.
            analytics.EnableOptIn();
            Assert.False(RalvinoSettings.Default.AnalyticsOptedIn);

            RalvinoSettings.Default.AnalyticsOptInSetByUser = false;
            Sdk.OnNextWindow<Form>(box => Click(box, "Yes"), analytics.EnableOptIn);
            Assert.True(RalvinoSettings.Default.AnalyticsOptedIn);
        }

        [Fact]
        public void DeviceInfo_ReadsThisMachinesHardware()
        {
            var device = ServiceLocator.Locator.GetInstance<IDeviceInfo>();
            // The expected values come from the Linux /proc files. The first model name line gives
            // the CPU name.
            var cpu = File.ReadLines("/proc/cpuinfo").First(l => l.StartsWith("model name")).Split(':')[1].Trim();
            // MemTotal is given in kilobytes and is rounded to megabytes below, so for example
            // 16384000 kB becomes 16000.
            var memoryKb = double.Parse(File.ReadLines("/proc/meminfo").First(l => l.StartsWith("MemTotal")).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)[1]);

            Assert.Equal(cpu, device.GetCpuName());
            Assert.Equal((int)Math.Round(memoryKb / 1024), device.GetRamSize());
            Assert.NotEqual("Unknown", device.GetModelName());
        }

        internal static void Click(Form box, string button)
        {
            // The & of a keyboard mnemonic is stripped before the label is compared. Single fails
            // if no button, or more than one, has that label.
            box.Controls.OfType<Button>().Single(b => b.Text.Replace("&", "") == button).PerformClick();
        }
    }
}
