/*
 * Loads the signed-in user's order history from the web API whenever the page appears, saves the
 * raw JSON in Preferences and then always builds the list from that saved copy. Because the list
 * comes from the cache, the last successful response is still shown when the device is offline or
 * the request fails. Tapping an order asks for confirmation, stores its ID under "orderNo" and
 * opens the details page.
 */
using ECommerceApp.Libraries;
using ECommerceApp.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Acr.UserDialogs;

namespace ECommerceApp.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MyOrders : ContentPage
    {
        /// <summary>
        /// One client is reused for every refresh.
        /// </summary>
        HttpClient _client = new HttpClient();
        public MyOrders()
        {
            InitializeComponent();
        }
        protected override async void OnAppearing()
        {
            // The loading dialog closes when the using block is disposed, once the refresh has
            // finished.
            using (UserDialogs.Instance.Loading("Loading Orders..."))
            {
                await RefreshOrders();
            }
            
            base.OnAppearing();
        }
        protected async Task RefreshOrders()
        {
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                try
                {
                    // If no username is saved, "0" is sent; escaping keeps characters such as & or
                    // spaces from breaking the query string.
                    var uri = MobileConfig.GetWebAddress() + string.Format("mobile_api.aspx?data=OrderHistory&username={0}", Uri.EscapeDataString(Preferences.Get("username", "0")));
                    var content = await _client.GetStringAsync(uri);
                    Preferences.Set("orders_json", content);
                }
                catch (Exception)
                {
                    UserDialogs.Instance.Alert("Sorry. A connection to Brightmart Shop could not be made. Check your link and try again");
                }
            }
            else
            {
                UserDialogs.Instance.Alert("Sorry! No Internet Connection");
            }
            try
            {
                // With no cache, "[]" yields an empty list. Malformed JSON, or a cached "null"
                // that makes the List constructor throw, ends in the toast below.
                var items = new List<OrderModel>(JsonConvert.DeserializeObject<List<OrderModel>>(Preferences.Get("orders_json", "[]")));
                {
                    // Highest ID first: IDs 3, 7, 5 display as 7, 5, 3.
                    lv_menuList.FlowItemsSource = items.OrderByDescending(x => x.ID).ToList();
                    lv_menuList.FlowUseAbsoluteLayoutInternally = true;
                    lv_menuList.FlowColumnCount = 1;
                    lv_menuList.FlowRowBackgroundColor = Color.Transparent;
                    lv_menuList.FlowColumnExpand = DLToolkit.Forms.Controls.FlowColumnExpand.Proportional;
                }
            }
            catch (Exception)
            {
                UserDialogs.Instance.Toast("Sorry. You have no orders");
            }
        }
        private void lv_featuredList_FlowItemTapped(object sender, ItemTappedEventArgs e)
        {

        }

        private async void lv_menuList_FlowItemTapped(object sender, ItemTappedEventArgs e)
        {
            var order = (OrderModel)e.Item;
            if (await UserDialogs.Instance.ConfirmAsync("View Details?", "Order No: " + order.ID, "Yes", "Cancel"))
            {
                // The ID is saved before navigating.
                Preferences.Set("orderNo", order.ID.ToString());
                await Navigation.PushAsync(new OrderDetails());
            }
        }
    }
}
