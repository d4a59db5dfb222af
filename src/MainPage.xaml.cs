/*
 * Builds the store's home page: a rotating banner strip, a grid of featured services, a grid of
 * categories and a set of navigation buttons. Construction fills the banners and sets the
 * currency, while OnAppearing starts the banner timer and then loads services, categories and the
 * cart one after another under a loading dialog. Every server call shares one HttpClient and first
 * checks for internet access; any failure becomes an alert rather than an exception. Results and
 * selections are passed to other pages only through Xamarin.Essentials Preferences keys such as
 * cartno, cartItems, username, CatID and curServiceID.
 */
using ECommerceApp.Libraries;
using Acr.UserDialogs;
using ECommerceApp.Models;
using ECommerceApp.Views;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using System.Timers;
using Newtonsoft.Json;

namespace ECommerceApp
{
    // Learn more about making custom code visible in the Xamarin.Forms previewer
    // by visiting https://aka.ms/xamarinforms-previewer
    [DesignTimeVisible(false)]
    public partial class MainPage : ContentPage
    {

        /// <summary>
        /// One client is reused by every request on this page instead of a new one per call.
        /// </summary>
        HttpClient _client = new HttpClient();
        /// <summary>
        /// Recreated on each OnAppearing and disposed on each OnDisappearing, so at most one live
        /// timer belongs to the page at a time.
        /// </summary>
        public System.Timers.Timer timer;

        public MainPage()
        {
            InitializeComponent();

            // Create Menu Banners
            Random rnd = new Random();
            // Each URL gets an aid query value from 1000 to 9998, since Random.Next excludes its
            // upper bound, drawn anew each time the page is constructed.
            List<string> banners = new List<string>()
            {
               "http://ralletec.example/assets/images/sliders/support_24.jpg?aid="+rnd.Next(1000,9999).ToString(),
               "http://ralletec.example/assets/images/sliders/reliable_tech.jpg?aid="+rnd.Next(1000,9999).ToString(),
            };
            cvBanners.ItemsSource = banners;

            // Phones get a 140-unit-high banner strip; every other idiom, such as tablet or
            // desktop, gets 240.
            if (Device.Idiom == TargetIdiom.Phone)
            {
                cvBanners.HeightRequest = 140;
            }
            else
            {
                cvBanners.HeightRequest = 240;
            }

            // Written on every construction of the page, so the currency is UGX each time this
            // page is built, whatever was stored before.
            Preferences.Set("Currency", "UGX");

        }

        protected override void OnDisappearing()
        {
            // The null-conditional guard covers a disappearance before OnAppearing has ever
            // created a timer.
            timer?.Dispose();
            base.OnDisappearing();
        }

