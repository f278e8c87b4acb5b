// Stand-in for the vendor's servers (API, checkout API and analytics), which can't be had here.
// An HttpListener bound to 127.0.0.1 on the port it is given answers from its own catalogue
// (catalogue.json) in the shapes the SDK's reply classes read. It stands in for the licence
// server too, so it refuses every activation and verification.
// Usage: VendorServer <port> [catalogue.json]
using System.Collections.Specialized;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Web;
using SelviTo;

var port = int.Parse(args[0]);
var cataloguePath = args.Length > 1 ? args[1] : Path.Combine(AppContext.BaseDirectory, "catalogue.json");
var server = new VendorServer(JsonNode.Parse(File.ReadAllText(cataloguePath)).AsObject());

var listener = new HttpListener();
listener.Prefixes.Add($"http://127.0.0.1:{port}/");
listener.Start();
Console.WriteLine($"listening on http://127.0.0.1:{port}/");

while (true)
{
    var context = listener.GetContext();
    try
    {
        server.Handle(context);
    }
    catch (Exception ex)
    {
        Console.WriteLine($"error {context.Request.Url}: {ex.Message}");
        context.Response.StatusCode = 500;
        context.Response.Close();
    }
}

class VendorServer
{
    private const int InvalidCredentials = 100;
    private const int UnknownProduct = 101;
    private const int LicenceRefused = 104;
    private const int NoOrders = 105;
    private const int UnknownActivation = 106;

    private readonly JsonObject catalogue;
    private readonly List<Order> orders = new List<Order>();
    private readonly Dictionary<string, PendingCheckout> checkouts = new Dictionary<string, PendingCheckout>();

    public VendorServer(JsonObject catalogue)
    {
        this.catalogue = catalogue;
    }

    private JsonObject Products => catalogue["products"].AsObject();

    public void Handle(HttpListenerContext context)
    {
        var request = context.Request;
        var path = request.Url.AbsolutePath.Trim('/');
        var values = HttpUtility.ParseQueryString(request.Url.Query);
        if (request.HttpMethod == "POST" && request.ContentType != null && request.ContentType.StartsWith("application/x-www-form-urlencoded"))
        {
            values.Add(HttpUtility.ParseQueryString(ReadBody(request)));
        }

        if (path.StartsWith("3.2/"))
        {
            Reply(context, Api(path.Substring(4), values));
        }
        else if (path.StartsWith("api/2.0/"))
        {
            Reply(context, CheckoutApi(path.Substring(8), values));
        }
        else if (path.StartsWith("api/checkout/"))
        {
            Checkout(context, path.Substring(13), values);
        }
        else if (path == "api/order")
        {
            Reply(context, OrderState(values["checkout_id"]));
        }
        else if (path == "test/pay")
        {
            Reply(context, Pay(values["checkout_id"]));
        }
        else if (path == "track")
        {
            Track(ReadBody(request));
            Reply(context, new JsonObject { ["success"] = true });
        }
        else
        {
            context.Response.StatusCode = 404;
            context.Response.Close();
        }
    }

    private JsonObject Api(string endpoint, NameValueCollection values)
    {
        if (values["api_key"] != (string)catalogue["api_key"] || values["vendor_id"] != (string)catalogue["vendor_id"])
        {
            return Error(InvalidCredentials, "The api key or vendor id is not valid.");
        }

        if (endpoint == Constants.ENDPOINT_LICENSE_VERIFY)
        {
            return Error(LicenceRefused, "The licence " + values["license_key"] + " is no longer valid.");
        }

        var product = Products[values["product_id"] ?? ""]?.AsObject();
        if (product == null)
        {
            return Error(UnknownProduct, "The product " + values["product_id"] + " does not exist.");
        }

        switch (endpoint)
        {
            case Constants.ENDPOINT_PRODUCT_DATA:
                return Success(ProductData(product));
            case Constants.ENDPOINT_LICENSE_ACTIVATE:
                return Error(LicenceRefused, "The licence " + values["license_key"] + " is not valid for " + product["name"] + ".");
            case Constants.ENDPOINT_LICENSE_DEACTIVATE:
                return Error(UnknownActivation, "The activation " + values["activation_id"] + " is not known.");
            case Constants.ENDPOINT_TOOLS_LIST:
                var tools = new JsonArray();
                var plan = (string)product["analytics"]?["plan_uid"];
                if (product["analytics"] != null)
                {
                    tools.Add(new JsonObject { ["tool"] = "analytics", ["plan"] = plan == null ? null : new JsonObject { ["uid"] = plan } });
                }
                return Success(tools);
            case Constants.ENDPOINT_TOOLS_KEYS:
                var uid = (string)product["analytics"]?["plan_uid"];
                if (uid == null || uid != values["uid"])
                {
                    return Error(UnknownProduct, "The plan " + values["uid"] + " does not exist.");
                }
                return Success(new JsonObject { [uid] = (string)product["analytics"]["write_key"] });
            default:
                return Error(UnknownProduct, "Unknown endpoint " + endpoint + ".");
        }
    }

