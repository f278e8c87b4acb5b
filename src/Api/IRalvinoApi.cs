/*
 * Declares API access: two requests that pass a typed ApiResponse to a continuation, and an order
 * poll that returns its reply as text.
 */
using System;
using System.Collections.Specialized;

namespace SelviTo.Api
{
    internal interface IRalvinoApi
    {
        /// <summary>
        /// The reply type T is what the envelope's Response is read into.
        /// </summary>
        void MakeApiRequestAsync<T>(string endpoint, NameValueCollection apiParams, Action<ApiResponse<T>> continuation);
        void MakeCheckoutApiRequestAsync<T>(string endpoint, NameValueCollection apiParams, Action<ApiResponse<T>> continuation);
        string PollForOrder(string transactionId);
    }
}
