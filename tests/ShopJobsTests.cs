/*
 * Drives the shop screens end to end through the host's commands: home lists, category and
 * all-item lists, product details, cart, wishlist, reviews, job requests, checkout and currency
 * choice. Each test reads the rendered screen text and the toast, alert and photo lines written to
 * Output, and some read stored preferences such as cartno, Rate and PayPhone. Several cross-check
 * results through Call against the server's own APIs. A few point MobileConfig.AppLink at an
 * address where nothing answers to test failure paths, then restore it.
 */
using CarouselView.FormsPlugin.Abstractions;
using ECommerceApp.Libraries;
using ECommerceApp.Views;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;

public class ShopJobsTests : AppTest
{
    [Fact]
    public void Home_lists_services_and_categories_and_opens_a_cart()
    {
        var home = Phone.Screen(Top);
        Assert.Contains("OUR SERVICES\nlv_featuredList 0. Phone Repair\nlv_featuredList 1. Laptop Repair", home);
        Assert.Contains("TECH SHOP\nlv_menuList 0. Laptops\nlv_menuList 1. Phones\nlv_menuList 2. Accessories", home);
        // Start-up creates a cart and announces its number, which is five digits here.
        Assert.Matches(@"\[toast\] New Cart Created. No: \d{5}", Output.ToString());
        AddToCart(0, 0);
        Do("tap cmdAbout");
        Do("back");
        Assert.Contains("[toast] Your Cart has 1 Items", Output.ToString());
    }

    [Fact]
    public void Tech_job_request_needs_a_login_then_is_sent_with_the_chosen_area()
    {
        var form = Do("item lv_featuredList 1");
        Assert.Contains("txtJobType: Laptop Repair", form);
        // The area picker defaults to its first entry, Kampala Central, before any pick.
        Assert.Contains("txtDestination:  0. Kampala Central | 1. Entebbe; chosen: Kampala Central", form);
        // Submitting while logged out only shows a toast, so the test backs out and logs in before
        // retrying.
        Do("tap cmdSubmit");
        Assert.Contains("[toast] Please Login first to submit a job request", Output.ToString());
        Do("back");
        LogInAndGoHome();
        Do("item lv_featuredList 1");
        Do("pick txtDestination 1");
        Do("type txtJobDescription Screen flickers");
        Do("tap cmdSubmit");
        Assert.Contains("[toast] Job Request Submitted. Job No: 1", Output.ToString());
        // The server's job list for the client confirms that the picked area and typed description
        // were sent.
        Assert.Contains("\"job_location\":\"Entebbe\",\"job_details\":\"Screen flickers\"", Call("techapi.aspx", "MyJobs&clientid=jane@example.com"));
    }

    [Fact]
    public void Categories_and_all_products_list_their_products()
    {
        var laptops = Do("item lv_menuList 0");
        Assert.IsType<FullMenu>(Top);
        // Category 0 lists only its own products, upper-cased, with UGX prices grouped by
        // thousands.
        Assert.Contains("LAPTOPS\nlv_menuList 0. LENOVO THINKPAD E14 | UGX 2,500,000\nlv_menuList 1. HP PAVILION 15 | UGX 2,100,000\n", laptops);
        Assert.DoesNotContain("SAMSUNG", laptops);
        Do("back");
        Assert.Contains("lv_menuList 1. Phones", Do("tap cmdCategoryIcon"));
        var phones = Do("item lv_menuList 1");
        Assert.Contains("PHONES\nlv_menuList 0. SAMSUNG GALAXY A15 | UGX 650,000\n", phones);
        Assert.DoesNotContain("lv_menuList 1.", phones);
        Do("back");
        Do("back");
        // The menu icon lists all four products across categories in order.
        Assert.Contains("ALL ITEMS\nlv_menuList 0. LENOVO THINKPAD E14 | UGX 2,500,000\nlv_menuList 1. HP PAVILION 15 | UGX 2,100,000\n"
            + "lv_menuList 2. SAMSUNG GALAXY A15 | UGX 650,000\nlv_menuList 3. USB-C CHARGER 65W | UGX 85,000\n", Do("tap cmdMenuIcon"));
    }

