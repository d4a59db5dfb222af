using Xamarin.Essentials;
using Xunit;

public class RuleTests : AppTest
{
    [Fact]
    public void Without_internet_the_pages_say_so()
    {
        Connectivity.NetworkAccess = NetworkAccess.None;
        App = Phone.Start(Server.Url);
        Assert.Equal(3, Output.ToString().Split("[alert] Sorry! No Internet Connection").Length - 1);
    }

    [Fact]
    public void An_unreachable_server_gives_the_connection_alert()
    {
        App = Phone.Start("http://127.0.0.1:9/");
        Assert.Contains("[alert] Sorry. A connection to Handy Repair Co could not be made. Check your link and try again", Output.ToString());
        Assert.DoesNotContain("lv_menuList 0.", Phone.Screen(Top));
    }

    [Fact]
    public void Checkout_needs_a_shipping_choice_when_logged_in()
    {
        LogIn();
        Do("back");
        Do("back");
        AddToCart(2, 0);
        Do("tap cmdCart");
        Assert.Contains("== My Cart ==", Do("tap cmdCheckOut"));
        Assert.Contains("[alert] You MUST select a shipping option first", Output.ToString());
        Do("pick txtDestination 1");
        Assert.Contains("AMOUNT PAYABLE:\n UGX 94,000", Do("tap cmdCheckOut"));
    }

    [Fact]
    public void A_phone_number_in_the_local_format_becomes_international()
    {
        LogIn();
        Do("back");
        Do("back");
        AddToCart(2, 0);
        Do("tap cmdCart");
        Do("pick txtDestination 0");
        Do("tap cmdCheckOut");
        Do("type txtPayPhone 0701234567");
        Do("tap cmdPayment");
        Assert.Equal("256701234567", Preferences.Get("PayPhone", "-"));
        Assert.Contains("\"payphone\":\"256701234567\"", Call("mobile_api.aspx", "OrderHistory&username=jane@example.com"));
    }
}