        /// <summary>
        /// Fires on a timer thread, which is why the position change is marshalled to the main
        /// thread before touching the view.
        /// </summary>
        private void Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                // Only two banners exist, so position 1 is the last one: it wraps to 0, and
                // otherwise the position steps forward by one.
                if (cvBanners.Position == 1)
                {
                    cvBanners.Position = 0;
                }
                else
                {
                    cvBanners.Position += 1;
                }
            });
        }

        protected override async void OnAppearing()
        {

            // Ticks every 15000 ms and repeats because AutoReset is true; Enabled starts it at
            // once, before the handler is attached on the next line.
            timer = new System.Timers.Timer(TimeSpan.FromSeconds(15).TotalMilliseconds)
            {
                AutoReset = true,
                Enabled = true
            };
            timer.Elapsed += Timer_Elapsed;
           
            // The loading dialog stays up until all three loads finish and is closed when the
            // using block disposes it, even if a load throws.
            using (UserDialogs.Instance.Loading("Loading...", null, null, true))
            {
                // Awaited in sequence, so categories begin only after services end and the cart
                // check comes last; each method catches its own errors, so one failure does not
                // stop the next.
                await RefreshServices();
                await RefreshCategories();
                await CartInitialiser();
            }

            base.OnAppearing();
        }

        private void menuList_ItemTapped(object sender, ItemTappedEventArgs e)
        {

        }

        /// <summary>
        /// Loads the featured services list and binds it to a three-column flow grid; the header is
        /// shown only after a successful load.
        /// </summary>
        protected async Task RefreshServices()
        {

            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {

                try
                {
                    string api_url = MobileConfig.TechLink + string.Format("?data=TechServices");

                    // The services request goes to MobileConfig.TechLink, a different base address
                    // from the cart and category calls.
                    var servicesJson = await _client.GetStringAsync(api_url);
                    Preferences.Set("services_json", servicesJson);

                    // The JSON is saved to Preferences and read back before deserializing. If the
                    // body is the JSON literal null, the List constructor throws and the catch
                    // shows the alert.
                    var featuredList = new List<ServicesModel>(JsonConvert.DeserializeObject<List<ServicesModel>>(Preferences.Get("services_json", "[]")));

                    lv_featuredList.FlowItemsSource = featuredList;
                    lv_featuredList.FlowUseAbsoluteLayoutInternally = true;
                    lv_featuredList.FlowColumnCount = 3;
                    lv_featuredList.FlowRowBackgroundColor = Color.Transparent;
                    lv_featuredList.FlowColumnExpand = DLToolkit.Forms.Controls.FlowColumnExpand.None;

                    lbl_featured_header.IsVisible = true;

                }
                catch (Exception)
                {
                    UserDialogs.Instance.Alert("Sorry. A connection to Handy Repair Co could not be made. Check your link and try again");
                }

            }
            else
            {
                UserDialogs.Instance.Alert("Sorry! No Internet Connection");
            }
        }

        /// <summary>
        /// Makes sure a cart number exists: "0" in Preferences means no cart yet, so one is created
        /// on the server; otherwise the cached item count is toasted.
        /// </summary>
        protected async Task CartInitialiser()
        {

            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {

                try
                {

                     if (Preferences.Get("cartno", "0") == "0")
                     {

                         // Draws a value from 10000 to 99998, because RandomInRange excludes its
                         // maximum.
                         var cartID = RandomInRange(10000, 99999).ToString();

                         // When no username is stored, the generated cart ID is sent as the
                         // username too.
                         var cart_api_url = MobileConfig.GetWebAddress() + string.Format("mobile_api.aspx?data=CreateCart&cartNo={0}&username={1}",
                             cartID, Preferences.Get("username", cartID));

                         var cartNo = await _client.GetStringAsync(cart_api_url);

                         // The server's reply is stored as the cart number, not the locally
                         // generated cartID, so later AddCartItem calls use whatever the server
                         // returned.
                         Preferences.Set("cartno", cartNo);
                         UserDialogs.Instance.Toast("New Cart Created. No: " + cartNo);

                     }
                     else
                     {
                         UserDialogs.Instance.Toast("Your Cart has " + Preferences.Get("cartItems", "0") + " Items");
                     }

                }
                catch (Exception)
                {
                    UserDialogs.Instance.Alert("Sorry. A connection to Handy Repair Co could not be made. Check your link and try again");
                }

            }
            else
            {
                UserDialogs.Instance.Alert("Sorry! No Internet Connection");
            }

        }

        /// <summary>
        /// Returns an int in [minValue, maxValue) from a cryptographic generator. If minValue
        /// equals maxValue, range is 0 and the modulo throws DivideByZeroException.
        /// </summary>
        private static int RandomInRange(int minValue, int maxValue)
        {
            uint range = (uint)(maxValue - minValue);
            // limit is the largest multiple of range that fits in a uint. Drawing again for values
            // at or above it gives every remainder the same chance. For range 89999, values from
            // limit to uint.MaxValue are rejected.
            uint limit = uint.MaxValue - (uint.MaxValue % range);
            var bytes = new byte[4];
            using (var rng = RandomNumberGenerator.Create())
            {
                uint value;
                do
                {
                    rng.GetBytes(bytes);
                    value = BitConverter.ToUInt32(bytes, 0);
                } while (value >= limit);
                // Example: minValue 10000 and value % range of 5 give 10005; the largest possible
                // result is 10000 + 89998 = 99998.
                return (int)(minValue + value % range);
            }
        }

        /// <summary>
        /// Adds an item to the cart named in Preferences, sending "0" if none exists, and caches
        /// the server's reply as the cart's item count.
        /// </summary>
        protected async Task AddCartItem(int ItemID)
        {

            using (UserDialogs.Instance.Loading("Adding Item...", null, null, true))
            {
                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {

                    try
                    {

                        var add_cart_api_url = MobileConfig.GetWebAddress() + string.Format("mobile_api.aspx?data=AddItem&cartNo={0}&itemID={1}",
                                    Preferences.Get("cartno", "0"), ItemID);

                        var cartResponseMessage = await _client.GetStringAsync(add_cart_api_url);


                        // The raw response text becomes cartItems, the value CartInitialiser later
                        // shows in its toast.
                        Preferences.Set("cartItems", cartResponseMessage);

                        UserDialogs.Instance.Toast("Item Added. Cart has " + cartResponseMessage + " Items");

                    }
                    catch (Exception)
                    {
                        UserDialogs.Instance.Alert("Sorry. A connection to Handy Repair Co could not be made. Check your link and try again");
                    }

                }
                else
                {
                    UserDialogs.Instance.Alert("Sorry! No Internet Connection");
                }
            }
        }

        /// <summary>
        /// Sends the item to the wishlist of the stored username, or "-" when nobody is logged in,
        /// and shows the server's reply as a toast.
        /// </summary>
        protected async Task AddWishlist(int ItemID)
        {

            using (UserDialogs.Instance.Loading("Adding Item...", null, null, true))
            {

                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {

                    try
                    {

                        var get_link = MobileConfig.GetWebAddress() + String.Format("mobile_api.aspx?data=AddWishlist&username={0}&itemID={1}",Preferences.Get("username", "-"), ItemID); 
                        var responseResult = await _client.GetStringAsync(get_link);

                        UserDialogs.Instance.Toast(responseResult);

                    }
                    catch (Exception)
                    {
                        UserDialogs.Instance.Alert("Sorry. A connection to Handy Repair Co could not be made. Check your link and try again");
                    }

                }
                else
                {
                    UserDialogs.Instance.Alert("Sorry! No Internet Connection");
                }
            }
        }

        /// <summary>
        /// Loads categories from MobileConfig.AppLink and binds them to a three-column flow grid,
        /// sizing the grid from the item count.
        /// </summary>
        protected async Task RefreshCategories()
        {

            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {

                try
                {
                    string api_url = MobileConfig.AppLink + string.Format("mobile_api.aspx?data=Categories");

                    var categoriesJson = await _client.GetStringAsync(api_url);

                    Preferences.Set("categories_json", categoriesJson);

                    var list = new List<CategoryModel>(JsonConvert.DeserializeObject<List<CategoryModel>>(Preferences.Get("categories_json", "[]")));

                    //Calculate the height of the grid
                    int countItems = list.Count;
                    // A fresh CategoryModel is created only to read fcardHeight, the per-card
                    // height used to size the grid.
                    CategoryModel cardRender = new CategoryModel();
                    // Height is card height times count over two; for example, a card height of
                    // 100 and 6 categories give 300.
                    lv_menuList.HeightRequest = (cardRender.fcardHeight * countItems)/2;

                    lv_menuList.FlowItemsSource = list;
                    lv_menuList.FlowUseAbsoluteLayoutInternally = true;
                    lv_menuList.FlowColumnCount = 3;
                    lv_menuList.FlowRowBackgroundColor = Color.Transparent;
                    lv_menuList.FlowColumnExpand = DLToolkit.Forms.Controls.FlowColumnExpand.None;

                    // Shown only once the list is bound; a failure leaves the label hidden.
                    lbl_menu_label.IsVisible = true;

                }
                catch (Exception)
                {
                    UserDialogs.Instance.Alert("Sorry. A connection to Handy Repair Co could not be made. Check your link and try again");
                }

            }
            else
            {
                UserDialogs.Instance.Alert("Sorry! No Internet Connection");
            }
        }

        /// <summary>
        /// Stores the tapped service's ID and name in Preferences before opening NewJob. The as
        /// cast gives null for an item of any other type, which would throw on the next line.
        /// </summary>
        async void lv_featuredList_FlowItemTapped(object sender, ItemTappedEventArgs e)
        {
            var selectedservices = e.Item as ServicesModel;

            Preferences.Set("curServiceID", selectedservices.ServiceID.ToString());
            Preferences.Set("curServiceName", selectedservices.ServiceName.ToString());

            await Navigation.PushAsync(new NewJob());
        }

        async void lv_menuList_FlowItemTapped(object sender, ItemTappedEventArgs e)
        {

            var selectedItem = e.Item as CategoryModel;

            // The category name is stored upper-cased, matching the "ALL ITEMS" form that
            // cmdFullMenu_Clicked writes.
            Preferences.Set("CatName", selectedItem.category_name.ToUpper());
            Preferences.Set("CatID", selectedItem.ID.ToString());

            await Navigation.PushAsync(new FullMenu());
        }

        async private void cmdFullMenu_Clicked(object sender, EventArgs e)
        {
            // CatID "0" with "ALL ITEMS" is the pair this page sends to FullMenu for the
            // unfiltered view.
            Preferences.Set("CatName", "ALL ITEMS");
            Preferences.Set("CatID", "0");

            await Navigation.PushAsync(new FullMenu());
        }

        /// <summary>
        /// "-" is the default returned when no username is stored, so it sends a logged-out user to
        /// Login and anyone else to ClientProfile.
        /// </summary>
        private void cmdLogin_Clicked(object sender, EventArgs e)
        {
            if (Preferences.Get("username", "-") == "-")
            {
                // The navigation task is not awaited, so the handler returns before the push
                // completes.
                Navigation.PushAsync(new Login("Profile"));
            }
            else
            {
                Navigation.PushAsync(new ClientProfile());
            }

        }

        /// <summary>
        /// Builds the about text and admin contact lines in code and passes them, with a title, to
        /// the AppInfo page.
        /// </summary>
        private void cmdAbout_Clicked(object sender, EventArgs e)
        {
            string about_content = "";
            string about_title = "About Handy Repair Co";

            about_content = "This is the official Mobile App of Handy Repair Co. The App is designed to ease access to a variety building materials and electronics";
            about_content += " in the confort of your home - enabling you enjoy your shopping at ease with Mobile payments. We are located at Eastgate.";

            about_content += "\n\nAdmin Contacts:";
            about_content += "\n\n+256700000001";
            about_content += "\n+256700000002";
            about_content += "\n+256700000003";

            Navigation.PushAsync(new AppInfo(about_title, about_content));
        }

        async private void cmdCategoryIcon_Tapped(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new CategoryList());
        }

        async private void cmdCart_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new Cart());
        }

        /// <summary>
        /// The whole privacy policy is a verbatim string literal, so its line breaks and blank
        /// lines are passed to AppInfo unchanged.
        /// </summary>
        private void cmdPrivacy_Clicked(object sender, EventArgs e)
        {
            string aboutTitle = "PRIVACY POLICY";
            string privacyPolicy = @"Handy Repair Co is a Free app. This SERVICE is provided at no cost and is intended for use as is.

This page is used to inform visitors regarding our policies with the collection, use, and disclosure of Personal Information if anyone decided to use our Service.

If you choose to use our Service, then you agree to the collection and use of information in relation to this policy.The Personal Information that we collect is used for providing and improving the Service.We will not use or share your information with anyone except as described in this Privacy Policy.


The terms used in this Privacy Policy have the same meanings as in our Terms and Conditions, which is accessible at Handy Repair Co unless otherwise defined in this Privacy Policy.


Information Collection and Use

For a better experience, while using our Service, we may require you to provide us with certain personally identifiable information, including but not limited to Phone Contact, Email, Office Location and address. The information that we request will be retained by us and used as described in this privacy policy.

The app does use third party services that may collect information used to identify you.

Link to privacy policy of third party service providers used by the app

Google Play Services

Log Data

We want to inform you that whenever you use our Service, in a case of an error in the app we collect data and information(through third party products) on your phone called Log Data. This Log Data may include information such as your device Internet Protocol(“IP”) address, device name, operating system version, the configuration of the app when utilizing our Service, the time and date of your use of the Service, and other statistics.

Service Providers

We may employ third-party companies and individuals due to the following reasons:

To facilitate our Service;
To provide the Service on our behalf;
To perform Service - related services; or
To assist us in analyzing how our Service is used.

We want to inform users of this Service that these third parties have access to your Personal Information.The reason is to perform the tasks assigned to them on our behalf. However, they are obligated not to disclose or use the information for any other purpose.

Security

 We value your trust in providing us your Personal Information, thus we are striving to use commercially acceptable means of protecting it.But remember that no method of transmission over the internet, or method of electronic storage is 100 % secure and reliable, and we cannot guarantee its absolute security.

Links to Other Sites

This Service may contain links to other sites.If you click on a third - party link, you will be directed to that site.Note that these external sites are not operated by us.Therefore, we strongly advise you to review the Privacy Policy of these websites.We have no control over and assume no responsibility for the content, privacy policies, or practices of any third - party sites or services.

Children’s Privacy

These Services do not address anyone under the age of 13. We do not knowingly collect personally identifiable information from children under 13.In the case we discover that a child under 13 has provided us with personal information, we immediately delete this from our servers.If you are a parent or guardian and you are aware that your child has provided us with personal information, please contact us so that we will be able to do necessary actions.

Changes to This Privacy Policy

We may update our Privacy Policy from time to time.Thus, you are advised to review this page periodically for any changes. We will notify you of any changes by posting the new Privacy Policy on this page.These changes are effective immediately after they are posted on this page.


Contact Us

If you have any questions or suggestions about our Privacy Policy, do not hesitate to contact us. Email: ccare@handyrepair.example |";

            // Same AppInfo page as the about button, filled here with the policy title and text.
            Navigation.PushAsync(new AppInfo(aboutTitle, privacyPolicy));

        }

        /// <summary>
        /// Opens the platform share sheet with a store link chosen by platform.
        /// </summary>
        async private void cmdShare_Clicked(object sender, EventArgs e)
        {

            string website_link = "";

            //Website URL
            if (DeviceInfo.Platform.ToString() == "Android")
            {
                website_link = "https://play.google.com/store/apps/details?id=ixvilix.android";
            }
            else
            {
                website_link = "https://play.apple.com/store/apps/details?id=com.ecomm.ecommerceapp";
            }




            // Share.RequestAsync shows the system share sheet with the link, title and promotional
            // text.
            await Share.RequestAsync(new ShareTextRequest
            {
                Uri = website_link,
                Title = "Share Handy Repair Co App",
                Text = "Download the latest Handy Repair Co Mobile App and experience quality shopping at its best in African innovative products. Order and pay on Mobile."
            });
        }

        async private void cmdWishList_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new WishList());
        }

        /// <summary>
        /// Unlike the other buttons, the currency selector is pushed modally rather than onto the
        /// navigation stack.
        /// </summary>
        async private void cmdCurrencyIcon_Tapped(object sender, EventArgs e)
        {
            await Navigation.PushModalAsync(new CurrencySelector());
        }
    }


}
