/*
 * Fetches and stores a product's analytics configuration in two requests. GetToolsForProduct posts
 * to "tools/list" and finds the analytics plan. It saves the plan's uid per product in
 * RalvinoSettings.AnalyticsPlans, then calls GetKeys, which posts to "tools/keys" and saves the
 * returned write key per product in AnalyticsWriteKeys. Both settings hold a JSON object mapping
 * product id to value, so other products' entries survive each update. The caller's continuation
 * gets true only once a write key is saved; each false it receives is paired with stopping the
 * ITracker.
 */
namespace SelviTo.Analytics
{
    using Api;
    using Extensions;
    using Newtonsoft.Json;
    using SelviTo.Util.ServiceLocator;
    using Product;
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Linq;
	using Newtonsoft.Json.Linq;

    class AnalyticsConfig : IAnalyticsConfig
    {
        /// <summary>
        /// Setting names for the key argument of GetAnalyticsKey; AnalyticsEvent passes WRITE_KEY.
        /// </summary>
        public const string PLAN = "pak-plan";
        public const string WRITE_KEY = "pak-write";
        public const string OPTED_IN = "pak-optedin";
        /// <summary>
        /// The outcome arrives through continuation from the request's completion callback, not on
        /// return. If no IRalvinoApi instance is resolved, the null-conditional call skips the
        /// request and the continuation is never invoked.
        /// </summary>
        public void GetToolsForProduct(NorroZo product, Action<bool> continuation)
        {
            // MakeApiRequestAsync adds language, OS, device and SDK fields to this same collection
            // before posting it.
            var configRequestBody = new NameValueCollection
                                    {
                                        { "api_key", Ralvino.Instance.ApiKey },
                                        { "vendor_id", Ralvino.Instance.VendorId },
                                        { "product_id", product.ProductId }
                                    };

            ServiceLocator.Locator.GetInstance<IRalvinoApi>()?.MakeApiRequestAsync<AnalyticsResponse>("tools/list", configRequestBody, result =>
            {
                if (result.Success && result.Response != null)
                {
                    // An empty tool list is handled like a missing plan: tracking stops and false
                    // is reported.
                    if (result.Response.response.Count <= 0)
                    {
                        ServiceLocator.Locator.GetInstance<ITracker>().Stop();
                        continuation(false);
                        return;
                    }

                    // The first "analytics" entry with a plan is used. Without one, tracking stops
                    // and the continuation reports false.
                    foreach (Response t in result.Response.response)
                    {
                        // String.Equals here is ordinal and case-sensitive, so a tool named
                        // "Analytics" would not match.
                        if (t.tool.Equals("analytics"))
                        {
                            var plan = t.plan;

                            if (plan != null)
                            {
                                // Merges into the stored map so other products' plans survive.
                                // Example: stored {"A":"u1"} and product "B" with plan "u2" saves
                                // {"A":"u1","B":"u2"}; a later run for "A" with "u3" replaces only
                                // the "A" entry.
                                Dictionary<string, string> analyticsPlans = new Dictionary<string, string>();
                                if (!String.IsNullOrEmpty(RalvinoSettings.Default.AnalyticsPlans))
                                {
                                    analyticsPlans = JsonConvert.DeserializeObject<Dictionary<string, string>>(RalvinoSettings.Default.AnalyticsPlans);

                                    // A stored JSON literal null deserializes to null, so a fresh
                                    // map holding only this product is started.
                                    if (analyticsPlans == null)
                                    {
                                        analyticsPlans = new Dictionary<string, string>();
                                        analyticsPlans.Add(product.ProductId, plan.uid);
                                    }
                                    else if ( analyticsPlans != null && analyticsPlans.ContainsKey(product.ProductId))
                                    {
                                        analyticsPlans[product.ProductId] = plan.uid;
                                    }
                                    else
                                    {
                                        analyticsPlans.Add(product.ProductId, plan.uid);
                                    }
                                }
                                else
                                {
                                    analyticsPlans = new Dictionary<string, string>()
                                    {
                                        { product.ProductId, plan.uid }
                                    };
                                }

                                // The plan is saved before the key request, so it stays saved even
                                // when GetKeys then fails.
                                RalvinoSettings.Default.AnalyticsPlans = JsonConvert.SerializeObject(analyticsPlans);
                                RalvinoSettings.Default.Save();
                                // GetKeys decides the final outcome; the return skips the no-plan
                                // path below so the continuation runs only once.
                                GetKeys(plan.uid, product, s =>
                                {
                                    continuation(s);
                                });
                                return;
                            }
                        }
                    }

                    ServiceLocator.Locator.GetInstance<ITracker>().Stop();
                    continuation(false);
                }
                else
                {
                    // Here the continuation runs before Stop, while the other failure paths stop
                    // the tracker first.
                    continuation(false);
                    ServiceLocator.Locator.GetInstance<ITracker>().Stop();
                }
            });
        }

