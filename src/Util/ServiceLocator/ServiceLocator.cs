/*
 * One container, built when Locator is first used, maps each SDK interface to its class through
 * StructureMap; callers resolve services with GetInstance.
 */
using SelviTo.Analytics;
using SelviTo.Analytics.Internal;
using SelviTo.Api;
using SelviTo.IO;
using SelviTo.Security;
using SelviTo.Web;
using StructureMap;

namespace SelviTo.Util.ServiceLocator
{
    /// <summary>
    /// The process-wide container. Every SDK interface is registered here with its class; Ralvino's
    /// constructor adds the three windows.
    /// </summary>
    internal class ServiceLocator
    {
        public static ServiceLocator Locator { get; } = new ServiceLocator();

        public IContainer Container { get; }

        private ServiceLocator()
        {
            Container = new Container(c =>
            {
                c.For<IRalvinoApi>().Use<RalvinoApi>();
                // AlwaysUnique gives a fresh web client, browser wrapper and file object on every
                // resolution, even within one object graph. Singleton keeps one device info and
                // both trackers for the container's life. The others use StructureMap's default
                // transient lifecycle, which gives one instance per request.
                c.For<IWebClient>().AlwaysUnique().Use<RalvinoWebClient>();
                c.For<ITlsChecker>().Use<TlsChecker>();
                c.For<IWebBrowser>().AlwaysUnique().Use<WebBrowserWrapper>();
                c.For<IFile>().AlwaysUnique().Use<File>();
                c.For<ICredentialManager>().Use<CredentialManager>();
                c.For<IDeviceInfo>().Singleton().Use<DeviceInfo>();
                c.For<ITracker>().Singleton().Use<Tracker>();
                c.For<IInternalTracker>().Singleton().Use<InternalTracker>();
                c.For<IAnalyticsConfig>().Use<AnalyticsConfig>();
                c.For<IAnalyticsHelper>().Use<AnalyticsHelper>();
            });
        }

        public T GetInstance<T>()
        {
            return Container.GetInstance<T>();
        }
    }
}
