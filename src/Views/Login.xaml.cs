/*
 * A login page that sends the typed email and password, plus the stored cart number and cart
 * total, to a web endpoint. On success it saves the username and opens either checkout or the
 * client profile, depending on the reason the page was given. It also offers a confirmed password
 * reset, a link to registration and a Google sign-in whose result message is shown. Both server
 * requests share one HttpClient and run inside a loading dialog that closes when the request ends.
 */
using ECommerceApp.Libraries;
using ECommerceApp.Models;
using ECommerceApp.Views;
using Newtonsoft.Json;
using Plugin.FilePicker;
using Plugin.FilePicker.Abstractions;
using Plugin.GoogleClient;
using Plugin.GoogleClient.Shared;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ECommerceApp.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Login : ContentPage
    {
        IGoogleClientManager _googleService = CrossGoogleClient.Current;
        
        /// <summary>
        /// One client instance is reused by the login POST and the reset GET rather than created
        /// per request.
        /// </summary>
        HttpClient _client = new HttpClient();

        /// <summary>
        /// Only the exact value "Checkout" sends a successful login to CheckOut; any other reason
        /// opens ClientProfile. The constructor always overwrites this default.
        /// </summary>
        public string reason_ = "Checkout";

        public Login (string reason)
		{
			InitializeComponent ();

            reason_ = reason;

        }

        private async void cmdLogin_Clicked(object sender, EventArgs e)
        {
            await LoginProcess();
        }

        protected async Task LoginProcess()
        {
            using (UserDialogs.Instance.Loading("Processing Login..."))
            {


                var current = Connectivity.NetworkAccess;

                // Only full internet access proceeds; states such as ConstrainedInternet, Local or
                // None fall through to the no-connection alert.
                if (current == NetworkAccess.Internet)
                {
                    try
                    {

                        // Each query value is escaped. A null email becomes empty, and unset cart
                        // preferences default to "0", so a user with no cart sends
                        // cartNo=0&carttotal=0.
                        var url = MobileConfig.GetWebAddress() + string.Format("mobile_api.aspx?data=Login&username={0}&cartNo={1}&carttotal={2}", Uri.EscapeDataString(txtEmail.Text ?? ""), Uri.EscapeDataString(Preferences.Get("cartno", "0") ?? ""), Uri.EscapeDataString(Preferences.Get("carttotal", "0") ?? ""));
                        // The password goes in the form-encoded POST body as field pass, not in
                        // the query string.
                        var passwordForm = new FormUrlEncodedContent(new Dictionary<string, string> { { "pass", txtPassword.Text ?? "" } });

                        // A non-success status throws here and lands in the catch, so it shows the
                        // same connection alert as a network failure.
                        string result = await (await _client.PostAsync(url, passwordForm)).EnsureSuccessStatusCode().Content.ReadAsStringAsync();

                        // Only the exact body "Denied" counts as rejection; any other response is
                        // treated as a successful login.
                        if (result == "Denied")
                        {
                            UserDialogs.Instance.Alert("Access Denied. Check Email and Password.");
                            return;
                        }

                        // The username is stored only after the server has accepted the
                        // credentials.
                        Preferences.Set("username", txtEmail.Text);

                        if (reason_ == "Checkout")
                        {
                            await Navigation.PushAsync(new CheckOut());
                        }
                        else
                        {
                            await Navigation.PushAsync(new ClientProfile());
                        }

                        // The toast appears after the new page has been pushed.
                        UserDialogs.Instance.Toast("Access Granted");


                    }
                    catch (Exception exc)
                    {
                        UserDialogs.Instance.Alert("Sorry. A connection to Northwind Repairs could not be made. Check your link and try again");

                    }
                }
                else
                {
                    UserDialogs.Instance.Alert("Sorry! No Internet Connection");
                }
            };
        }

        protected async Task ResetProcess()
        {
            using (UserDialogs.Instance.Loading("Processing Password Reset..."))
            {


                var current = Connectivity.NetworkAccess;

                if (current == NetworkAccess.Internet)
                {
                    try
                    {

                        // The reset uses whatever email is currently typed in the email field.
                        var url = MobileConfig.GetWebAddress() + string.Format("mobile_api.aspx?data=ResetPassword&username={0}", Uri.EscapeDataString(txtEmail.Text ?? ""));

                        string result = await _client.GetStringAsync(url);

                        // Any response containing "Error" is shown as a blocking alert; any other
                        // text is shown as a brief toast.
                        if (result.Contains("Error"))
                        {
                            UserDialogs.Instance.Alert(result);
                            return;

                        }

                        UserDialogs.Instance.Toast(result);


                    }
                    catch (Exception exc)
                    {
                        UserDialogs.Instance.Alert("Sorry. A connection to Northwind Repairs could not be made. Check your link and try again");

                    }
                }
                else
                {
                    UserDialogs.Instance.Alert("Sorry! No Internet Connection");
                }
            };
        }

        private async void cmdGoogle_Tapped(object sender, EventArgs e)
        {
            try
            {
                // The returned message is displayed whether sign-in succeeded or not; no
                // navigation or stored preference follows.
                var googleUser = await CrossGoogleClient.Current.LoginAsync();

                UserDialogs.Instance.Alert(googleUser.Message);

            }
            catch (Exception exc)
            {
                UserDialogs.Instance.Alert(exc.Message);
            }
        }

        private async void cmdRegister_Tapped(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new Register());
        }

        private async void cmdReset_Tapped(object sender, EventArgs e)
        {
            // ResetProcess runs only when the user picks YES; NO leaves the page unchanged.
            if (await UserDialogs.Instance.ConfirmAsync("Do you want to reset your account password?", "Password Reset", "YES", "NO"))
            {
                await ResetProcess();
            }
            
        }
    }
}
