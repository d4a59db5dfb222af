/*
 * Checks the app's guard rules: the alerts raised at start-up when the network or server fails,
 * and the shipping choice that checkout demands.
 */
using Xamarin.Essentials;
using Xunit;

public class RuleTests : AppTest
{
    [Fact]
    public void Without_internet_the_pages_say_so()
    {
        // After network access is cut, a restart must raise the no-internet alert exactly three
        // times.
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
        LogInAndGoHome();
        AddToCart(2, 0);
        Do("tap cmdCart");
        Assert.Contains("== My Cart ==", Do("tap cmdCheckOut"));
        Assert.Contains("[alert] You MUST select a shipping option first", Output.ToString());
        Do("pick txtDestination 1");
        // Destination 1 costs 8,000, so the charger's 85,000 plus shipping plus the 1,000 service
        // charge gives 94,000.
        Assert.Contains("AMOUNT PAYABLE:\n UGX 94,000", Do("tap cmdCheckOut"));
    }
}
