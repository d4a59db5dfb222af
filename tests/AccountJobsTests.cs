/*
 * Checks the account and service pages end to end by sending the console's commands through Do,
 * where any further arguments serve as the answers to the dialogs that command opens. Assertions
 * read the printed screen, Output with its alert, toast and share lines, Preferences, and
 * Server.Log. The log checks require that no password appears in any request's path or query.
 */
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;

public class AccountJobsTests : AppTest
{
    [Fact]
    public void Login_grants_the_profile_only_with_the_right_password()
    {
        // A wrong password keeps the LOGIN page up with the denial alert; typing the right one
        // into the same form then reaches My Profile.
        Assert.Contains("LOGIN", LogIn("jane@example.com", "wrong"));
        Assert.Contains("[alert] Access Denied. Check Email and Password.", Output.ToString());
        Do("type txtPassword secret1");
        Assert.Contains("== My Profile ==", Do("tap cmdLogin"));
        Assert.Equal("jane@example.com", Preferences.Get("username", "-"));
        Assert.DoesNotContain(Server.Log, request => request.Contains("secret1"));
    }

    [Fact]
    public void Password_reset_shows_the_servers_answer()
    {
        Do("tap cmdLogin");
        Do("type txtEmail nobody@example.com");
        // For an unknown email, the server's error text is shown as an alert.
        Do("tap cmdReset", "YES");
        Assert.Contains("[alert] Error: No account found for nobody@example.com", Output.ToString());
        Do("type txtEmail jane@example.com");
        Do("tap cmdReset", "NO");
        Do("tap cmdReset", "YES");
        // NO sends nothing, so the second YES gives the only success toast: Split yields one piece
        // more than there are occurrences, and Skip(1) leaves one piece per toast.
        Assert.Single(Output.ToString().Split("[toast] A password reset link has been sent to jane@example.com").Skip(1));
    }

    [Fact]
    public void Register_creates_the_account_then_returns_to_login()
    {
        Do("tap cmdLogin");
        Do("tap cmdRegister");
        Do("type txtFullName Sam Okello");
        Do("type txtEmail sam@example.com");
        Do("type txtPhone 0772000009");
        Do("type txtPassword pass99");
        Assert.Contains("== Northwind Repairs ==", Do("tap cmdLogin"));
        Assert.Contains("[toast] Account Created. You can now login", Output.ToString());
        Do("tap cmdRegister");
        Do("type txtEmail sam@example.com");
        Do("type txtPassword other");
        // Registering an existing email keeps the Register page open, whereas a successful
        // registration returned to the login page.
        Assert.Contains("== Register ==", Do("tap cmdLogin"));
        Assert.Contains("[alert] An account with this email already exists", Output.ToString());
        Do("back");
        Do("back");
        Assert.Contains("SAM OKELLO\n", LogIn("sam@example.com", "pass99"));
        Assert.DoesNotContain(Server.Log, request => request.Contains("pass99"));
    }

    [Fact]
    public void Profile_shows_the_account_and_refreshes_it()
    {
        var profile = LogIn();
        Assert.Contains("img_photo: Uri: http://service-portal.example/img/user-img/jane.jpg\nJANE DOE\n[Refresh Info]\n"
            + "Email: jane@example.com\nPhone: 0772000001\nCreated: May, 2025\n", profile);
        // Menu rows are numbered 0 to 5, the indexes the later tests use, so 0 is Change Password
        // and 5 is Logout.
        Assert.Contains("lv_menuList 0. Change Password\nlv_menuList 1. My Shop Orders\nlv_menuList 2. My Tech Jobs\n"
            + "lv_menuList 3. Wishlist\nlv_menuList 4. Terms & Conditions\nlv_menuList 5. Logout\n", profile);
        // A stale cached name must be replaced by Refresh Info, which is found by its text.
        Preferences.Set("client_name", "stale");
        Assert.Contains("JANE DOE", Do("tap Refresh Info"));
    }

    [Fact]
    public void Change_password_checks_the_current_one_then_sets_the_new_one()
    {
        LogIn();
        // One answer covers only the current-password prompt, and a wrong one is denied; the next
        // call answers both prompts.
        Do("item lv_menuList 0", "wrong");
        Assert.Contains("[alert] Access Denied. Check Email and Password.", Output.ToString());
        Do("item lv_menuList 0", "secret1", "newpass7");
        Assert.Contains("[toast] Password Changed", Output.ToString());
        Do("item lv_menuList 5", "Yes");
        Assert.Contains("JANE DOE", LogIn("jane@example.com", "newpass7"));
        Assert.DoesNotContain(Server.Log, request => request.Contains("secret1") || request.Contains("newpass7"));
    }