    [Fact]
    public void Product_details_show_name_price_description_photos_and_reviews()
    {
        Do("item lv_menuList 0");
        var details = Do("item lv_menuList 0");
        Assert.Contains("Lenovo ThinkPad E14\nUGX 2,500,000\nDescription\n14 inch business laptop, 8GB RAM, 512GB SSD\n", details);
        Assert.Contains("lv_comments 0. Jane Doe | Solid keyboard and long battery life. | 02 November, 2026", details);
        // The banner carousel is bound to the product's photo URLs in order, main photo first.
        Assert.Equal(new[] { "http://service-portal.example/img/product-img/thinkpad.jpg", "http://service-portal.example/img/product-img/thinkpad_side.jpg" },
            Top.FindByName<CarouselViewControl>("cvBanners").ItemsSource.Cast<string>());
    }

    [Fact]
    public void Add_to_cart_asks_then_adds_the_product_to_the_cart()
    {
        Do("item lv_menuList 0");
        Do("item lv_menuList 0");
        // Answering No adds nothing, so only the Yes counts and the cart holds 1 item.
        Do("tap cmdAddCart", "No");
        Do("tap cmdAddCart", "Yes");
        Assert.Contains("[toast] Item Added. Cart has 1 Items", Output.ToString());
        // Each cart row shows name, quantity, unit price and line total, here 1 × 2,500,000.
        Assert.Contains("lv_menuList 0. Lenovo ThinkPad E14 | Quantity: 1 | Unit Price: 2,500,000 | 2,500,000\nSUB TOTAL\n2,500,000\n", Do("tap cmdViewCart"));
    }

    [Fact]
    public void Wishlist_keeps_the_users_products()
    {
        LogInAndGoHome();
        Do("item lv_menuList 2");
        Do("item lv_menuList 0");
        Do("tap cmdAddWishList", "Yes");
        Assert.Contains("[toast] Item Added to your Wishlist", Output.ToString());
        Do("back");
        Do("back");
        var wishlist = Do("tap cmdWishList");
        Assert.Contains("MY WISHLIST\nlv_menuList 0. USB-C CHARGER 65W | UGX 85,000\n", wishlist);
        Assert.DoesNotContain("lv_menuList 1.", wishlist);
        // Tapping a wishlist entry opens its product details.
        Do("item lv_menuList 0");
        Assert.IsType<ProductDetails>(Top);
        Do("back");
        Do("back");
        // With a user logged in, cmdLogin leads to an account list whose entry 3 also shows the
        // wishlist.
        Do("tap cmdLogin");
        Assert.Contains("lv_menuList 0. USB-C CHARGER 65W", Do("item lv_menuList 3"));
    }

    [Fact]
    public void Tapping_a_photo_hands_the_products_photos_to_the_photo_browser()
    {
        Do("item lv_menuList 0");
        Do("item lv_menuList 0");
        Do("item cvBanners 1");
        Assert.Contains("[photo] Photo 1: http://service-portal.example/img/product-img/thinkpad.jpg\n"
            + "[photo] Photo 2: http://service-portal.example/img/product-img/thinkpad_side.jpg\n", Output.ToString());
    }

    [Fact]
    public void Review_steps_the_rating_and_stores_the_comment()
    {
        LogInAndGoHome();
        Do("item lv_menuList 1");
        Do("item lv_menuList 0");
        // The rating starts at five stars, and each tap steps down one, wrapping from 1 back to 5;
        // the last tap leaves 4.
        Assert.Contains("img_rating: File: star5.png", Do("tap cmdComment"));
        foreach (var stars in new[] { 4, 3, 2, 1, 5, 4 })
            Assert.Contains($"img_rating: File: star{stars}.png", Do("tap txtRating"));
        Do("type txtComments Great battery");
        var details = Do("tap cmdSubmit");
        Assert.Contains("[toast] Review Submitted. Thank you!", Output.ToString());
        Assert.Contains("lv_comments 0. Jane Doe | Great battery |", details);
        // The comment stored on the server keeps that final rating of 4.
        Assert.Contains("\"rating\":4", Call("mobile_api.aspx", "ProductComments&prodID=3"));
    }