        /// <summary>
        /// Requests the keys for plan uid and expects a dictionary whose entry under uid is the
        /// write key. Example: a reply {"u2":"k9"} for product "B" saves "k9" under "B" in
        /// AnalyticsWriteKeys.
        /// </summary>
        private void GetKeys(string uid, NorroZo product, Action<bool> continuation)
        {
            var configRequestBody = new NameValueCollection
                                    {
                                        { "api_key", Ralvino.Instance.ApiKey },
                                        { "vendor_id", Ralvino.Instance.VendorId },
                                        { "uid", uid },
                                        { "product_id", product.ProductId }
                                    };

            ServiceLocator.Locator.GetInstance<IRalvinoApi>()?.MakeApiRequestAsync<Dictionary<string, string>>("tools/keys", configRequestBody, result =>
           {
               if (result.Success && result.Response != null)
               {


                   var response = result.Response;
                   if (response != null)
                   {
                       // A reply without an entry for uid counts as failure and stops tracking.
                       if (response.ContainsKey(uid)) //its a write key
                       {
                           Dictionary<string, string> analyticsWriteKeys = new Dictionary<string, string>();
                           if (!String.IsNullOrEmpty(RalvinoSettings.Default.AnalyticsWriteKeys))
                           {
                               analyticsWriteKeys = JsonConvert.DeserializeObject<Dictionary<string, string>>(RalvinoSettings.Default.AnalyticsWriteKeys);
                               // After a null stored map the entry is added here and then set
                               // again by the branch below, leaving the same value.
                               if (analyticsWriteKeys == null)
                               {
                                   analyticsWriteKeys = new Dictionary<string, string>();
                                   analyticsWriteKeys.Add(product.ProductId, response[uid]);
                               }

                               if (analyticsWriteKeys != null && analyticsWriteKeys.ContainsKey(product.ProductId))
                               {
                                   analyticsWriteKeys[product.ProductId] = response[uid];
                               }
                               else
                               {
                                   analyticsWriteKeys.Add(product.ProductId, response[uid]);
                               }
                           }
                           else
                           {
                               analyticsWriteKeys = new Dictionary<string, string>()
                               {
                                   { product.ProductId, response[uid] }
                               };
                           }

                           RalvinoSettings.Default.AnalyticsWriteKeys = JsonConvert.SerializeObject(analyticsWriteKeys);
                           RalvinoSettings.Default.Save();
                           // True is reported only after the key is persisted, so a later
                           // GetAnalyticsKey call can read it.
                           continuation(true);
                           return;
                       }
                       else
                       {
                           ServiceLocator.Locator.GetInstance<ITracker>().Stop();
                           continuation(false);
                           return;
                       }
                   }
               }

               // Reached when the request failed or its response was null.
               ServiceLocator.Locator.GetInstance<ITracker>().Stop();
               continuation(false);
           });
        }

        /// <summary>
        /// Reads the write key GetKeys saved for the product, or returns an empty string when no
        /// keys have been saved. Once any key is saved, the product needs its own entry, since the
        /// dictionary indexer throws KeyNotFoundException for a missing id.
        /// </summary>
        public string GetAnalyticsKey(string key, NorroZo product)
        {
            if (!String.IsNullOrEmpty(RalvinoSettings.Default.AnalyticsWriteKeys))
            {
                var analyticsWriteKeys = JsonConvert.DeserializeObject<Dictionary<string, string>>(RalvinoSettings.Default.AnalyticsWriteKeys);

                return analyticsWriteKeys[product.ProductId];
            }

            return string.Empty;
        }
    }
}
