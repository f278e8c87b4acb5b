/*
 * Sends requests to the platform's API and checkout hosts and turns JSON replies into ApiResponse
 * objects for a continuation. MakeApiRequestAsync posts form fields plus device and SDK fields,
 * routing the reply to ProcessAnalyticsResponse for "tools/list" and to ProcessApiResponse
 * otherwise. MakeCheckoutApiRequestAsync sends a GET with a query string to
 * ProcessCheckoutApiResponse. Both run the TLS check first, rethrow RalvinoException and report
 * other failures as an ApiResponse with Success false. LastErrorMessage holds the message of the
 * latest failed reply, and PollForOrder reads a poll URL synchronously.
 */
namespace SelviTo.Api
{
    using Extensions;
    using Newtonsoft.Json;
    using SelviTo.Util;
    using SelviTo.Util.ServiceLocator;
    using SelviTo.Web;
    using System;
    using System.Collections.Specialized;
    using System.Linq;
    using System.Reflection;
    using System.Threading;
    using System.Web;
    using System.Net;
    using Analytics;

    /// <summary>
    /// Maps snake_case JSON fields to properties through JsonProperty; Price and ListPrice share
    /// the Price shape.
    /// </summary>
    public class Product
    {
        [JsonProperty("product_id")]
        public int ProductId { get; set; }

        [JsonProperty("product_title")]
        public string ProductTitle { get; set; }

        [JsonProperty("currency")]
        public string Currency { get; set; }

        [JsonProperty("vendor_set_prices_included_tax")]
        public bool VendorSetPricesIncludedTax { get; set; }

        [JsonProperty("price")]
        public Price Price { get; set; }

        [JsonProperty("list_price")]
        public Price ListPrice { get; set; }

        [JsonProperty("applied_coupon")]
        public Coupon[] AppliedCoupon { get; set; }
    }

    /// <summary>
    /// Without JsonProperty, Json.NET matches names case-insensitively by default, so a "gross"
    /// field also fills Gross.
    /// </summary>
    public class Price
    {
        public decimal Gross { get; set; }
        public decimal Net { get; set; }
        public decimal Tax { get; set; }
    }

    public class Coupon
    {
        public string Code { get; set; }
        public string Discount { get; set; }
    }

    /// <summary>
    /// Implements IRalvinoApi over the platform's API host and its checkout host; replies are
    /// handed to the caller through a continuation instead of a return value.
    /// </summary>
    class RalvinoApi : IRalvinoApi
    {
        /// <summary>
        /// Set by the Process methods when a parsed reply has Success false; a later successful
        /// reply does not clear it.
        /// </summary>
        public string LastErrorMessage { get; private set; }