    [Fact]
    public void Cart_totals_follow_shipping_quantity_and_deletion()
    {
        AddToCart(0, 0);
        AddToCart(2, 0);
        var cart = Do("tap cmdCart");
        // The subtotal is 2,500,000 + 85,000 = 2,585,000; with no destination, shipping is 0 and
        // the 1,000 service charge gives 2,586,000.
        Assert.Contains("lv_menuList 1. USB-C Charger 65W | Quantity: 1 | Unit Price: 85,000 | 85,000\nSUB TOTAL\n2,585,000\n", cart);
        Assert.Contains("SHIPPING\n0\nSERVICE CHARGE\n1,000\nTOTAL AMOUNT\n2,586,000", cart);
        Do("pick txtDestination 1");
        Assert.Contains("SHIPPING\n8,000\nSERVICE CHARGE\n1,000\nTOTAL AMOUNT\n2,594,000", Phone.Screen(Top));
        // Destination 1 sets shipping to 8,000; delivery type 1 raises it to 15,000, so 2,585,000
        // + 15,000 + 1,000 = 2,601,000.
        Assert.Contains("SHIPPING\n15,000\nSERVICE CHARGE\n1,000\nTOTAL AMOUNT\n2,601,000", Do("pick txtDeliveryType 1"));
        // The answers pick Change Quantity, then 3: 3 × 85,000 = 255,000, subtotal 2,755,000,
        // total 2,755,000 + 15,000 + 1,000 = 2,771,000.
        cart = Do("item lv_menuList 1", "Change Quantity", "3");
        Assert.Contains("lv_menuList 1. USB-C Charger 65W | Quantity: 3 | Unit Price: 85,000 | 255,000\nSUB TOTAL\n2,755,000\n", cart);
        Assert.Contains("TOTAL AMOUNT\n2,771,000", cart);
        // Delete Item then YES removes the ThinkPad, and the charger moves up to row 0.
        cart = Do("item lv_menuList 0", "Delete Item", "YES");
        Assert.Contains("[toast] Item Deleted", Output.ToString());
        Assert.Contains("ORDER NO :: ", cart);
        Assert.Contains("lv_menuList 0. USB-C Charger 65W | Quantity: 3", cart);
        Assert.DoesNotContain("ThinkPad", cart);
        // Cart number 1 makes checkout render disabled; the saved number is restored and a
        // currency reload re-renders it enabled.
        var cartNo = Preferences.Get("cartno", "0");
        Preferences.Set("cartno", "1");
        Assert.Contains("cmdCheckOut: [CHECKOUT] (disabled)", Do("tap cmdCurrency", "UGX"));
        Preferences.Set("cartno", cartNo);
        Assert.Contains("cmdCheckOut: [CHECKOUT]\n", Do("tap cmdCurrency", "UGX"));
    }

    [Fact]
    public void Checkout_logs_in_takes_the_phone_and_waits_for_the_payment()
    {
        AddToCart(1, 0);
        Do("tap cmdCart");
        Do("pick txtDestination 0");
        Do("pick txtDeliveryType 1");
        // Checkout while logged out opens the login page first; after login the payable is
        // 661,000, so 650,000 plus the 1,000 service charge leaves 10,000 shipping.
        Assert.Contains("LOGIN", Do("tap cmdCheckOut"));
        Assert.Contains("AMOUNT PAYABLE:\n UGX 661,000", LogIn());
        // An empty phone number is rejected with the format alert.
        Do("tap cmdPayment");
        Assert.Contains("[alert] Invalid Phone No. Please follow format: 2567XXXXXXXX", Output.ToString());
        Do("type txtPayPhone 0772123456");
        var pending = Do("tap cmdPayment");
        var cartNo = Preferences.Get("cartno", "0");
        Assert.Contains("[alert] A payment request of UGX 661,000 has been sent to 256772123456.", Output.ToString());
        Assert.Contains("still pending approval", pending);
        // While the payment is pending, checking again shows the failed icon; PayApproved then
        // approves it on the server.
        Assert.Contains("img_confirm: File: icon_failed.png", Do("tap cmdCheckOut"));
        Call("mobile_api.aspx", "PayApproved&cartNo=" + cartNo);
        Assert.Contains("Payment completed. Thank you for shopping with us.\ncmdCheckOut: [Back to Home]", Do("tap cmdCheckOut"));
        // With an unreachable link, finishing stays on PayConfirmation; once the link is restored
        // it returns home with a new cart number.
        MobileConfig.AppLink = "http://127.0.0.1:9/mobile/";
        Do("tap cmdCheckOut");
        Assert.IsType<PayConfirmation>(Top);
        MobileConfig.AppLink = Server.Url + "mobile/";
        Do("tap cmdCheckOut");
        Assert.IsType<ECommerceApp.MainPage>(Top);
        Assert.NotEqual(cartNo, Preferences.Get("cartno", "0"));
        Assert.Contains("[toast] New Cart Created. No: " + Preferences.Get("cartno", "0"), Output.ToString());
        Assert.Contains($"{{\"ID\":{cartNo},\"client_id\":\"jane@example.com\"", Call("mobile_api.aspx", "OrderHistory&username=jane@example.com"));
    }

