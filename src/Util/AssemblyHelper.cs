using System;
using System.Reflection;

namespace SelviTo.Util
{
    /// <summary>
    /// Names the host application. Where there is no entry assembly (a host that loads the SDK
    /// into another application domain), the SDK's own assembly stands for it.
    /// </summary>
    internal static class AssemblyHelper
    {
        private static Assembly EntryAssembly
        {
            get { return Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly(); }
        }

        public static string GetEntryAssemblyName()
        {
            return EntryAssembly.GetName().Name;
        }

        public static Version GetEntryAssemblyVersion()
        {
            return EntryAssembly.GetName().Version;
        }
    }
}