        /// <summary>
        /// Returns before the reply arrives. The continuation runs from the web client's completion
        /// event, or directly from the catch blocks below when starting the request fails.
        /// </summary>
        public void MakeApiRequestAsync<T>(string endpoint, NameValueCollection apiParams, Action<ApiResponse<T>> continuation)
        {
            ApiResponse<T> apiResponse = new ApiResponse<T>() { Success = false};
            // Fields are added to the caller's own collection, not a copy. A null collection skips
            // them and is passed on unchanged.
            if (apiParams != null)
            {
                apiParams.Add("language", Thread.CurrentThread.CurrentUICulture.Name);
            }

            if (apiParams != null)
            {  
                apiParams.Add("system_os_version", Environment.OSVersion.Version.ToString());
            }

            if (apiParams != null)
            {
                apiParams.Add("system_os", "windows");
            }

            if (apiParams != null)
            {
                apiParams.Add("uuid", ServiceLocator.Locator.GetInstance<IDeviceInfo>().GetDeviceIdentifier());
            }
            if (apiParams != null)
            {
                apiParams.Add("requesting_sdk_version", Assembly.GetExecutingAssembly().GetName().Version.ToString());
            }

            // The endpoint is appended to ApiUrl with no separator added.
            string payloadUrl = UrlManager.Instance.ApiUrl + endpoint;
            string result = null;

            try
            {
                // Runs before any request goes out. A RalvinoException it throws is rethrown to
                // the caller, and any other exception reaches the continuation with Success false.
                ServiceLocator.Locator.GetInstance<ITlsChecker>().TestForTLSVersion(payloadUrl);

                var webClient = ServiceLocator.Locator.GetInstance<IWebClient>();
                // answer wraps the continuation and sets answered first, which is how the
                // handler's filter knows whether a Process method already delivered a result.
                var answered = false;
                Action<ApiResponse<T>> answer = r => { answered = true; continuation(r); };
                    webClient.UploadValuesCompleted += (o, e) =>
                                                       {
                                                           try
                                                           {
                                                               result = e?.Result?.AsString();

                                                               // ProcessAnalyticsResponse casts the parsed reply to
                                                               // AnalyticsResponse, so "tools/list" requests need T
                                                               // to be AnalyticsResponse. Any other T makes the
                                                               // cast null, and the resulting exception reaches the
                                                               // continuation through the catch below.
                                                               if (endpoint == "tools/list")
                                                               {
                                                                   this.ProcessAnalyticsResponse(result, answer);
                                                               }
                                                               else
                                                               {
                                                                   this.ProcessApiResponse(result, answer);
                                                               }
                                                           }
                                                           catch (Exception ex) when (!answered)
                                                           {
                                                               // A failed request or an unreadable reply reaches
                                                               // the continuation as a failure; an exception of
                                                               // the continuation itself is not answered again.
                                                               apiResponse.Exception = e?.Error ?? ex;
                                                               continuation(apiResponse);
                                                           }
                                                       };

                    // The completion handler is attached before the upload starts, so it is in
                    // place when the completion event is raised.
                    webClient.UploadValuesAsync(new Uri(payloadUrl), "POST", apiParams, continuation);

            }
            catch(RalvinoException) {
                throw;
            }
            catch(WebException ex){
                // Handled the same way as the general case below: Exception is set and Success
                // stays false.
                apiResponse.Exception = ex;
                continuation(apiResponse); 
            }
            catch (Exception ex)
            {
                apiResponse.Exception = ex;
                continuation(apiResponse);
            }
        }


        /// <summary>
        /// Follows the same flow as MakeApiRequestAsync, but sends a GET to CheckoutApiUrl with the
        /// fields in the query string and adds no device fields. apiParams must not be null,
        /// because Count is read before the try and the NullReferenceException would reach the
        /// caller.
        /// </summary>
        public void MakeCheckoutApiRequestAsync<T>(string endpoint, NameValueCollection apiParams, Action<ApiResponse<T>> continuation)
        {
            string result = null;
            ApiResponse<T> apiResponse = new ApiResponse<T>() { Success = false };

            string payloadUrl = UrlManager.Instance.CheckoutApiUrl + endpoint;

            if (apiParams.Count > 0)
            {
                // Values are URL-encoded and keys are not. Example: {"coupon": "A B&C"} appends
                // "?coupon=A+B%26C".
                payloadUrl = payloadUrl + "?" + String.Join("&", apiParams.AllKeys.Select(a => a + "=" + HttpUtility.UrlEncode(apiParams[a])).ToArray());
            }


            try
            {
                ServiceLocator.Locator.GetInstance<ITlsChecker>().TestForTLSVersion(payloadUrl);

                var webClient = ServiceLocator.Locator.GetInstance<IWebClient>();
                var answered = false;
                Action<ApiResponse<T>> answer = r => { answered = true; continuation(r); };
                    webClient.DownloadStringCompleted += (o, e) =>
                                                         {
                                                             try
                                                             {
                                                                 result = e?.Result;
                                                                 this.ProcessCheckoutApiResponse(result, answer);
                                                             }
                                                             catch (Exception ex) when (!answered)
                                                             {
                                                                 // The transfer error, when there is one, is reported
                                                                 // in preference to the exception it caused here.
                                                                 apiResponse.Exception = e?.Error ?? ex;
                                                                 continuation(apiResponse);
                                                             }
                                                         };

                    webClient.DownloadStringAsync(new Uri(payloadUrl), null);
            }
            catch(RalvinoException) {
                throw;
            }
            catch (WebException ex)
            {
                apiResponse.Exception = ex;
                continuation(apiResponse);
            }
            catch (Exception ex)
            {
                apiResponse.Exception = ex;
                continuation(apiResponse);
            }
        }

