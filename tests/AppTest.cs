using System.Globalization;
using ECommerceApp;
using Xamarin.Essentials;
using Xamarin.Forms;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

// Each test starts the app as the host does, against a fresh shop server stand-in, and drives it with the host's commands.
public abstract class AppTest : IDisposable
{
    protected readonly ShopServer Server = new ShopServer();
    protected readonly StringWriter Output = new StringWriter();
    protected App App;
    readonly CultureInfo culture = CultureInfo.CurrentCulture;

    /// <summary>
    /// Preferences, connectivity and Console output are process-wide, so tests run one at a time.
    /// They are set before Phone.Start so startup toasts and alerts land in Output.
    /// </summary>
    protected AppTest()
    {
        Preferences.Clear();
        Connectivity.NetworkAccess = NetworkAccess.Internet;
        Console.SetOut(Output);
        App = Phone.Start(Server.Url);
    }

    protected Page Top => Phone.Top(App);

    // Runs one command; the answers are the user's replies to the dialogs that it raises. Returns the screen.
    protected string Do(string command, params string[] answers)
    {
        // Each answer is one line of standard input, read in order by the dialogs the command
        // raises.
        Console.SetIn(new StringReader(string.Join("\n", answers)));
        MainLoop.Run(() => Phone.Do(App, command));
        return Phone.Screen(Top);
    }

    protected string LogIn(string email = "jane@example.com", string password = "secret1")
    {
        Do("tap cmdLogin");
        Do("type txtEmail " + email);
        Do("type txtPassword " + password);
        return Do("tap cmdLogin");
    }

    protected void LogInAndGoHome()
    {
        LogIn();
        Do("back");
        Do("back");
    }

    protected void AddToCart(int category, int product)
    {
        Do("item lv_menuList " + category);
        Do("item lv_menuList " + product);
        Do("tap cmdAddCart", "Yes");
        Do("back");
        Do("back");
    }

    /// <summary>
    /// The data goes into the URL unescaped, so callers escape it themselves.
    /// </summary>
    protected string Call(string api, string data) =>
        new HttpClient().GetStringAsync(Server.Url + "mobile/" + api + "?data=" + data).Result;

    public void Dispose()
    {
        // Some tests switch to de-DE, so the culture is put back for the next test.
        CultureInfo.CurrentCulture = culture;
        Server.Dispose();
    }
}
