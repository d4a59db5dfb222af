/*
 * Lets the user file a service job request against a service area. When the page appears, a
 * loading dialog stays up while the service-area list is fetched from MobileConfig.TechLink and
 * cached as JSON in Preferences. The destination picker is then always filled from that cache, so
 * earlier saved data is used when offline or when the fetch fails. Submitting sends one GET
 * request carrying the stored username, the selected area's Sno, the escaped description and the
 * stored service ID, then shows the server's reply as a toast.
 */
using ECommerceApp.Libraries;
using ECommerceApp.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ECommerceApp.Views
{
    // Learn more about making custom code visible in the Xamarin.Forms previewer
    // by visiting https://aka.ms/xamarinforms-previewer
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewJob : ContentPage
    {
        public NewJob()
        {
            InitializeComponent();

            // Shows the stored service name, or "None" when that key has never been saved.
            txtJobType.Text = Preferences.Get("curServiceName", "None");
        }


        /// <summary>
        /// One client instance serves both the area fetch and the job submission.
        /// </summary>
        HttpClient _client = new HttpClient();
        private async void cmdSubmit_Clicked(object sender, EventArgs e)
        {
            // The loading dialog is disposed when SubmitJob finishes, including after errors,
            // because SubmitJob catches its own exceptions.
            using (Acr.UserDialogs.UserDialogs.Instance.Loading("Submitting Job..."))
            {
                await SubmitJob();
            }
        }

        protected async Task GetRegionData()
        {
            try
            {
                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    try
                    {
                        string linkline = MobileConfig.TechLink + string.Format("?data=ServiceAreas");
                        // The cache is overwritten only after a successful download, so a failed
                        // request keeps the previous list.
                        Preferences.Set("servicearea_json", await _client.GetStringAsync(linkline));
                    }
                    catch (Exception f)
                    {
                        Acr.UserDialogs.UserDialogs.Instance.Alert("Sorry. A problem occured. Check your link and try again");
                    }

                }
                else
                {
                    Acr.UserDialogs.UserDialogs.Instance.Alert("Caution! No Internet! Saved Data will be used");
                }

                // Reads the cache even after a failed fetch; with nothing saved, "[]" yields an
                // empty list.
                List<ServiceAreaModel> serviceAreas = new List<ServiceAreaModel>(JsonConvert.DeserializeObject<List<ServiceAreaModel>>(Preferences.Get("servicearea_json", "[]")));
                txtDestination.ItemsSource = serviceAreas;
                txtDestination.SelectedIndex = 0;

            }
            catch (Exception r)
            {
                Acr.UserDialogs.UserDialogs.Instance.Alert("Sorry. The service areas could not be read. Check your link and try again");
            }
        }

        protected override async void OnAppearing()
        {
            using (Acr.UserDialogs.UserDialogs.Instance.Loading("Loading..."))
            {
                // The area list is loaded before the base handler runs.
                await GetRegionData();
            }
            base.OnAppearing();
        }

        protected async Task SubmitJob()
        {
            try
            {                
                
                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    try
                    {
                        ServiceAreaModel serviceArea = txtDestination.SelectedItem as ServiceAreaModel;
                        // With no area selected, no request is sent.
                        if (serviceArea == null)
                        {
                            Acr.UserDialogs.UserDialogs.Instance.Alert("You MUST select a location first");
                            return;
                        }
                        // Only the description is escaped, for example "fix & paint" becomes
                        // "fix%20%26%20paint" so the ampersand cannot split the query; a null
                        // description is sent as empty, and missing username or service ID fall
                        // back to "-" and "0".
                        string linkline = MobileConfig.TechLink + string.Format("?data=ServiceRequest&clientid={0}&job_region={1}&job_details={2}&serviceID={3}", Preferences.Get("username", "-"), serviceArea.Sno, Uri.EscapeDataString(txtJobDescription.Text ?? ""), Preferences.Get("curServiceID","0"));
                        string response = await _client.GetStringAsync(linkline);
                        // The raw response text is shown unchanged.
                        Acr.UserDialogs.UserDialogs.Instance.Toast(response);
                    }
                    catch (Exception k)
                    {
                        Acr.UserDialogs.UserDialogs.Instance.Alert("Sorry. A problem occurred during submission. [" + k.Message + "]");
                        return;
                    }
                }
                else
                {
                    Acr.UserDialogs.UserDialogs.Instance.Alert("Sorry! No Internet Connection");
                }
            }
            catch (Exception k)
            {
            }
        }

        
    }
}
