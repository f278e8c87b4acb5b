using System;
using System.Drawing;

namespace SelviTo.Util
{
    /// <summary>
    /// The process's user agent and the display's scaling, in managed code.
    /// </summary>
    internal static class NativeMethods
    {
        private const float DefaultDpi = 96f;
        private static readonly object userAgentLock = new object();
        private static string userAgent = "Mozilla/5.0 (" + Environment.OSVersion.VersionString + ")";

        /// <summary>
        /// The user agent kept for this process.
        /// </summary>
        public static string GetUserAgent()
        {
            lock (userAgentLock)
            {
                return userAgent;
            }
        }

        public static void AppendToUserAgent(string token)
        {
            lock (userAgentLock)
            {
                userAgent = userAgent + " " + token;
            }
        }

        /// <summary>
        /// The screen's DPI over the 96 DPI of 100 % scaling.
        /// </summary>
        public static float GetScalingFactor()
        {
            using (var graphics = Graphics.FromHwnd(IntPtr.Zero))
            {
                return graphics.DpiY / DefaultDpi;
            }
        }
    }
}
