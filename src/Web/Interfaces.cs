/*
 * Declares internal contracts for three web concerns: HTTP requests made through System.Net event
 * and header types, a Windows Forms browser control, and a TLS version check against a URL. The
 * file holds only interface declarations.
 */
namespace SelviTo.Web
{
    using System;
    using System.Collections.Specialized;
    using System.IO;
    using System.Net;
    using System.Windows.Forms;
    /// <summary>
    /// Each async method pairs with the completed event of the same kind, and the event delegate
    /// types are those System.Net uses.
    /// </summary>
    internal interface IWebClient
    {
        WebHeaderCollection Headers { get; set; }
        event UploadValuesCompletedEventHandler UploadValuesCompleted;
        event UploadStringCompletedEventHandler UploadStringCompleted;
        event DownloadStringCompletedEventHandler DownloadStringCompleted;
    
        Stream OpenRead(string url);
        void UploadStringAsync(Uri address, string data);
        void UploadValuesAsync(Uri address, string method, NameValueCollection data, Object userToken);
        void DownloadStringAsync(Uri address, Object userToken);
    
    }
    
    internal interface IWebBrowser
    {
        event WebBrowserNavigatingEventHandler Navigating;
        event WebBrowserDocumentCompletedEventHandler DocumentCompleted;
        bool IsWebBrowserContextMenuEnabled { get; set;}
        bool WebBrowserShortcutsEnabled { get; set;}
        bool ScriptErrorsSuppressed { get; set; }
        string Version { get; }
        WebBrowser Browser { get; set; }
        /// <summary>
        /// Exposes the COM browser object from SHDocVw alongside the managed control in Browser.
        /// </summary>
        SHDocVw.WebBrowser ActiveXInstance { get; }
        HtmlDocument Document { get; }
        void Navigate(string url);
    }
	internal interface ITlsChecker
    {
        /// <summary>
        /// Returns nothing, so any result must come through side effects or exceptions.
        /// </summary>
        void TestForTLSVersion(string url);
    }
}
