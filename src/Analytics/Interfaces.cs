/*
 * Declares the analytics contracts: a tracker that is opened, stopped and given named events with
 * string properties for a product; a configuration source that looks up a product's tools and
 * analytics keys; a helper that starts tracking for a product; device facts; and an internal
 * tracker that is started and then given events.
 */
using System;
using System.Collections.Generic;
using SelviTo.Product;

namespace SelviTo.Analytics
{
    internal interface ITracker
    {
        NorroZo Product { set; }
        void Open();
        void Stop();
        void AddEvent(string name, Dictionary<string, string> properties);
    }

    internal interface IAnalyticsConfig
    {
        /// <summary>
        /// The answer comes back through the continuation's bool, not through a return value.
        /// </summary>
        void GetToolsForProduct(NorroZo product, Action<bool> continuation);
        string GetAnalyticsKey(string key, NorroZo product);
    }

    internal interface IAnalyticsHelper
    {
        void StartTrackingForProduct(NorroZo product);
    }

    internal interface IDeviceInfo
    {
        string GetDeviceIdentifier();
        string GetModelName();
        int GetRamSize();
        string GetCpuName();
        string GetGpuName();
    }
}

namespace SelviTo.Analytics.Internal
{
    internal interface IInternalTracker
    {
        void Start();
        void AddEvent(string name, Dictionary<string, string> properties);
    }
}
