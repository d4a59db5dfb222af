/*
 * Shows the items of the order whose number is kept in the "orderNo" preference. Each time the
 * page appears, RefreshOrderItems downloads that order's items as JSON and stores them in
 * preferences. It then builds the list and totals from the stored copy, so an offline or failed
 * download still shows the last saved items, or none. Tapping an item opens an action sheet.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ECommerceApp.Libraries;
using Newtonsoft.Json;
using System.Net;
using Acr.UserDialogs;
using Plugin.FilePicker;
using Plugin.FilePicker.Abstractions;
using System.Threading.Tasks;
using System.Net.Http.Headers;
using Plugin.Toast.Abstractions;
using Xamarin.Essentials;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Plugin.Toast;
using ECommerceApp.Models;

namespace ECommerceApp.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]

    public partial class OrderDetails : ContentPage
    {
        HttpClient _client = new HttpClient();
        public OrderDetails()
        {
            InitializeComponent();
            // The order number is read once, when the page is built, and falls back to "0" if none
            // is stored.
            lbl_header.Text = "ORDER NO :: " + Preferences.Get("orderNo", "0");
        }

        /// <summary>
        /// The loading dialog closes when the refresh finishes, whether it succeeds or fails.
        /// </summary>
        protected override async void OnAppearing()
        {
          
            //forces a request
            using (UserDialogs.Instance.Loading("Loading...")) await RefreshOrderItems();
            base.OnAppearing();
        }

        protected async Task RefreshOrderItems()
        { 
            // When offline, the method shows an alert and then still renders any saved copy below.
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                try
                {
                    //request
                    string orderItemsRequest = MobileConfig.GetWebAddress() + string.Format("mobile_api.aspx?data=GetCart&cartNo={0}",
                                  Preferences.Get("orderNo", "0"));

                    // The key ends in the order number, so each order has its own saved copy. That
                    // copy is replaced only when a download succeeds.
                    Preferences.Set("orderitems_json" + Preferences.Get("orderNo", "0"), await _client.GetStringAsync(orderItemsRequest));
                }
                catch (Exception x)
                {
                    UserDialogs.Instance.Alert("Sorry. A connection to Corner Market could not be made. Check your link and try again");
                }
            }
            else
            {
                UserDialogs.Instance.Alert("Sorry! No Internet Connection");
            }
             

            //deserializes our json
            try
            {
                // If nothing is saved yet, the default "[]" gives an empty list. A saved JSON null
                // makes the List constructor throw, which lands in the catch block.
                List<CartModel> orderItems = new List<CartModel>(
                              JsonConvert.DeserializeObject<List<CartModel>>(
                                  Preferences.Get("orderitems_json" + Preferences.Get("orderNo", "0"), "[]")
                                  ));

                lv_menuList.FlowItemsSource = orderItems;
                lv_menuList.FlowUseAbsoluteLayoutInternally = true;
                lv_menuList.FlowColumnCount = 1;
                lv_menuList.FlowRowBackgroundColor = Color.Transparent;
                lv_menuList.FlowColumnExpand = DLToolkit.Forms.Controls.FlowColumnExpand.Proportional;

                double SubTotal = 0;

                foreach (CartModel cart in orderItems)
                {
                    // Adds each item's line total, e.g. 1200 and 800 give 2000.
                    SubTotal += cart.total_amount;
                }


                lbl_subtotal.Text = SubTotal.ToString("0,0");
                // The final total is the subtotal plus a fixed 1000, e.g. 2000 shows as "3,000".
                lbl_finaltotal.Text = (SubTotal + 1000).ToString("0,0");
            }
            catch (Exception xe)
            {
                lbl_subtotal.Text = "0";
                lbl_finaltotal.Text = "0";
                // This is the only place lbl_service is set.
                lbl_service.Text = "0";

                UserDialogs.Instance.Toast("Order has no Items");
            }
        }
         
        private void lv_featuredList_FlowItemTapped(object sender, ItemTappedEventArgs e)
        { 
        }

        async void lv_menuList_FlowItemTapped(object sender, ItemTappedEventArgs e)
        {
            // This cast assumes every item in the list is a CartModel, as set by FlowItemsSource
            // above.
            CartModel orderItem = (CartModel)e.Item;

            await Acr.UserDialogs.UserDialogs.Instance.ActionSheetAsync(
                orderItem.product_name, "Cancel", null, null,
                "Change Quantity", "Delete Item");
        }
    }
}
