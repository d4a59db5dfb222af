/*
 * Shows a shopping cart page that downloads the items of the stored cart number from a web API,
 * lists them and totals them, and also loads shipping options and exchange rates to work out a
 * shipping charge and a payable total. The methods pass state to each other mostly through
 * Xamarin.Essentials Preferences. RefreshCart writes "cart_json" and "carttotal",
 * ShippingComboLoader writes "ship_json", the rate methods write "Rate", "Currency" and
 * "ship_rate", and ShipDataUpdate reads them all to fill the shipping and final-total labels and
 * store "paytotal". Tapping an item deletes it or changes its quantity through the API and then
 * reloads the cart. Checkout needs a login and both shipping pickers selected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using ECommerceApp.Libraries;

using ECommerceApp.Models;
using Newtonsoft.Json;

using Acr.UserDialogs;

namespace ECommerceApp.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class Cart : ContentPage
	{
        /// <summary>
        /// One HttpClient is shared by every API call this page makes.
        /// </summary>
        HttpClient _client = new HttpClient();


        public Cart()
		{
            InitializeComponent();

            // Shows the stored values before OnAppearing refreshes them, falling back to "0" and
            // "UGX" when the keys are unset.
            lbl_header.Text = "ORDER NO :: " + Preferences.Get("cartno", "0") + " | CURR :: " + Preferences.Get("Currency", "UGX");

            lbl_shipping.Text = "0";

           
        }


        /// <summary>
        /// The order matters. The currency step sets "Rate" and "Currency", RefreshCart then stores
        /// "carttotal", and only after that are "ship_rate" and the shipping pickers loaded.
        /// CurrencyInitialiser already calls ShippingRateInitialiser once, so the rate is fetched
        /// twice here. The loading dialog closes when the using block ends.
        /// </summary>
        protected override async void OnAppearing()
        {
            using (UserDialogs.Instance.Loading("Loading..."))
            {
                // With no stored currency this passes "-", which is not "UGX", so a rate lookup
                // for "-" is attempted.
                await CurrencyInitialiser(Preferences.Get("Currency", "-"));

                await RefreshCart();
                await ShippingRateInitialiser();
                await ShippingComboLoader();

                // Rewritten because CurrencyInitialiser may have changed "Currency".
                lbl_header.Text = "ORDER NO :: " + Preferences.Get("cartno", "0") + " | CURR :: " + Preferences.Get("Currency", "UGX");
            }
            base.OnAppearing();

        }


        /// <summary>
        /// When online, the cart JSON is downloaded into "cart_json", or "[]" is stored if the
        /// request fails. When offline, whatever "cart_json" held before is used. Either way the
        /// cached JSON is then deserialized, bound to the list and totalled.
        /// </summary>
        protected async Task RefreshCart()
        {           
            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                UserDialogs.Instance.Alert("Sorry! No Internet Connection");
            }
            else
            {
                try
                {
                    string cartUri = MobileConfig.GetWebAddress() + string.Format("mobile_api.aspx?data=GetCart&cartNo={0}", Preferences.Get("cartno", "0"));
                    var result = await _client.GetStringAsync(cartUri);
                    // Caching the JSON lets the block below read one source whether or not the
                    // download happened.
                    Preferences.Set("cart_json", result);
                }
                catch (Exception d)
                {
                    Preferences.Set("cart_json", "[]");
                    UserDialogs.Instance.Alert("Sorry. A connection to Bluebell Traders could not be made. Check your link and try again");
                }
            }

            // "[]" does not throw: it gives zero totals and leaves checkout enabled. A JSON null
            // makes the List constructor throw, which lands in the catch, so the cart is shown as
            // empty and checkout is disabled.
            try
            {

            List<CartModel> mydata = new List<CartModel>(JsonConvert.DeserializeObject<List<CartModel>>(Preferences.Get("cart_json", "[]")));
            lv_menuList.FlowItemsSource = mydata;
            lv_menuList.FlowUseAbsoluteLayoutInternally = true;
            lv_menuList.FlowColumnCount = 1;
            lv_menuList.FlowRowBackgroundColor = Color.Transparent;
            lv_menuList.FlowColumnExpand = DLToolkit.Forms.Controls.FlowColumnExpand.Proportional;


             double sub_cart = 0;
             // Counts line entries, not the quantities within them.
             double item_count = 0;
             
             foreach (var cb in mydata)
             {
                    sub_cart = sub_cart + cb.real_total_amount;
                    item_count++;
             }

             // The custom format "0,0" groups thousands and keeps two digits. For example, 12500.4
             // shows as "12,500" under a comma-grouping culture, and 0 shows as "00".
             lbl_subtotal.Text = sub_cart.ToString("0,0");

             // Adds a fixed 1000 to the subtotal, for example 12,500 becomes "13,500".
             // ShipDataUpdate overwrites this label once shipping can be worked out.
             lbl_finaltotal.Text = (sub_cart + 1000).ToString("0,0");

                Preferences.Set("cartItems", item_count.ToString());
                // Stored with default formatting so that ShipDataUpdate can read it back with
                // double.Parse.
                Preferences.Set("carttotal", sub_cart.ToString());
                cmdCheckOut.IsEnabled = true;

                // Recomputes shipping against the new cart total. Without "ship_json" or both
                // picker selections, this only resets the shipping label to "0".
                ShipDataUpdate();
            }
            catch (Exception e)
            {
                lv_menuList.FlowItemsSource = null;
                Preferences.Set("cartItems", "0");
                lbl_subtotal.Text = "0";
                lbl_finaltotal.Text = "0";
                lbl_shipping.Text = "0";

                UserDialogs.Instance.Toast("Cart is Empty");
                cmdCheckOut.IsEnabled = false;
            }
        }


        /// <summary>
        /// Creates a cart only while "cartno" is "0". It sends a random number from 10000 to 99998
        /// (Next excludes the upper bound) together with the username, or with that number when no
        /// username is stored.
        /// </summary>
        protected async Task CartInitialiser()
        {
            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                UserDialogs.Instance.Alert("Sorry! No Internet Connection");
                return;
            }

            try
            {
                if (Preferences.Get("cartno", "0") == "0")
                {
                    var myRandom = new Random();
                    var CartNo = myRandom.Next(10000, 99999).ToString();

                    string REQUEST_STRING_CART = MobileConfig.GetWebAddress() + string.Format("mobile_api.aspx?data=CreateCart&cartNo={0}&username={1}", CartNo, Preferences.Get("username", CartNo));
                    var result = await _client.GetStringAsync(REQUEST_STRING_CART);
                    // The server's reply, not the locally generated number, becomes the stored
                    // cart number.
                    Preferences.Set("cartno", result);

                    UserDialogs.Instance.Toast("New Cart Created. No: " + result);
                }
                else
                {
                    UserDialogs.Instance.Toast("Your Cart has " + Preferences.Get("cartItems","0") +" Items");
                }


            }
            catch (Exception d)
            {
                UserDialogs.Instance.Alert("Sorry. A connection to Bluebell Traders could not be made. Check your link and try again");
            }

        }


        protected async Task ShippingComboLoader()
        {
            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                UserDialogs.Instance.Alert("Sorry! No Internet Connection");
                return;
            }

            try
            {
                string REQUEST_STRING_CART = MobileConfig.GetWebAddress() + string.Format("mobile_api.aspx?data=ShippingInfo");
                var result = await _client.GetStringAsync(REQUEST_STRING_CART);

                Preferences.Set("ship_json", result);

                List<Models.ShippingModel> model = new List<Models.ShippingModel>(JsonConvert.DeserializeObject<List<Models.ShippingModel>>(Preferences.Get("ship_json", "[]")));

                // Grouping by destination and keeping the first entry of each gives one picker
                // entry per distinct destination. The entries are whole ShippingModel objects, so
                // ShipDataUpdate reads the field back from the selection.
                txtDestination.ItemsSource = (from dest in model
                                                  group dest by dest.destination into grp
                                                  select grp.First()).ToList();

                txtDeliveryType.ItemsSource = (from dest in model
                                                group dest by dest.delivery_type into grp
                                                select grp.First()).ToList();

                // Preselects the first delivery type. Destination is left for the user to choose,
                // and until both are chosen ShipDataUpdate yields a shipping charge of 0.
                txtDeliveryType.SelectedIndex = 0;

            }
            catch (Exception d)
            {
                UserDialogs.Instance.Alert("Sorry. A connection to Bluebell Traders could not be made. Check your link and try again");
            }
        }

        /// <summary>
        /// Fetches rates against base ZAR on a worker thread and stores the rate for the current
        /// currency as "ship_rate", which ShipDataUpdate multiplies shipping amounts by. Any
        /// failure, such as a currency code missing from "rates", leaves the previous "ship_rate"
        /// in place (1.0 if it was never set).
        /// </summary>
        protected async Task ShippingRateInitialiser()
        {
            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                UserDialogs.Instance.Alert("Sorry! No Internet Connection");
                return;
            }

            try
            {
                await Task.Run(() =>
                {
                    using (WebClient wc = new WebClient())
                    {
                        var json = wc.DownloadString(MobileConfig.RateLink + "latest?base=ZAR");
                        var parseObject = Newtonsoft.Json.Linq.JObject.Parse(json);                        

                        // A missing code gives a null token, which becomes an empty string, so
                        // double.Parse throws and the catch is reached.
                        var data = Convert.ToString(parseObject["rates"][Preferences.Get("Currency", "-")]);
                        Preferences.Set("ship_rate", double.Parse(data));

                    }

                });


            }
            catch (Exception d)
            {
            }
        }

        private void lv_featuredList_FlowItemTapped(object sender, ItemTappedEventArgs e)
        {

        }

        /// <summary>
        /// Offers delete or quantity change for the tapped item. Both paths reload the cart
        /// afterwards so the totals and stored preferences match the server.
        /// </summary>
        private async void lv_menuList_FlowItemTapped(object sender, ItemTappedEventArgs e)
        {
            CartModel CartItem = (CartModel)e.Item;

            var response = await UserDialogs.Instance.ActionSheetAsync(CartItem.product_name, "Cancel", null, null, "Change Quantity", "Delete Item");

            if (response == "Delete Item")
            {
                var answer = await UserDialogs.Instance.ConfirmAsync("Do you want to delete this item ?", "Cart Item Deletion", "YES", "NO", null);
                if (answer == true)
                {
                    await DeleteItem(CartItem.ID.ToString());
                }

                // Runs even when the user answers NO.
                await RefreshCart();
            }
            else if (response == "Change Quantity")
            {

                try
                {
                    // The prompt returns null on cancel, and double.Parse throws on both null and
                    // non-numeric text. Both cases end in the "Quantity Not Updated" toast.
                    double qty_new = double.Parse(await DisplayPromptAsync("Quantity Update", "Enter Quantity"));

                    // The new line total is unit price times quantity, for example 2500 × 3 =
                    // 7500. Both values are sent as strings.
                    double newTotal = CartItem.price * qty_new;

                    await AdjustQuantity(CartItem.ID.ToString(), qty_new.ToString(), newTotal.ToString());

                    await RefreshCart();
                }
                catch (Exception er)
                {
                    UserDialogs.Instance.Toast("Quantity Not Updated");
                }

            }
        }

        private void cmdCheckOut_Clicked(object sender, EventArgs e)
        {
            // "-" is the default that marks no stored username.
            if (Preferences.Get("username", "-") == "-")
                Navigation.PushAsync(new Login("Checkout"));
            else
            {
                if (txtDeliveryType.SelectedItem != null && txtDestination.SelectedItem != null)
                {                  

                    Navigation.PushAsync(new CheckOut());

                }
                else
                    UserDialogs.Instance.Alert("You MUST select a shipping option first");
            }
        }

        /// <summary>
        /// Shows the server's reply as a toast. The early return sits inside the using block, so
        /// the loading dialog still closes.
        /// </summary>
        protected async Task DeleteItem(string ItemID)
        {
            using (UserDialogs.Instance.Loading("Deleting Item..."))
            {

                if (Connectivity.NetworkAccess != NetworkAccess.Internet)
                {
                    UserDialogs.Instance.Alert("Sorry! No Internet Connection");
                    return;
                }

                try
                {

                    string REQUEST_STRING_CART = MobileConfig.GetWebAddress() + string.Format("mobile_api.aspx?data=DeleteItem&cid={0}", ItemID);
                    var result = await _client.GetStringAsync(REQUEST_STRING_CART);

                    UserDialogs.Instance.Toast(result);

                }
                catch (Exception d)
                {
                    UserDialogs.Instance.Alert("Sorry. A connection to Bluebell Traders could not be made. Check your link and try again");
                }

            }
        }



        /// <summary>
        /// Sends the item id, quantity and total as query values. On failure the toast echoes the
        /// values that were attempted.
        /// </summary>
        protected async Task AdjustQuantity(string ItemID, string qty, string total)
        {
            using (UserDialogs.Instance.Loading("Updating Quantity..."))
            {

                if (Connectivity.NetworkAccess != NetworkAccess.Internet)
                {
                    UserDialogs.Instance.Alert("Sorry! No Internet Connection");
                    return;
                }

                try
                {

                    string REQUEST_STRING_CART = MobileConfig.GetWebAddress() + string.Format("mobile_api.aspx?data=ChangeQty&cid={0}&qty={1}&total={2}", ItemID,qty,total);
                    var result = await _client.GetStringAsync(REQUEST_STRING_CART);

                    UserDialogs.Instance.Toast(result);

                }
                catch (Exception d)
                {
                    UserDialogs.Instance.Toast("Error!  | Qty:" + qty + " | Total:" + total + "CID:" + ItemID);
                }

            }

        }


        private async void cmdCurrencyIcon_Tapped(object sender, EventArgs e)
        {
            string response = await DisplayPromptAsync("Currency Setting", "Enter Currency [ USD | ZAR ]", "OK", "Close");

            // Null means the prompt was closed. An empty entry still goes through and fails the
            // rate lookup.
            if (response != null)
            {
                using (UserDialogs.Instance.Loading("Updating Currency..."))
                {

                    await CurrencyInitialiser(response);
                    await RefreshCart();
                    lbl_header.Text = "ORDER NO :: " + Preferences.Get("cartno", "0") + " | CUR :: " + Preferences.Get("Currency", "UGX");

                }
            }
            else
                UserDialogs.Instance.Toast("Currency Change Cancelled");
        }


        /// <summary>
        /// For any currency other than UGX, this fetches rates against base UGX and stores the rate
        /// as "Rate" along with the code as "Currency". For "UGX" neither key is written, so the
        /// previous values stay.
        /// </summary>
        protected async Task CurrencyInitialiser(string curr)
        {
            // Upper-casing lets input such as "usd" match the keys of the "rates" object.
            curr = curr.ToUpper();

            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                UserDialogs.Instance.Alert("Sorry! No Internet Connection");
                return;
            }

            try
            {
                if (curr != "UGX")
                {
                    await Task.Run(() =>
                    {
                        using (WebClient wc = new WebClient())
                        {
                            var json = wc.DownloadString(MobileConfig.RateLink + "latest?base=UGX");
                            var parseObject = Newtonsoft.Json.Linq.JObject.Parse(json);

                            var data = Convert.ToString(parseObject["rates"][curr]);
                            Preferences.Set("Rate", double.Parse(data));
                            // Written only after the rate parsed, so a failed lookup keeps the
                            // previous currency.
                            Preferences.Set("Currency", curr);

                        }

                    });

                }

            }
            catch (Exception d)
            {
                UserDialogs.Instance.Alert("Sorry. The rate of " + curr + " could not be found. Check the currency and try again");
            }

            // Runs after both success and failure, but not when offline. It refreshes "ship_rate"
            // for the current currency and recomputes the totals.
            await ShippingRateInitialiser();
            ShipDataUpdate();
        }

        private void txtDeliveryType_SelectedIndexChanged(object sender, EventArgs e)
        {
            ShipDataUpdate();
        }


        /// <summary>
        /// Worked example: with a matching amount of 50 and a "ship_rate" of 240, shipping is
        /// 12,000. Adding a "carttotal" of 12500 gives 24500, so the label shows 25,500. With
        /// "Rate" 1.0, "paytotal" is round(24500 / 1.0 + 1000) = 25500. Any failure only resets the
        /// shipping label, leaving the final total and "paytotal" as they were.
        /// </summary>
        private void ShipDataUpdate()
        {
            try
            {
                List<Models.ShippingModel> model = new List<Models.ShippingModel>(JsonConvert.DeserializeObject<List<Models.ShippingModel>>(Preferences.Get("ship_json", "[]")));

                Models.ShippingModel curr_dest = (Models.ShippingModel)txtDestination.SelectedItem;
                Models.ShippingModel curr_type = (Models.ShippingModel)txtDeliveryType.SelectedItem;

                // FindLast means the last matching entry in server order wins when duplicates
                // exist. No match, or a missing selection, throws here and lands in the catch.
                double rate = model.FindLast(s => s.destination == curr_dest.destination && s.delivery_type == curr_type.delivery_type).amount;

                double universal_rate = Preferences.Get("ship_rate", 1.0);
                rate = rate * universal_rate;

                lbl_shipping.Text = rate.ToString("0,0");

                double total = (rate + double.Parse(Preferences.Get("carttotal", "0")));

                lbl_finaltotal.Text = (total + 1000).ToString("0,0");

                // The fixed 1000 is added after dividing by "Rate", and the result is rounded to a
                // whole number.
                Preferences.Set("paytotal", Math.Round((total / Preferences.Get("Rate", 1.0) + 1000), 0));
            }
            catch (Exception er)
            {
                lbl_shipping.Text = "0";
            }
        }

        private void cmdShopping_Clicked(object sender, EventArgs e)
        {
            Navigation.PushAsync(new FullMenu());
        }
    }
}
