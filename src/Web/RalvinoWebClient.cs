/*
 * Wraps System.Net.WebClient behind IWebClient and re-raises the inner client's async completion
 * events with the inner client as sender. The constructor makes sure the native user agent
 * contains the SDK token, copies that user agent into the request headers and sets the
 * process-wide security protocol to TLS 1.2. Each instance owns one WebClient, and WebClient does
 * not accept a second async operation while one is still running, so concurrent requests need
 * separate instances.
 */
using SelviTo.Util;
using System;
using System.IO;
using System.Net;

namespace SelviTo.Web
{
    internal class RalvinoWebClient : IWebClient
    {
        private WebClient client;

        public event DownloadStringCompletedEventHandler DownloadStringCompleted;
        public event UploadValuesCompletedEventHandler UploadValuesCompleted;
        public event UploadStringCompletedEventHandler UploadStringCompleted;

        /// <summary>
        /// The setter replaces the whole collection, so the User-Agent header added in the
        /// constructor is lost unless the new collection includes it.
        /// </summary>
        public WebHeaderCollection Headers
        {
            get
            {
                return client.Headers;
            }
            set
            {
                client.Headers = value;
            }
        }

        public RalvinoWebClient()
        {
            client = new WebClient();

            client.UploadValuesCompleted += this.Client_UploadValuesCompleted;
            client.DownloadStringCompleted += this.Client_DownloadStringCompleted;
            client.UploadStringCompleted += this.Client_UploadStringCompleted;

            // Set the Ralvino user agent string for the native platform.
            if (!NativeMethods.GetUserAgent().Contains(Constants.RALVINO_USER_AGENT))
            {
                NativeMethods.AppendToUserAgent(Constants.RALVINO_USER_AGENT);                
            }

            // The header is read back after any append, so it carries the combined native user
            // agent, not just the token.
            client.Headers.Add(HttpRequestHeader.UserAgent, NativeMethods.GetUserAgent());

            try
            {
                // This static property applies to every connection in the process, and assigning
                // Tls12 alone turns the other protocols off for all of them.
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
            }
            catch (Exception)
            {
                throw;
            }
        }

        private void Client_DownloadStringCompleted(object sender, System.Net.DownloadStringCompletedEventArgs e)
        {
            if (this.DownloadStringCompleted != null)
            {
                // Handlers receive the inner WebClient as sender, not this wrapper.
                this.DownloadStringCompleted(sender, e);
            }
        }

        private void Client_UploadStringCompleted(object sender, System.Net.UploadStringCompletedEventArgs e)
        {
            if (this.UploadStringCompleted != null)
            {
                this.UploadStringCompleted(sender, e);
            }
        }

        private void Client_UploadValuesCompleted(object sender, System.Net.UploadValuesCompletedEventArgs e)
        {
            if (this.UploadValuesCompleted != null)
            {
                this.UploadValuesCompleted(sender, e);
            }
        }

        /// <summary>
        /// Synchronous: the call blocks until the response stream is open, and the caller owns and
        /// must close the returned stream.
        /// </summary>
        public Stream OpenRead(string url)
        {
            return client.OpenRead(url);
        }

        public void UploadStringAsync(Uri address, string data)
        {
            client.UploadStringAsync(address, data);
        }

        public void UploadValuesAsync(Uri address, string method, System.Collections.Specialized.NameValueCollection data, object userToken)
        {
            client.UploadValuesAsync(address, method, data, userToken);
        }

        public void DownloadStringAsync(Uri address, object userToken)
        {
            client.DownloadStringAsync(address, userToken);
        }
    }
}