        /// <summary>
        /// Expects the envelope JSON with Success, Response and Error, deserialized straight into
        /// ApiResponse&lt;T&gt;. The continuation is called after the try with whichever response
        /// was reached, and that same object is returned.
        /// </summary>
        public ApiResponse<T> ProcessApiResponse<T>(string result, Action<ApiResponse<T>> continuation)
        {
            ApiResponse<T> apiResponse = new ApiResponse<T>() { Success = false};

            try
            {
                // A null result makes this throw ArgumentNullException, so the initial response
                // with Success false receives the exception.
                apiResponse = JsonConvert.DeserializeObject<ApiResponse<T>>(result);

                if (!apiResponse.Success)
                {
                    // When a reply has Success false and no error object, this line throws. The
                    // catch below then sets Exception on that failed response.
                    LastErrorMessage = apiResponse.Error.Message;
                }
            }
            catch (Exception ex)
            {
                apiResponse.Exception = ex;
            }

            continuation(apiResponse);
            return apiResponse;
        }

        /// <summary>
        /// Handles "tools/list", whose successful reply is the AnalyticsResponse object itself
        /// rather than the envelope, so Success is copied from its success field. There is no
        /// catch: parse errors and a null cast throw to the completion handler.
        /// </summary>
        public ApiResponse<T> ProcessAnalyticsResponse<T>(string result, Action<ApiResponse<T>> continuation)
        {
            ApiResponse<T> apiResponse = new ApiResponse<T>() { Success = false };

            var data = JsonConvert.DeserializeObject<T>(result);

            apiResponse.Success = (data as AnalyticsResponse).success;
            apiResponse.Response = data;

            if (!apiResponse.Success)
            {
                // A failed reply has the usual envelope, with its error object.
                apiResponse.Error = JsonConvert.DeserializeObject<ApiResponse<object>>(result).Error;
                LastErrorMessage = apiResponse.Error.Message;
            }

            continuation(apiResponse);

            return apiResponse;
        }

        /// <summary>
        /// Unlike ProcessApiResponse, this method has no catch. A parse failure or a null reply
        /// throws inside the download completion handler, which hands it to the continuation.
        /// </summary>
        public ApiResponse<T> ProcessCheckoutApiResponse<T>(string result, Action<ApiResponse<T>> continuation)
        {
            var apiResponse = JsonConvert.DeserializeObject<ApiResponse<T>>(result);

            if (!apiResponse.Success)
            {
                LastErrorMessage = apiResponse.Error.Message;
            }

            continuation(apiResponse);
            return apiResponse;
        }

        /// <summary>
        /// Blocks the calling thread until the whole poll response is read. When IsNullOrBlank
        /// holds for the id, an empty string is returned with no request; exceptions from the web
        /// client reach the caller unchanged.
        /// </summary>
        public string PollForOrder(string transactionId)
        {
            string response = string.Empty;

            if (transactionId.IsNullOrBlank())
                return string.Empty;

            string pollUrl = UrlManager.Instance.GetCheckoutCompleterPollUrl(transactionId);

            try
            {
                using (var stream = ServiceLocator.Locator.GetInstance<IWebClient>().OpenRead(pollUrl))
                {
                    response = new System.IO.StreamReader(stream).ReadToEnd();
                }
                return response;
            }
            catch (Exception)
            {
                throw;
            }
        }

    }
}