    private JsonObject CheckoutApi(string endpoint, NameValueCollection values)
    {
        switch (endpoint)
        {
            case Constants.ENDPOINT_PRICES:
                var found = new JsonArray();
                foreach (var id in (values["product_ids"] ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries))
                {
                    var product = Products[id]?.AsObject();
                    if (product == null)
                    {
                        return Error(UnknownProduct, "The product " + id + " does not exist.");
                    }
                    var currency = (string)product["currency"];
                    var price = product["prices"][currency];
                    found.Add(new JsonObject
                    {
                        ["product_id"] = int.Parse(id),
                        ["product_title"] = (string)product["name"],
                        ["currency"] = currency,
                        ["price"] = new JsonObject { ["gross"] = (decimal)price["current"], ["net"] = (decimal)price["current"], ["tax"] = 0 },
                        ["list_price"] = new JsonObject { ["gross"] = (decimal)price["base"], ["net"] = (decimal)price["base"], ["tax"] = 0 }
                    });
                }
                return Success(new JsonObject { ["products"] = found });
            case Constants.ENDPOINT_USER_HISTORY:
                if (values["api_key"] != (string)catalogue["api_key"])
                {
                    return Error(InvalidCredentials, "The api key is not valid.");
                }
                var email = values["email"] ?? "";
                int count;
                lock (checkouts) count = orders.Count(o => o.Email.Equals(email, StringComparison.OrdinalIgnoreCase) && (values["product_id"] == null || o.ProductId == values["product_id"]));
                if (count == 0)
                {
                    return Error(NoOrders, "No orders were found for " + email + ".");
                }
                var reply = Success(null);
                reply["message"] = "We have sent the licences of " + count + " order(s) to " + email + ".";
                return reply;
            default:
                return Error(UnknownProduct, "Unknown endpoint " + endpoint + ".");
        }
    }

