// Stand-in for the shop's server (mobile/mobile_api.aspx and mobile/techapi.aspx) and for the exchange-rate service
// (latest?base=X), which can't be had here: a small working server on 127.0.0.1, written from the app's calls. It keeps
// its state in memory, seeded at start from seed.json (shipping amounts in ZAR), and an access log of each request.
// Alone: dotnet run --project stubs/ShopServer [port]; in-process, on a free port: new ShopServer().Url. A payment stays
// pending until the mobile-money network's callback, data=PayApproved&cartNo=N, approves it: no page of the app calls it.
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public sealed class ShopServer : IDisposable
{
    readonly WebApplication app;
    readonly JObject db;
    readonly Dictionary<string, byte[]> uploads = new Dictionary<string, byte[]>();

    // The server's access log: the path and query of each request, as a real server records them.
    public readonly List<string> Log = new List<string>();

    public string Url { get; }

    public static void Main(string[] args)
    {
        using var server = new ShopServer(args.Length > 0 ? int.Parse(args[0]) : 5080);
        Console.WriteLine("Shop server stand-in listening on " + server.Url);
        server.app.WaitForShutdown();
    }

    public ShopServer(int port = 0)
    {
        using (var seed = new StreamReader(typeof(ShopServer).Assembly.GetManifestResourceStream("seed.json")))
            db = JObject.Parse(seed.ReadToEnd());
        var builder = WebApplication.CreateSlimBuilder();
        builder.WebHost.UseUrls($"http://127.0.0.1:{port}");
        builder.Logging.ClearProviders();
        app = builder.Build();
        app.Run(Handle);
        app.StartAsync().GetAwaiter().GetResult();
        Url = app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First() + "/";
    }

    public void Dispose() => app.DisposeAsync().AsTask().GetAwaiter().GetResult();

    async Task Handle(HttpContext context)
    {
        var request = context.Request;
        var form = request.HasFormContentType ? await request.ReadFormAsync() : null;
        string Q(string key) => form != null && form.ContainsKey(key) ? form[key].ToString() : request.Query[key].ToString();
        object answer;
        lock (db)
        {
            Log.Add(request.Path + request.QueryString);
            answer = request.Path.Value switch
            {
                "/mobile/mobile_api.aspx" => Mobile(Q, form),
                "/mobile/techapi.aspx" => Tech(Q),
                "/latest" => Rates(Q("base")),
                _ => null
            };
        }
        if (answer == null) context.Response.StatusCode = 404;
        else if (answer is string text) await context.Response.WriteAsync(text);
        else
        {
            context.Response.ContentType = "application/json";
            await context.Response.WriteAsync(JsonConvert.SerializeObject(answer));
        }
    }

    JArray Table(string name) => (JArray)db[name];

    JArray Rows(string table, Func<JToken, bool> where) => new JArray(Table(table).Where(where));

    JToken Find(string table, string key, string value) => Table(table).FirstOrDefault(row => (string)row[key] == value);

    int NextId(string table) => Table(table).Select(row => (int)row["ID"]).DefaultIfEmpty(0).Max() + 1;

    object Mobile(Func<string, string> Q, IFormCollection form)
    {
        var account = Find("accounts", "user_name", Q("username"));
        var cart = Find("carts", "ID", Q("cartNo"));
        var item = Find("items", "ID", Q("cid"));
        switch (Q("data"))
        {
            case "Categories": return Table("categories");
            case "Products": return Rows("products", p => Q("catID") == "0" || (string)p["categoryID"] == Q("catID"));
            case "Wishlist":
                return Rows("products", p => Table("wishlist").Any(w => (string)w["username"] == Q("username") && (string)w["itemID"] == (string)p["ID"]));
            case "ProductImages": return Rows("photos", p => (string)p["productID"] == Q("prodImg"));
            case "ProductComments": return Rows("comments", c => (string)c["productID"] == Q("prodID"));
            case "AddComment":
                if (Find("products", "ID", Q("prodID")) == null) return "Error: Unknown product";
                Table("comments").Add(new JObject
                {
                    ["ID"] = Table("comments").Count + 1, ["productID"] = Q("prodID"), ["comment_text"] = Q("comments"),
                    ["comment_by"] = Q("username"), ["rating"] = int.TryParse(Q("rating"), out var rating) ? rating : 5, ["comment_date"] = DateTime.Today
                });
                return "Review Submitted. Thank you!";
            case "AddWishlist":
                if (account == null) return "Please Login to add items to your Wishlist";
                if (Find("products", "ID", Q("itemID")) == null) return "Error: Unknown product";
                Table("wishlist").Add(new JObject { ["username"] = Q("username"), ["itemID"] = Q("itemID") });
                return "Item Added to your Wishlist";
            case "CreateCart":
                var number = int.TryParse(Q("cartNo"), out var wanted) && wanted > 0 ? wanted : 10000;
                while (Find("carts", "ID", number.ToString()) != null) number++;
                Table("carts").Add(new JObject
                {
                    ["ID"] = number, ["client_id"] = Q("username"), ["date_added"] = DateTime.Now, ["total_price"] = 0,
                    ["cart_checkout"] = "Open", ["order_notes"] = ""
                });
                return number.ToString();
            case "AddItem":
                var product = Find("products", "ID", Q("itemID"));
                if (cart == null || product == null) return "Error: Unknown cart or product";
                Table("items").Add(new JObject
                {
                    ["ID"] = NextId("items"), ["cartID"] = Q("cartNo"), ["itemID"] = product["ID"], ["item_id"] = (string)product["ID"],
                    ["product_name"] = product["product_name"], ["price"] = product["price"], ["qty"] = 1, ["total"] = product["price"],
                    ["total_amount"] = product["price"], ["photo"] = product["photo"], ["description"] = product["description"]
                });
                return Rows("items", i => (string)i["cartID"] == Q("cartNo")).Count.ToString();
            case "GetCart":
                return cart == null ? "Error: Unknown cart" : Rows("items", i => (string)i["cartID"] == Q("cartNo"));
            case "ChangeQty":
                if (item == null || !double.TryParse(Q("qty"), out var qty) || qty < 1) return "Error: Unknown cart item or quantity";
                item["qty"] = (int)qty;
                item["total"] = item["total_amount"] = (double)item["price"] * (int)qty;
                return "Quantity Updated";
            case "DeleteItem":
                if (item == null) return "Error: Unknown cart item";
                item.Remove();
                return "Item Deleted";
            case "ShippingInfo": return Table("shipping");
            case "Login":
                if (account == null || (string)account["user_password"] != Q("pass")) return "Denied";
                if (cart != null) cart["client_id"] = Q("username");
                return "Login Successful";
            case "CreateAccount":
                if (Q("user_email") == "" || Q("user_password") == "") return "Email and Password are required";
                if (Find("accounts", "user_name", Q("user_email")) != null) return "An account with this email already exists";
                Table("accounts").Add(new JObject
                {
                    ["user_name"] = Q("user_email"), ["user_password"] = Q("user_password"), ["date_created"] = DateTime.Now,
                    ["user_role"] = "client", ["user_fullnames"] = Q("user_names"), ["user_contacts"] = Q("user_phone"), ["photo"] = "",
                    ["country"] = "", ["city"] = Q("city"), ["phy_address"] = Q("user_address"), ["post_address"] = ""
                });
                return "Account Created. You can now login";
            case "ResetPassword":
                return account == null ? "Error: No account found for " + Q("username") : "A password reset link has been sent to " + Q("username");
            case "ClientProfile":
                if (account == null) return new JArray();
                var profile = (JObject)account.DeepClone();
                profile.Remove("user_password");
                return new JArray(profile);
            case "PasswordCheck":
                return account == null || (string)account["user_password"] != Q("pass") ? "Denied" : "Password Verified";
            case "PasswordChange":
                if (account == null) return "Error: Unknown account";
                account["user_password"] = Q("pass");
                return "Password Changed";
            case "PhotoUpload":
                var file = form?.Files["filename"];
                if (account == null || file == null) return "Error: Unknown account or no file";
                using (var bytes = new MemoryStream()) { file.CopyTo(bytes); uploads[Path.GetFileName(file.FileName)] = bytes.ToArray(); }
                account["photo"] = Path.GetFileName(file.FileName);
                return "Photo Uploaded";
            case "OrderHistory":
                return Rows("carts", c => (string)c["client_id"] == Q("username") && (string)c["cart_checkout"] != "Open");
            case "InitiatePay":
                if (cart == null) return "Error: Unknown cart";
                cart["cart_checkout"] = "Pending Payment";
                cart["total_price"] = double.TryParse(Q("totalamount"), out var amount) ? amount : 0;
                cart["payphone"] = Q("payphone");
                cart["order_notes"] = Q("order_notes");
                cart["date_added"] = DateTime.Now;
                return $"A payment request of UGX {amount:0,0} has been sent to {Q("payphone")}. Approve it on your phone.";
            case "ConfirmPay":
                if (cart == null) return "Error: Unknown cart";
                return (string)cart["cart_checkout"] == "Paid" ? "Payment completed. Thank you for shopping with us."
                    : $"Payment of UGX {(double)cart["total_price"]:0,0} from {cart["payphone"]} is still pending approval.";
            case "PayApproved":
                if ((string)cart?["cart_checkout"] != "Pending Payment") return "Error: No pending payment for this cart";
                cart["cart_checkout"] = "Paid";
                return "Payment Approved";
            case "CancelOrder":
                if (cart == null) return "Error: Unknown cart";
                cart["cart_checkout"] = "Cancelled";
                return "Order Cancelled";
            default: return "Error: Unknown request";
        }
    }

    object Tech(Func<string, string> Q)
    {
        switch (Q("data"))
        {
            case "TechServices": return Table("services");
            case "ServiceAreas": return Table("areas");
            case "ServiceRequest":
                if (Find("accounts", "user_name", Q("clientid")) == null) return "Please Login first to submit a job request";
                var service = Find("services", "ServiceID", Q("serviceID"));
                var area = Find("areas", "Sno", Q("job_region"));
                if (service == null || area == null) return "Error: Unknown service or area";
                var id = NextId("jobs");
                Table("jobs").Add(new JObject
                {
                    ["ID"] = id, ["client_id"] = Q("clientid"), ["request_date"] = DateTime.Now, ["request_region"] = area["Region"],
                    ["job_location"] = area["Region"], ["job_details"] = Q("job_details"), ["job_status"] = "Pending", ["job_cost"] = 0,
                    ["job_comments"] = "-", ["service_id"] = Q("serviceID"), ["ServiceName"] = service["ServiceName"],
                    ["Photo"] = service["Photo"], ["assigned_provider"] = "-", ["Contact"] = "-"
                });
                return "Job Request Submitted. Job No: " + id;
            case "MyJobs": return Rows("jobs", j => (string)j["client_id"] == Q("clientid"));
            default: return "Error: Unknown request";
        }
    }

    object Rates(string currency)
    {
        var perDollar = (JObject)db["rates"];
        if (perDollar[currency] == null) return null;
        return new JObject
        {
            ["base"] = currency,
            ["rates"] = new JObject(perDollar.Properties().Select(p => new JProperty(p.Name, Math.Round((double)p.Value / (double)perDollar[currency], 6))))
        };
    }
}
