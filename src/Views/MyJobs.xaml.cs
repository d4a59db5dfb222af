/*
 * Lists the signed-in user's tech jobs in a single-column flow list. Each time the page appears,
 * it fetches the job list as JSON under a loading dialog and stores it in preferences. It then
 * reads the stored copy back, deserializes it and binds it newest-first. If the device is offline
 * or the fetch fails, it shows the last stored list instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using ECommerceApp.Libraries;
using ECommerceApp.Models;
using Newtonsoft.Json;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Xamarin.Forms.Xaml;

namespace ECommerceApp.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MyJobs : ContentPage
    {
        System.Net.Http.HttpClient _client = new System.Net.Http.HttpClient();

        public MyJobs()
        {
            InitializeComponent();
        }

        protected override async void OnAppearing()
        {
            // Disposing the dialog when the using block ends hides the spinner only after the
            // refresh has finished.
            using (var dialog = UserDialogs.Instance.Loading("Loading Tech Jobs...")) { await RefreshJobs(); }
            base.OnAppearing();
        }

        protected async Task RefreshJobs()
        {
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                try
                {
                    // The client id comes from the stored "username" preference and is "0" when
                    // none is stored.
                    string myJobsReq = MobileConfig.TechLink + string.Format("?data=MyJobs&clientid={0}", Preferences.Get("username", "0"));
                    var myJobs_Data = await _client.GetStringAsync(myJobsReq);
                    // Storing the raw response lets later loads without a connection still show
                    // this list.
                    Preferences.Set("jobs_json", myJobs_Data);
                }
                catch (Exception)
                {
                    UserDialogs.Instance.Alert("Sorry. A connection to Handyline Services could not be made. Check your link and try again");
                }

            }
            else
            {
                UserDialogs.Instance.Alert("Sorry! No Internet Connection");
            }
            try
            {
                // With nothing stored this reads "[]" and gives an empty list. Malformed JSON
                // throws and ends in the toast below.
                var jobsData = JsonConvert.DeserializeObject<List<TechJobModel>>(Preferences.Get("jobs_json", "[]"));
                List<TechJobModel> myJobs = new List<TechJobModel>(jobsData);
                // Highest ID first. For example, IDs 3, 7, 5 are shown as 7, 5, 3.
                lv_menuList.FlowItemsSource = myJobs.OrderByDescending(x => x.ID).ToList();
                lv_menuList.FlowUseAbsoluteLayoutInternally = true; 
                lv_menuList.FlowColumnCount = 1;
                lv_menuList.FlowRowBackgroundColor = Color.Transparent;
                lv_menuList.FlowColumnExpand = DLToolkit.Forms.Controls.FlowColumnExpand.Proportional;

            }
            catch (Exception)
            {

                UserDialogs.Instance.Toast("Sorry. You have no Tech jobs yet");

            }

        }

    }
}
