/*
 * Forwards properties and Navigate to the wrapped WinForms control and re-raises its Navigating
 * and DocumentCompleted events, so callers can subscribe to the wrapper rather than to the
 * control.
 */
using System.Windows.Forms;

namespace SelviTo.Web
{
    /// <summary>
    /// IWebBrowser over the WinForms WebBrowser that the designer creates; Browser must be set
    /// once, before any other member is used.
    /// </summary>
    internal class WebBrowserWrapper : IWebBrowser
    {
        private WebBrowser browser;

        public event WebBrowserNavigatingEventHandler Navigating;
        public event WebBrowserDocumentCompletedEventHandler DocumentCompleted;

        public WebBrowser Browser
        {
            get { return browser; }
            // The events are hooked here, so anything the control raises before this assignment is
            // never forwarded. A null value throws at the subscription.
            set
            {
                browser = value;
                browser.Navigating += Browser_Navigating;
                browser.DocumentCompleted += Browser_DocumentCompleted;
            }
        }

        public bool IsWebBrowserContextMenuEnabled
        {
            get { return browser.IsWebBrowserContextMenuEnabled; }
            set { browser.IsWebBrowserContextMenuEnabled = value; }
        }

        public bool WebBrowserShortcutsEnabled
        {
            get { return browser.WebBrowserShortcutsEnabled; }
            set { browser.WebBrowserShortcutsEnabled = value; }
        }

        public bool ScriptErrorsSuppressed
        {
            get { return browser.ScriptErrorsSuppressed; }
            set { browser.ScriptErrorsSuppressed = value; }
        }

        public string Version
        {
            // This gives null when the control reports no Version, and the version text otherwise.
            get { return browser.Version?.ToString(); }
        }

        /// <summary>
        /// The COM object of the Windows system browser, where it has one.
        /// </summary>
        public SHDocVw.WebBrowser ActiveXInstance
        {
            // The as cast gives null instead of throwing when the control has no COM object of
            // that type.
            get { return browser.ActiveXInstance as SHDocVw.WebBrowser; }
        }

        public HtmlDocument Document
        {
            get { return browser.Document; }
        }

        public void Navigate(string url)
        {
            browser.Navigate(url);
        }

        private void Browser_Navigating(object sender, WebBrowserNavigatingEventArgs e)
        {
            // When there are no subscribers, the event is dropped. The sender stays the inner
            // WebBrowser, and because e is the same object, a handler that sets e.Cancel cancels
            // the navigation.
            Navigating?.Invoke(sender, e);
        }

        private void Browser_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            DocumentCompleted?.Invoke(sender, e);
        }
    }
}
