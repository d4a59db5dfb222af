/*
 * Lets the user pick a display currency from a one-column list and stores its code and exchange
 * rate in Preferences. Tapping an item takes the first three characters of its label as the code,
 * downloads the latest rates with UGX as base on a background thread, and saves the matching rate.
 * A loading dialog covers the wait and a toast follows; errors and lack of internet show an alert
 * instead.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Threading.Tasks;
using Acr.UserDialogs;
using DLToolkit.Forms.Controls;
using ECommerceApp.Models;
using Newtonsoft.Json.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace ECommerceApp.Views {
    public partial class CurrencySelector : ContentPage {
        public CurrencySelector() {
            InitializeComponent();
            // Each label starts with its three-letter code, which the tap handler slices off, so
            // new entries must keep that format.
            lv_currencyList.FlowItemsSource = new List<MenuItemModel>() {
                new MenuItemModel("flag_us.jpg", "USD - Dollar", "-"),
                new MenuItemModel("sa_flag.jpg", "ZAR - Rand", "-"),
                new MenuItemModel("british_flag.jpg", "GBP - Sterling Pound", "-"),
                new MenuItemModel("indian_flag.jpg", "INR - Ruppee", "-"),
                new MenuItemModel("eu_flag.jpg", "EUR - Euro", "-")
            };
            lv_currencyList.FlowUseAbsoluteLayoutInternally = true;
            lv_currencyList.FlowColumnCount = 1;
            lv_currencyList.FlowRowBackgroundColor = Color.Transparent;
            lv_currencyList.FlowColumnExpand = FlowColumnExpand.Proportional;
        }

        private async void lv_currencyList_FlowItemTapped(object sender, ItemTappedEventArgs e) {
            MenuItemModel curr = (MenuItemModel)e.Item;
            using (UserDialogs.Instance.Loading("Updating Currency...")) {
                // For "USD - Dollar" this passes "USD".
                await CurrencyInitialiser(curr.ItemName.Substring(0, 3));
                UserDialogs.Instance.Toast("Currency Changed to " + curr.ItemName);
            }
        }

        private void cmdClose_Clicked(object sender, EventArgs e) {
            Navigation.PopModalAsync();
        }

        protected async Task CurrencyInitialiser(string curr) {
            curr = curr.ToUpper();
            if (Connectivity.NetworkAccess == NetworkAccess.Internet) {
                try {
                    await Task.Run(() => {
                        using (WebClient c = new WebClient()) {
                            // A code absent from rates yields an empty string here, so the parse
                            // below throws and lands in the catch.
                            string rate = Convert.ToString(JObject.Parse(c.DownloadString(Libraries.MobileConfig.RateLink + "latest?base=UGX"))["rates"][curr], CultureInfo.InvariantCulture);
                            Preferences.Set("Currency", curr.ToUpper());
                            // Invariant culture keeps the decimal point readable whatever the
                            // device locale.
                            Preferences.Set("Rate", double.Parse(rate, CultureInfo.InvariantCulture));
                        }
                    });
                } catch (Exception) {
                    // Awaiting the task rethrows download, JSON and parse errors here.
                    UserDialogs.Instance.Alert("Sorry. A connection to Harbor Lane Traders could not be made. Check your link and try again");
                }
            } else {
                UserDialogs.Instance.Alert("Sorry! No Internet Connection");
            }
        }
    }
}
