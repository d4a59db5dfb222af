/*
 * Shows the products of the category picked earlier in a two-column grid and opens a product when
 * it is tapped. Each time the page appears, RefreshProducts fetches the list and stores the
 * server's JSON in Preferences under a key. It then fills the list from that stored copy, so a
 * failed or offline fetch still shows the last saved list, or an empty one from '[]'. OpenProduct
 * passes the tapped product to ProductDetails through Preferences before pushing that page, and
 * WishList reuses both methods with its own query and key.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;
using ECommerceApp.Libraries;
using ECommerceApp.Models;
using Xamarin.Essentials;
using Newtonsoft.Json;
using Acr.UserDialogs;
using DLToolkit.Forms.Controls;

namespace ECommerceApp.Views
{
    public partial class FullMenu : ContentPage
    {
        readonly HttpClient _client = new HttpClient();

        public FullMenu()
        {
            InitializeComponent();
            // Without a saved category name the header reads ALL ITEMS, while the query's CatID
            // falls back to 0.
            lbl_header.Text = Preferences.Get("CatName", "ALL ITEMS");
        }

        protected override async void OnAppearing()
        {
            using (UserDialogs.Instance.Loading("Loading..."))
            {
                await RefreshProducts(_client, lv_menuList, "Products&catID=" + Preferences.Get("CatID", "0"), "products_json");
            }

            base.OnAppearing();
        }

        internal static async Task RefreshProducts(HttpClient client, FlowListView list, string data, string jsonKey)
        {
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                try
                {
                    // data is appended unescaped, so callers must escape its values themselves, as
                    // WishList does: 'Products&catID=3' adds mobile_api.aspx?data=Products&catID=3
                    // to the web address.
                    Preferences.Set(jsonKey, await client.GetStringAsync(MobileConfig.GetWebAddress() + "mobile_api.aspx?data=" + data));
                }
                catch (Exception)
                {
                    UserDialogs.Instance.Alert("Sorry. A connection to Handy Repair Co could not be made. Check your link and try again");
                }
            }
            else
            {
                UserDialogs.Instance.Alert("Sorry! No Internet Connection");
            }

            list.FlowItemsSource = new List<ProductModel>(JsonConvert.DeserializeObject<List<ProductModel>>(Preferences.Get(jsonKey, "[]")));
            list.FlowUseAbsoluteLayoutInternally = true;
            list.FlowColumnCount = 2;
            list.FlowRowBackgroundColor = Color.Transparent;
            list.FlowColumnExpand = FlowColumnExpand.None;
        }

        internal static void OpenProduct(INavigation navigation, ItemTappedEventArgs e)
        {
            var product = (ProductModel)e.Item;

            Preferences.Set("curProdID", product.ID.ToString());
            Preferences.Set("curProdName", product.product_name);
            Preferences.Set("curProdPrice", product.price_data);
            Preferences.Set("curProdDesc", product.description);

            navigation.PushAsync(new ProductDetails());
        }

        void lv_menuList_FlowItemTapped(object sender, ItemTappedEventArgs e)
        {
            OpenProduct(Navigation, e);
        }
    }
}