    [Fact]
    public void Orders_list_the_users_orders_and_their_items()
    {
        LogIn();
        Assert.Contains("lv_menuList 0. ORDER NO: 10001 | Date Ordered: 20 October, 2026 | Order Status: Delivered | 741,000",
            Do("item lv_menuList 1"));
        // Cancel keeps MyOrders on top, while Yes opens the order's details.
        Do("item lv_menuList 0", "Cancel");
        Assert.IsType<ECommerceApp.Views.MyOrders>(Top);
        var details = Do("item lv_menuList 0", "Yes");
        // The sub total of 735,000 is 650,000 + 85,000, and adding the 1,000 service charge gives
        // the total of 736,000.
        Assert.Contains("ORDER NO :: 10001\nlv_menuList 0. Samsung Galaxy A15 | Quantity: 1 | Unit Price: 650,000 | 650,000\n"
            + "lv_menuList 1. USB-C Charger 65W | Quantity: 1 | Unit Price: 85,000 | 85,000\n"
            + "SUB TOTAL\n735,000\nSERVICE CHARGE\n1,000\nTOTAL AMOUNT\n736,000", details);
    }

    [Fact]
    public void Tech_jobs_list_the_users_requests_newest_first()
    {
        // Jobs are made straight through the tech API, so they get numbers 1 and 2; the newer one,
        // number 2, must be listed first.
        Call("techapi.aspx", "ServiceRequest&clientid=jane@example.com&job_region=1&job_details=Cracked%20screen&serviceID=1");
        Call("techapi.aspx", "ServiceRequest&clientid=jane@example.com&job_region=2&job_details=Router&serviceID=3");
        LogIn();
        var jobs = Do("item lv_menuList 2");
        Assert.Contains("lv_menuList 0. JOB NO: 2 | Category: Network Setup | Entebbe | Date Ordered: ", jobs);
        Assert.Contains("Status: Pending | Cost: 00 | Job Details: Router |", jobs);
        Assert.Contains("lv_menuList 1. JOB NO: 1 | Category: Phone Repair | Kampala Central |", jobs);
    }

    [Fact]
    public void Profile_photo_is_picked_uploaded_and_shown()
    {
        var photo = Path.Combine(Path.GetTempPath(), "sam_photo.jpg");
        File.WriteAllBytes(photo, new byte[] { 0xFF, 0xD8, 0xFF, 0xD9 });
        LogIn();
        Assert.Contains("cmdUploadPhoto: [Close]", Do("tap cmdEditProfile"));
        // A missing file on the Take Photo path gives an exception alert and leaves the button at
        // Close; a pick from the gallery turns it into Upload File.
        Assert.Contains("cmdUploadPhoto: [Close]", Do("tap cmdSelectPhoto", "Take Photo", photo + ".missing"));
        Assert.Contains("[alert] Exception taking photo: Could not find file", Output.ToString());
        Assert.Contains("cmdUploadPhoto: [Upload File]", Do("tap cmdSelectPhoto", "From Gallery", photo));
        // The upload returns the button to Close, and tapping Close then shows the profile with
        // the new file name in the photo URL.
        Assert.Contains("cmdUploadPhoto: [Close]", Do("tap cmdUploadPhoto"));
        Assert.Contains("[toast] Upload Complete", Output.ToString());
        Assert.Contains("img_photo: Uri: http://service-portal.example/img/user-img/sam_photo.jpg", Do("tap cmdUploadPhoto"));
    }

    [Fact]
    public void Logout_forgets_the_user_and_returns_home()
    {
        LogIn();
        // Cancel keeps the username; Yes resets it to '-' and returns to MainPage.
        Do("item lv_menuList 5", "Cancel");
        Assert.Equal("jane@example.com", Preferences.Get("username", "-"));
        Do("item lv_menuList 5", "Yes");
        Assert.IsType<ECommerceApp.MainPage>(Top);
        Assert.Equal("-", Preferences.Get("username", "-"));
        Assert.Contains("LOGIN", Do("tap cmdLogin"));
    }

    [Fact]
    public void About_and_privacy_pages_show_their_titles_and_texts()
    {
        Assert.Contains("ABOUT HANDY REPAIR CO\nThis is the official Mobile App of Handy Repair Co.", Do("tap cmdAbout"));
        Do("back");
        Assert.Contains("PRIVACY POLICY\nHandy Repair Co is a Free app.", Do("tap cmdPrivacy"));
        Do("back");
        LogIn();
        Assert.Contains("PRIVACY POLICY\nBrightway Hardware is a Free app.", Do("item lv_menuList 4"));
        Do("back");
        Assert.Contains("ABOUT BRIGHTWAY HARDWARE\n", Do("tap cmdAbout"));
    }

    [Fact]
    public void Share_hands_the_store_link_to_the_share_sheet()
    {
        Do("tap cmdShare");
        Assert.Contains("[share] Share Handy Repair Co App: Download the latest Handy Repair Co Mobile App",
            Output.ToString());
        Assert.Contains("https://play.google.com/store/apps/details?id=ixvilix.android", Output.ToString());
    }

    [Fact]
    public void Google_sign_in_shows_the_services_answer()
    {
        Do("tap cmdLogin");
        Do("tap cmdGoogle");
        Do("tap cmdRegister");
        Do("tap cmdGoogle");
        // Login and Register each have a Google button, so the alert appears twice: Split gives
        // one piece more than there are matches.
        Assert.Equal(2, Output.ToString().Split("[alert] Google sign-in is not available here.").Length - 1);
    }
}
