/*
 * Registration page code-behind: the register button sends the form to a web API, and a Google tap
 * starts a plugin sign-in. A registration request puts email, phone, city, address and full name
 * in the query string and the password in a form-encoded POST body. The server's text reply
 * decides the outcome: a reply containing "Created" is toasted and the page is popped, and any
 * other reply is shown as an alert. One HttpClient field serves every attempt.
 */
using ECommerceApp.Libraries;
using Plugin.GoogleClient;
using Plugin.GoogleClient.Shared;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ECommerceApp.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Register : ContentPage
    {
        public Register()
        {
            InitializeComponent();
        }

        async void cmdLogin_Clicked(object sender, EventArgs e)
        {
            await RegisterProcess();
        }
        protected async Task RegisterProcess()
        {
            // The using block closes the loading indicator however the method exits, including
            // after an alert or a caught exception.
            using (Acr.UserDialogs.UserDialogs.Instance.Loading("Processing Registration..."))
            {
                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    try
                    {
                        // EscapeDataString keeps spaces or & in a field from breaking the query
                        // string, and a null field is sent as an empty value.
                        string Address = MobileConfig.GetWebAddress() + string.Format("mobile_api.aspx?data=CreateAccount&user_email={0}&user_phone={1}&city={2}&user_address={3}&user_names={4}", Uri.EscapeDataString(txtEmail.Text ?? string.Empty), Uri.EscapeDataString(txtPhone.Text ?? string.Empty), Uri.EscapeDataString(txtCity.Text ?? string.Empty), Uri.EscapeDataString(txtAddress.Text ?? string.Empty), Uri.EscapeDataString(txtFullName.Text ?? string.Empty));
                        // The password is sent in the body rather than in the URL.
                        var passwordForm = new FormUrlEncodedContent(new Dictionary<string, string> { { "user_password", txtPassword.Text ?? string.Empty } });

                        // A non-success status throws here and falls into the catch below, so it
                        // shows the generic connection alert.
                        var result = await (await _client.PostAsync(Address, passwordForm)).EnsureSuccessStatusCode().Content.ReadAsStringAsync();
                        // Success is judged by a substring of the reply text, not by status code.
                        if (result.Contains("Created"))
                        {
                            Acr.UserDialogs.UserDialogs.Instance.Toast(result);
                            await Navigation.PopAsync();
                        }
                        else
                        {
                            Acr.UserDialogs.UserDialogs.Instance.Alert(result);
                        }
                    }
                    catch (Exception)
                    {
                        Acr.UserDialogs.UserDialogs.Instance.Alert("Sorry. A connection to Premium Quick Fix could not be made. Check your link and try again");
                    }
                }
                else
                {
                    Acr.UserDialogs.UserDialogs.Instance.Alert("Sorry! No Internet Connection");
                }
            }
        }
        IGoogleClientManager _googleService = CrossGoogleClient.Current;
        HttpClient _client = new HttpClient();

        async void cmdGoogle_Tapped(object sender, EventArgs e)
        {
            try
            {
                // The reply message is shown whether or not sign-in succeeded, and a thrown
                // exception shows its own message instead.
                var response = await CrossGoogleClient.Current.LoginAsync();
                
                Acr.UserDialogs.UserDialogs.Instance.Alert(response.Message);
            }
            catch(Exception err)
            {
                Acr.UserDialogs.UserDialogs.Instance.Alert(err.Message);
            }
        }
    }
}
