/*
 * Shows the signed-in client's profile and a one-column menu, and handles the menu's actions. Each
 * time the page appears or is pulled to refresh, GetClientData fetches the profile JSON for the
 * stored username and caches it in Preferences. It then copies single fields into their own
 * Preferences keys, and DisplayProfile reads those keys back into the labels, the photo and the
 * menu. Menu taps are routed by item name to other pages, the terms text, a logout confirmation,
 * or a two-step password change. The password change runs PasswordCheck and then PasswordChange
 * against the same server endpoint.
 */
using ECommerceApp.Libraries;
using ECommerceApp.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ECommerceApp.Views
{

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ClientProfile : ContentPage
    {

        /// <summary>
        /// One client per page instance, shared by the profile GET and both password POSTs.
        /// </summary>
        HttpClient _client = new HttpClient();
        public ClientProfile()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Runs on every appearance, not just the first. Fetching must finish before
        /// DisplayProfile, because the labels read the Preferences keys that GetClientData writes.
        /// </summary>
        protected async override void OnAppearing()
        {
            // The loading indicator stays up until both steps return, and disposing it hides it.
            using (Acr.UserDialogs.UserDialogs.Instance.Loading("Loading..."))
            {
                await GetClientData();
                DisplayProfile();
            }

            base.OnAppearing();
        }


        /// <summary>
        /// Dispatches on the tapped item's display text, so renaming a menu entry in DisplayProfile
        /// changes which branch runs. Only the first test is an exact match; the others are
        /// substring tests checked in order. For example, "Change Password" reaches the last branch
        /// only because no earlier key appears in it.
        /// </summary>
        private async void lv_menuList_FlowItemTapped(object sender, ItemTappedEventArgs e)
        {
            MenuItemModel selItem = (MenuItemModel)e.Item;

            // Exact comparison, so this branch needs the menu text to be exactly "My Shop Orders".
            if (selItem.ItemName == "My Shop Orders")
            {
                await Navigation.PushAsync(new MyOrders());
            }

            else if (selItem.ItemName.Contains("Terms"))
            {

                ShowTerms();
            }

            else if (selItem.ItemName.Contains("Wish"))
            {
                await Navigation.PushAsync(new WishList());
            }

            else if (selItem.ItemName.Contains("Logout"))
            {
                // ConfirmAsync returns true only for the "Yes" button.
                bool confirm = await Acr.UserDialogs.UserDialogs.Instance.ConfirmAsync("Do you want to logout?",
                                                                                       "Logout",
                                                                                       "Yes",
                                                                                       "Cancel");
                if (confirm)
                {
                    // Logging out overwrites the stored username with "-", the same default this
                    // page uses when the key is missing. Popping to the root then leaves this
                    // page.
                    Preferences.Set("username", "-");
                    await Navigation.PopToRootAsync();
                }
            }
            else if (selItem.ItemName.Contains("My Tech Jobs"))
            {
                await Navigation.PushAsync(new Views.MyJobs());
            }

            else if (selItem.ItemName.Contains("Change"))
            {
                // DisplayPromptAsync returns null when Cancel is pressed, while OK with an empty
                // box returns an empty string. Only null ends the flow here.
                string currpass = await DisplayPromptAsync("Password Change",
                                                           "Enter your current password...",
                                                           "OK",
                                                           "Cancel",
                                                           "",
                                                           -1,
                                                           Keyboard.Default,
                                                            "");

                if (currpass == null)
                {
                    return;
                }

                // PasswordCheck also asks for the new password and calls PasswordChange itself, so
                // the whole change happens inside this await.
                await PasswordCheck(currpass);

            }

        }

        /// <summary>
        /// Posts the entered current password for the stored username. Unless the server answers
        /// exactly "Denied", it prompts for a new password and passes it to PasswordChange. With no
        /// internet access, nothing is sent.
        /// </summary>
        protected async System.Threading.Tasks.Task PasswordCheck(string CurrPass)
        {
            using (Acr.UserDialogs.UserDialogs.Instance.Loading("Verifying Current Password..."))
            {
                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    try
                    {
                        // The username goes in the query string, escaped so characters such as
                        // spaces or '&' cannot break the URL. The password travels in the form
                        // body instead.
                        string DataString = MobileConfig.GetWebAddress() +
                            String.Format("mobile_api.aspx?data=PasswordCheck&username={0}",
                             Uri.EscapeDataString(Preferences.Get("username", "-")));
                        // Sent as the form field "pass"; a null argument is posted as an empty
                        // value.
                        var passwordForm = new FormUrlEncodedContent(new Dictionary<string, string> { { "pass", CurrPass ?? "" } });

                        // EnsureSuccessStatusCode throws on a non-2xx status, so an HTTP error
                        // lands in the catch below and shows the same message as a network
                        // failure.
                        string response = await (await _client.PostAsync(DataString, passwordForm)).EnsureSuccessStatusCode().Content.ReadAsStringAsync();
                        
                        // Only this exact string counts as a refusal. Any other body, including an
                        // empty one, is taken as a correct password.
                        if (response == "Denied")
                        {
                            Acr.UserDialogs.UserDialogs.Instance.Alert("Access Denied. Check Email and Password.");
                            return;
                        }

                        else
                        {
                            string newpass = await DisplayPromptAsync("Password Change",
                                                          "Enter a new password...",
                                                          "OK",
                                                          "Cancel",
                                                          "",
                                                          -1,
                                                          Keyboard.Default,
                                                           "");

                            // A cancelled second prompt stops without contacting the server.
                            if (newpass == null)
                            {
                                return;
                            }

                            await PasswordChange(newpass);
                        }
                    }

                    catch (Exception)
                    {
                        Acr.UserDialogs.UserDialogs.Instance.Alert("Sorry. A connection to Brightway Hardware could not be made. Check your" +
                       " link and try again");
                    }
                }

                else
                {
                    Acr.UserDialogs.UserDialogs.Instance.Alert("Sorry! No Internet Connection");
                }
            }
        }

        /// <summary>
        /// Posts the new password for the stored username and shows the server's reply text as a
        /// toast, whatever it says. HTTP errors and network failures both end in the catch alert.
        /// </summary>
        protected async System.Threading.Tasks.Task PasswordChange(string newPass)
        {
            using (Acr.UserDialogs.UserDialogs.Instance.Loading("Updating Password..."))
            {
                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    try
                    {
                        string DataString = MobileConfig.GetWebAddress() +
                            String.Format("mobile_api.aspx?data=PasswordChange&username={0}",
                             Uri.EscapeDataString(Preferences.Get("username", "-")));
                        var passwordForm = new FormUrlEncodedContent(new Dictionary<string, string> { { "pass", newPass ?? "" } });

                        // The server's reply is not parsed or checked, so success and failure
                        // messages alike come from the response body.
                        string response = await (await _client.PostAsync(DataString, passwordForm)).EnsureSuccessStatusCode().Content.ReadAsStringAsync();
                        Acr.UserDialogs.UserDialogs.Instance.Toast(response);

                        return;
                    }

                    catch (Exception)
                    {
                        Acr.UserDialogs.UserDialogs.Instance.Alert("Sorry. A connection to Brightway Hardware could not be made. Check your" +
                       " link and try again");
                    }
                }

                else
                {
                    Acr.UserDialogs.UserDialogs.Instance.Alert("Sorry! No Internet Connection");
                }
            }
        }



        /// <summary>
        /// Refreshes the cached profile JSON when online and falls back to the last cached copy
        /// when offline. It then spreads the first client record's fields into separate Preferences
        /// keys. Network errors only skip the refresh, while any failure in parsing or copying is
        /// reported by the outer catch.
        /// </summary>
        protected async System.Threading.Tasks.Task GetClientData()
        {
            // The outer try covers deserialising and copying the cached JSON. The inner try covers
            // only the download.
            try
            {
                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    try
                    {
                        string DataString = MobileConfig.GetWebAddress() +
                            String.Format("mobile_api.aspx?data=ClientProfile&username={0}",
                            Uri.EscapeDataString(Preferences.Get("username", "-")));
                        // Only a successful download replaces the cache. After a failure the older
                        // cached JSON is still used below.
                        string ClientData = await _client.GetStringAsync(DataString);
                        Preferences.Set("clientdata_json", ClientData);
                    }

                    catch (Exception)
                    {
                        Acr.UserDialogs.UserDialogs.Instance.Alert("Sorry. A connection to Brightway Hardware could not be made. Check your" +
                        " link and try again");
                    }

                }

                else
                {
                    Acr.UserDialogs.UserDialogs.Instance.Alert("Caution! No Internet! Saved Data will be used");
                }


                // With nothing ever cached, the default "[]" deserialises to an empty list. The
                // loop then sets nothing, and the labels show their "-" defaults or any earlier
                // values.
                var jsonClientList = Preferences.Get("clientdata_json", "[]");
                // The response is expected to be a JSON array of ClientModel objects. A literal
                // "null" makes DeserializeObject return null, and the List constructor then
                // throws, which the outer catch reports.
                List<ClientModel> clientinfo = new List<ClientModel>(JsonConvert.DeserializeObject<IEnumerable<ClientModel>>(jsonClientList));

               

                // Every element overwrites the same keys, so with several records the last one's
                // values remain.
                foreach (var client in clientinfo)
                {
                    Preferences.Set("client_name", client.user_fullnames);
                    Preferences.Set("client_email", client.user_name);
                    Preferences.Set("client_photo", client.photo);
                    Preferences.Set("client_phone", client.user_contacts);
                    // Stored as text with the full month name, a comma and the four-digit year, so
                    // the page never needs to parse it back into a date.
                    Preferences.Set("client_date", client.date_created.ToString("MMMM, yyyy"));
                }

            }

            catch (Exception)
            {
                Acr.UserDialogs.UserDialogs.Instance.Alert("Sorry. Your profile could not be read. Check your link and try again");
            }
        }

        /// <summary>
        /// Reads only from Preferences, never from the network, so it shows whatever GetClientData
        /// last stored. The menu is rebuilt on every call.
        /// </summary>
        private void DisplayProfile()
        {
            // ToUpper here uses the current culture's casing rules.
            this.lbl_usernames.Text = Preferences.Get("client_name","-").ToUpper();
            this.lbl_emails.Text = "Email: " + Preferences.Get("client_email", "-");
            this.lbl_phone.Text = "Phone: " + Preferences.Get("client_phone", "-");
            this.lbl_date_created.Text = "Created: " + Preferences.Get("client_date", "-");
            // The photo URL is the configured base link with the stored photo value appended.
            // Without a stored photo, "-" is appended instead.
            this.img_photo.Source = ImageSource.FromUri(new Uri(MobileConfig.UserPhotoLink + Preferences.Get("client_photo", "-")));

            // These texts must stay in step with the name tests in lv_menuList_FlowItemTapped,
            // which match on them.
            this.lv_menuList.FlowItemsSource = new List<MenuItemModel>()
            {
                new MenuItemModel("icon_password.png", "Change Password","-"),
                new MenuItemModel("icon_orders.png", "My Shop Orders","-"),
                new MenuItemModel("icon_techjobs.png", "My Tech Jobs","-"),
                new MenuItemModel("icon_wishlist.png", "Wishlist","-"),
                new MenuItemModel("icon_terms.png", "Terms & Conditions","-"),
                new MenuItemModel("icon_logout.png", "Logout","-")
            };

            // One column that expands both ways makes the flow list behave as a plain vertical
            // list with a transparent row background.
            this.lv_menuList.FlowUseAbsoluteLayoutInternally = true;
            this.lv_menuList.FlowColumnCount = 1;
            this.lv_menuList.FlowRowBackgroundColor = Color.Transparent;
            this.lv_menuList.FlowColumnExpand = DLToolkit.Forms.Controls.FlowColumnExpand.Both;
        }

        private void cmdEditProfile_Clicked(object sender, EventArgs e)
        {
            // Opens the photo upload page modally, without awaiting the navigation.
            Navigation.PushModalAsync(new PhotoUpload());
        }

        private void cmdAbout_Clicked(object sender, EventArgs e)
        {
            string title = "About Brightway Hardware";
            string message = "This is the official Mobile App of Brightway Hardware. The App is designed to ease access to a variety building materials, electricals and electronics in the confort of your home - enabling you enjoy your shopping at ease with Mobile payments. We are located at Riverside." +
                            "\n\nAdmin Contacts:\n\n+10000000001\n+10000000002\n+10000000003";
            // Reuses the generic AppInfo page, which takes a title and a body text.
            Navigation.PushAsync(new AppInfo(title, message));
        }

        private void cmdTerms_Clicked(object sender, EventArgs e)
        {
            // Shares the same text as the terms menu item through ShowTerms.
            ShowTerms();

        }

        /// <summary>
        /// Shows the fixed privacy policy text on an AppInfo page. Both the button and the menu
        /// item open it.
        /// </summary>
        void ShowTerms()
        {
            string title = "PRIVACY POLICY";
            string message = "Brightway Hardware is a Free app. This SERVICE is provided at no cost and is intended for use as is.\r\n\r\nThis page is used to inform visitors regarding our policies with the collection, use, and disclosure of Personal Information if anyone decided to use our Service.\r\n\r\nIf you choose to use our Service, then you agree to the collection and use of information in relation to this policy.The Personal Information that we collect is used for providing and improving the Service.We will not use or share your information with anyone except as described in this Privacy Policy.\r\n\r\n\r\nThe terms used in this Privacy Policy have the same meanings as in our Terms and Conditions, which is accessible at Brightway Hardware unless otherwise defined in this Privacy Policy.\r\n\r\n\r\nInformation Collection and Use\r\n\r\nFor a better experience, while using our Service, we may require you to provide us with certain personally identifiable information, including but not limited to Phone Contact, Email, Office Location and address. The information that we request will be retained by us and used as described in this privacy policy.\r\n\r\nThe app does use third party services that may collect information used to identify you.\r\n\r\nLink to privacy policy of third party service providers used by the app\r\n\r\nGoogle Play Services\r\n\r\nLog Data\r\n\r\nWe want to inform you that whenever you use our Service, in a case of an error in the app we collect data and information(through third party products) on your phone called Log Data. This Log Data may include information such as your device Internet Protocol(“IP”) address, device name, operating system version, the configuration of the app when utilizing our Service, the time and date of your use of the Service, and other statistics.\r\n\r\nService Providers\r\n\r\nWe may employ third-party companies and individuals due to the following reasons:\r\n\r\nTo facilitate our Service;\nTo provide the Service on our behalf;\nTo perform Service - related services; or\nTo assist us in analyzing how our Service is used.\n\nWe want to inform users of this Service that these third parties have access to your Personal Information.The reason is to perform the tasks assigned to them on our behalf. However, they are obligated not to disclose or use the information for any other purpose.\n\nSecurity\n\n We value your trust in providing us your Personal Information, thus we are striving to use commercially acceptable means of protecting it.But remember that no method of transmission over the internet, or method of electronic storage is 100 % secure and reliable, and we cannot guarantee its absolute security.\n\nLinks to Other Sites\n\nThis Service may contain links to other sites.If you click on a third - party link, you will be directed to that site.Note that these external sites are not operated by us.Therefore, we strongly advise you to review the Privacy Policy of these websites.We have no control over and assume no responsibility for the content, privacy policies, or practices of any third - party sites or services.\n\nChildren’s Privacy\n\nThese Services do not address anyone under the age of 13. We do not knowingly collect personally identifiable information from children under 13.In the case we discover that a child under 13 has provided us with personal information, we immediately delete this from our servers.If you are a parent or guardian and you are aware that your child has provided us with personal information, please contact us so that we will be able to do necessary actions.\r\n\nChanges to This Privacy Policy\r\n\r\nWe may update our Privacy Policy from time to time.Thus, you are advised to review this page periodically for any changes. We will notify you of any changes by posting the new Privacy Policy on this page.These changes are effective immediately after they are posted on this page.\r\n\r\n\r\nContact Us\r\n\r\nIf you have any questions or suggestions about our Privacy Policy, do not hesitate to contact us.\n+10000000001\n+10000000002\n+10000000003";
            Navigation.PushAsync(new AppInfo(title, message));
        }

        /// <summary>
        /// Pull-to-refresh handler. It repeats the OnAppearing sequence and then clears
        /// IsRefreshing. Without that, the list's refresh spinner would stay visible after the data
        /// reloads.
        /// </summary>
        private async void lv_menuList_Refreshing(object sender, EventArgs e)
        {          
            using (Acr.UserDialogs.UserDialogs.Instance.Loading("Loading..."))
            {
                await GetClientData();
                DisplayProfile();
                // Set inside the using block, so the spinner stops before the loading indicator is
                // disposed.
                this.lv_menuList.IsRefreshing = false;
            }
        }
    }
}
