/*
 * Lets a signed-in client rate and review a product. When the page appears it fetches the client's
 * profile from the web API and caches the raw JSON in Preferences, falling back to that cache when
 * offline. It then copies the profile fields into separate preference keys. Tapping the rating
 * image steps the star count down in a cycle. Submitting sends the product ID, comment, client
 * name and star count as a query string, then closes the modal page.
 */
using ECommerceApp.Libraries;
using ECommerceApp.Models;
using Newtonsoft.Json;
using System;
using System.Net.Http;
using Xamarin.Essentials;

using Acr.UserDialogs;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ECommerceApp.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewReview : ContentPage
    {
        /// <summary>
        /// One client instance is reused for both the profile request and the review submission.
        /// </summary>
        HttpClient _client = new HttpClient();
        public NewReview()
        {
            InitializeComponent();
        }

        protected async System.Threading.Tasks.Task GetClientData()
        {
            try
            {
                var current = Connectivity.NetworkAccess;
                if (current == NetworkAccess.Internet)
                {
                    try
                    {
                        string strAddr = MobileConfig.GetWebAddress() + "mobile_api.aspx?data=ClientProfile&username=" + Preferences.Get("username", "-");

                        // The response is stored before parsing so that a later offline visit can
                        // reuse it.
                        Preferences.Set("clientdata_json", await _client.GetStringAsync(strAddr));
                    }
                    catch (Exception)
                    {
                        UserDialogs.Instance.Alert("Sorry. A connection to Contoso Market could not be made. Check your link and try again");
                    }
                }
                else
                {
                    UserDialogs.Instance.Alert("Caution! No Internet! Saved Data will be used");
                }

                // With no saved response, the "[]" default gives an empty list, so no client keys
                // are written and any earlier values stay.
                var jsonClientList = Preferences.Get("clientdata_json", "[]");
                var clientList = new List<ClientModel>(JsonConvert.DeserializeObject<List<ClientModel>>(jsonClientList));

                // Every item writes to the same keys, so when there are several records the last
                // one wins.
                foreach (var item in clientList)
                {
                    Preferences.Set("client_name", item.user_fullnames);
                    Preferences.Set("client_email", item.user_name);
                    Preferences.Set("client_photo", item.photo);
                    Preferences.Set("client_phone", item.user_contacts);
                    Preferences.Set("client_date", item.date_created.ToString("MMMM, yyyy"));
                }

            }
            catch (Exception)
            {
                UserDialogs.Instance.Alert("Sorry. Your details could not be read. Check your link and try again");
            }
        }

        protected override async void OnAppearing()
        {
            // The loading overlay is disposed once the fetch finishes, whether or not it
            // succeeded.
            using (UserDialogs.Instance.Loading("Loading..."))
            {
                await GetClientData();
            }
            base.OnAppearing();
        }

        private async void cmdSubmit_Clicked(object sender, EventArgs e)
        {
            using (UserDialogs.Instance.Loading("Submitting Review..."))
            {
                await SubmitComment();
            }
        }

        private void txtRating_Tapped(object sender, EventArgs e)
        {
            // Reads the single character at index 10 of the image source's string form as the
            // current star count, so the images must keep the "starN.png" naming.
            int currentrating = int.Parse(img_rating.Source.ToString().Substring(10, 1));
            currentrating--;

            // Stepping down from 1 gives 0, which wraps back to five stars. No later check matches
            // 0, so the method ends there, and the cycle runs 5, 4, 3, 2, 1, 5.
            if (currentrating == 0)
            {
                img_rating.Source = "star5.png";
            }

            if (currentrating == 4)
            {
                img_rating.Source = "star4.png";
                return;
            }
            if (currentrating == 3)
            {
                img_rating.Source = "star3.png";
                return;
            }
            if (currentrating == 2)
            {
                img_rating.Source = "star2.png";
                return;
            }
            if (currentrating == 1)
            {
                img_rating.Source = "star1.png";
                return;
            }
        }

        protected async System.Threading.Tasks.Task SubmitComment()
        {
            try
            {
                var current = Connectivity.NetworkAccess;
                if (current == NetworkAccess.Internet)
                {
                    try
                    {
                        // The comment is escaped so that spaces and symbols survive in the query
                        // string. The rating is the same index-10 digit that txtRating_Tapped
                        // reads.
                        string strAddr = MobileConfig.GetWebAddress() + "mobile_api.aspx?data=AddComment&prodID=" + Preferences.Get("curProdID", "0")
                            + "&comments=" + Uri.EscapeDataString(txtComments.Text ?? "") + "&username=" + Preferences.Get("client_name", "-") + "&rating=" + img_rating.Source.ToString().Substring(10, 1);

                        string response = await _client.GetStringAsync(strAddr);

                        // The server's reply is shown as it is, and the modal page is then closed
                        // whatever the reply says.
                        UserDialogs.Instance.Toast(response);
                        
                        await Navigation.PopModalAsync();
                    }
                    catch (Exception)
                    {
                        UserDialogs.Instance.Alert("Sorry. A connection to Contoso Market could not be made. Check your link and try again");

                    }
                }
                else
                {
                    // Unlike the profile fetch, there is no cached fallback here, so the review is
                    // not kept.
                    UserDialogs.Instance.Alert("Sorry! No Internet Connection");
                }
            }
            catch (Exception)
            {
            }
        }

    }
}