    /// <summary>
    /// The checkout page: a plain form for the product's price (or the override for its currency),
    /// which posts to ".../submit"; the post records an unpaid checkout and sends the browser on
    /// to the completion address with the new checkout id.
    /// </summary>
    private void Checkout(HttpListenerContext context, string rest, NameValueCollection values)
    {
        var productId = rest.Split('/')[0];
        var product = Products[productId]?.AsObject();
        if (product == null || values["vendor"] != (string)catalogue["vendor_id"])
        {
            Html(context, 404, "<p>This product can't be bought here.</p>");
            return;
        }

        if (rest.EndsWith("/submit") && context.Request.HttpMethod == "POST")
        {
            var checkoutId = Guid.NewGuid().ToString("N");
            lock (checkouts)
            {
                checkouts[checkoutId] = new PendingCheckout(productId, values["email"] ?? "", values["amount"], (string)product["currency"]);
            }
            context.Response.Redirect($"/api/checkout/complete?checkout_id={checkoutId}");
            context.Response.Close();
            return;
        }

        var currency = (string)product["currency"];
        var amount = ((decimal)product["prices"][currency]["current"]).ToString(System.Globalization.CultureInfo.InvariantCulture);
        foreach (var price in values.GetValues("prices") ?? new string[0])
        {
            var parts = price.Split(':');
            if (parts[0] == currency) amount = parts[1];
        }

        var email = HttpUtility.HtmlAttributeEncode(values["email"] ?? "");
        Html(context, 200, $@"<h1>{product["name"]}</h1><form method=""post"" action=""/api/checkout/{productId}/submit?vendor={catalogue["vendor_id"]}"">
<p>{amount} {currency}</p><input type=""hidden"" name=""amount"" value=""{amount}"">
<label>Email <input name=""email"" value=""{email}""></label> <button type=""submit"">Pay</button></form>");
    }

    private JsonObject OrderState(string checkoutId)
    {
        lock (checkouts)
        {
            if (checkoutId == null || !checkouts.TryGetValue(checkoutId, out var checkout))
            {
                return Error(UnknownProduct, "The checkout " + checkoutId + " does not exist.");
            }
            if (checkout.Order == null)
            {
                return new JsonObject { ["state"] = "unpaid" };
            }
            return new JsonObject
            {
                ["state"] = "paid",
                ["order_id"] = checkout.Order.OrderId,
                ["customer_email"] = checkout.Order.Email,
                ["license_code"] = checkout.Order.LicenceCode,
                ["total"] = decimal.Parse(checkout.Amount, System.Globalization.CultureInfo.InvariantCulture),
                ["currency"] = checkout.Currency
            };
        }
    }

    /// <summary>
    /// Billing stays unpaid: only a test's own call here marks a checkout paid. It records the
    /// order for user/history.
    /// </summary>
    private JsonObject Pay(string checkoutId)
    {
        lock (checkouts)
        {
            if (checkoutId == null || !checkouts.TryGetValue(checkoutId, out var checkout))
            {
                return Error(UnknownProduct, "The checkout " + checkoutId + " does not exist.");
            }
            if (checkout.Order == null)
            {
                checkout.Order = new Order(Guid.NewGuid().ToString("N").Substring(0, 10), checkout.ProductId, checkout.Email, Guid.NewGuid().ToString().ToUpperInvariant());
                orders.Add(checkout.Order);
            }
            return Success(new JsonObject { ["order_id"] = checkout.Order.OrderId });
        }
    }

    private JsonObject ProductData(JsonObject product)
    {
        var current = new JsonObject();
        var basePrices = new JsonObject();
        var discounts = new JsonObject();
        var percentages = new JsonObject();
        foreach (var (currency, price) in product["prices"].AsObject())
        {
            decimal now = (decimal)price["current"], was = (decimal)price["base"];
            current[currency] = now;
            basePrices[currency] = was;
            discounts[currency] = was - now;
            percentages[currency] = was == 0 ? 0 : Math.Round(100 * (was - now) / was, 2);
        }

        var trial = product["trial"];
        return new JsonObject
        {
            ["name"] = (string)product["name"],
            ["vendor_name"] = (string)product["vendor_name"],
            ["image"] = (string)product["image"],
            ["current_prices"] = current,
            ["base_prices"] = basePrices,
            ["discount_value"] = discounts,
            ["discount_percentage"] = percentages,
            ["trial"] = trial == null ? null : new JsonObject { ["duration"] = (int)trial["days"], ["text"] = (string)trial["text"] }
        };
    }

    /// <summary>
    /// Writes one line per event: its action, its write key, the product that key belongs to, its
    /// timestamp and, for a sale, the sale value.
    /// </summary>
    private void Track(string body)
    {
        var analyticsEvent = JsonNode.Parse(body);
        var writeKey = (string)analyticsEvent["write_key"];
        var product = Products.FirstOrDefault(p => (string)p.Value["analytics"]?["write_key"] == writeKey).Key ?? "unknown";
        var sale = analyticsEvent["properties"]?["$sale_value"];
        Console.WriteLine($"event {analyticsEvent["action_name"]} write_key={writeKey} product={product} timestamp={analyticsEvent["timestamp"]}" + (sale == null ? "" : $" sale_value={sale}"));
    }

    private static JsonObject Success(JsonNode response)
    {
        return new JsonObject { ["success"] = true, ["response"] = response };
    }

    private static JsonObject Error(int code, string message)
    {
        return new JsonObject
        {
            ["success"] = false,
            ["error"] = new JsonObject { ["code"] = code, ["message"] = message, ["domain"] = Constants.PADDLEAPI_ERROR_DOMAIN }
        };
    }

    private static string ReadBody(HttpListenerRequest request)
    {
        using var reader = new StreamReader(request.InputStream, request.ContentEncoding ?? Encoding.UTF8);
        return reader.ReadToEnd();
    }

    private static void Html(HttpListenerContext context, int status, string body)
    {
        var bytes = Encoding.UTF8.GetBytes("<!DOCTYPE html><html><body>" + body + "</body></html>");
        context.Response.StatusCode = status;
        context.Response.ContentType = "text/html; charset=utf-8";
        context.Response.ContentLength64 = bytes.Length;
        context.Response.OutputStream.Write(bytes);
        context.Response.Close();
    }

    private static void Reply(HttpListenerContext context, JsonObject reply)
    {
        var bytes = Encoding.UTF8.GetBytes(reply.ToJsonString());
        context.Response.ContentType = "application/json";
        context.Response.ContentLength64 = bytes.Length;
        context.Response.OutputStream.Write(bytes);
        context.Response.Close();
    }

    private record Order(string OrderId, string ProductId, string Email, string LicenceCode);

    private class PendingCheckout(string productId, string email, string amount, string currency)
    {
        public string ProductId { get; } = productId;
        public string Email { get; } = email;
        public string Amount { get; } = amount;
        public string Currency { get; } = currency;
        public Order Order { get; set; }
    }
}