    [Fact]
    public void Cancel_order_cancels_it_and_opens_a_new_cart_and_a_local_phone_number_becomes_international()
    {
        LogInAndGoHome();
        AddToCart(2, 0);
        Do("tap cmdCart");
        Do("pick txtDestination 0");
        Do("tap cmdCheckOut");
        // A leading plus and an 11-digit number both fail, and the field keeps the typed value.
        foreach (var wrong in new[] { "+256701234567", "25670123456" })
        {
            Do("type txtPayPhone " + wrong);
            Assert.Contains("txtPayPhone: " + wrong, Do("tap cmdPayment"));
        }
        Assert.Equal(2, Output.ToString().Split("[alert] Invalid Phone No. Please follow format: 2567XXXXXXXX").Length - 1);
        Do("type txtPayPhone 0701234567");
        Do("tap cmdPayment");
        // The local number 0701234567 is stored as 256701234567, its leading 0 replaced by 256.
        Assert.Equal("256701234567", Preferences.Get("PayPhone", "-"));
        var cartNo = Preferences.Get("cartno", "0");
        // Cancelling against an unreachable link leaves the cart number and the PendingPayment
        // flag Y untouched.
        MobileConfig.AppLink = "http://127.0.0.1:9/mobile/";
        Do("tap cmdCancel");
        Assert.IsType<PayConfirmation>(Top);
        Assert.Equal((cartNo, "Y"), (Preferences.Get("cartno", "0"), Preferences.Get("PendingPayment", "N")));
        MobileConfig.AppLink = Server.Url + "mobile/";
        Do("tap cmdCancel");
        Assert.Contains("[alert] Order Cancelled", Output.ToString());
        Assert.IsType<ECommerceApp.MainPage>(Top);
        Assert.NotEqual(cartNo, Preferences.Get("cartno", "0"));
        // The server's order history records the cancellation, the default notes and the converted
        // phone number.
        Assert.Contains("\"cart_checkout\":\"Cancelled\",\"order_notes\":\"Same as Client\",\"payphone\":\"256701234567\"", Call("mobile_api.aspx", "OrderHistory&username=jane@example.com"));
    }

    [Fact]
    public void Currency_selector_keeps_the_rate_and_prices_follow_it()
    {
        // German culture groups thousands with a dot, so 2,500,000 × 0.005 = 12,500 shows as
        // 12.500.
        System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
        Do("tap cmdCurrency");
        Assert.IsType<CurrencySelector>(Top);
        Do("item lv_currencyList 1");
        Assert.Contains("[toast] Currency Changed to ZAR - Rand", Output.ToString());
        Assert.Equal(("ZAR", "0.005"), (Preferences.Get("Currency", "-"), Preferences.Get("Rate", "-")));
        Do("tap cmdClose");
        Assert.Contains("lv_menuList 0. LENOVO THINKPAD E14 | ZAR 12.500", Do("item lv_menuList 0"));
    }

    [Fact]
    public void Cart_currency_prompt_keeps_the_chosen_currency_and_rate()
    {
        System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
        AddToCart(2, 0);
        Do("tap cmdCart");
        // At rate 0.000214 the 85,000 charger is 18.19, shown as 18.
        var cart = Do("tap cmdCurrency", "GBP");
        Assert.Equal(("GBP", "0.000214"), (Preferences.Get("Currency", "-"), Preferences.Get("Rate", "-")));
        Assert.Contains("| CUR :: GBP", cart);
        Assert.Contains("Unit Price: 18 | 18", cart);
        // Lowercase zar is accepted as ZAR, while an unknown XYZ raises an alert and keeps the
        // previous currency and rate.
        Assert.Contains("| CUR :: ZAR", Do("tap cmdCurrency", "zar"));
        Assert.Contains("| CUR :: ZAR", Do("tap cmdCurrency", "XYZ"));
        Assert.Contains("[alert] Sorry. The rate of XYZ could not be found.", Output.ToString());
        Assert.Equal(("ZAR", "0.005"), (Preferences.Get("Currency", "-"), Preferences.Get("Rate", "-")));
        // Shipping of 25 ZAR is 5,000 UGX at 0.005, and paytotal stays in UGX: 85,000 + 5,000 +
        // 1,000 = 91,000.
        Assert.Contains("SHIPPING\n25\n", Do("pick txtDestination 0"));
        Assert.Equal("91000", Preferences.Get("paytotal", "-"));
    }
}
