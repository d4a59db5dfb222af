/*
 * Fetches the category list from a web endpoint each time the page appears, caches the JSON text
 * in preferences and shows it as a two-column flow list. When there is no internet access or the
 * request fails, an alert is shown and the previously cached JSON is displayed instead. Tapping a
 * category stores its name and ID in preferences, then pushes the menu page.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using Xamarin.Forms;
using ECommerceApp.Models;
using Xamarin.Essentials;
using Newtonsoft.Json;
using Acr.UserDialogs;
using DLToolkit.Forms.Controls;

namespace ECommerceApp.Views
{
    public partial class CategoryList : ContentPage
    {
        readonly HttpClient _client = new HttpClient();

        public CategoryList()
        {
            InitializeComponent();
         }

        protected override async void OnAppearing()
        {
            // The loading dialog stays up while the refresh is awaited and is dismissed when the
            // using block disposes it.
            using (var dialog = UserDialogs.Instance.Loading("Loading..."))
            {
                await RefreshLatest();
            }

            base.OnAppearing();

        }


        protected async System.Threading.Tasks.Task RefreshLatest()
        {

            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                try
                {
                    // The cache is overwritten only after a successful download, so a failed
                    // request keeps the last good value.
                    Preferences.Set("category_json",
                    await _client.GetStringAsync(Libraries.MobileConfig.GetWebAddress() + String.Format("mobile_api.aspx?data=Categories")));
                }
                catch (Exception)
                {
                    UserDialogs.Instance.Alert("Sorry. A connection to Contoso Market could not be made. Check your link and try again", null, null);
                }
            }
            else
            {
                UserDialogs.Instance.Alert("Sorry! No Internet Connection", null, null);
            }

            // The "[]" default yields an empty list on a first run without network.
            var categoriesJson = Preferences.Get("category_json", "[]");
            var listCategories = new List<CategoryModel>(JsonConvert.DeserializeObject<List<CategoryModel>>(categoriesJson));

            lv_menuList.FlowItemsSource = listCategories;
            lv_menuList.FlowUseAbsoluteLayoutInternally = true;
            lv_menuList.FlowColumnCount = 2;
            lv_menuList.FlowRowBackgroundColor = Color.Transparent;
            lv_menuList.FlowColumnExpand = FlowColumnExpand.None;

        }

        void lv_featuredList_FlowItemTapped(object sender, ItemTappedEventArgs e)
        {
        }

        void lv_menuList_FlowItemTapped(object sender, ItemTappedEventArgs e)
        {
            var catProduct = (CategoryModel)e.Item;

            // Both values are written before navigation, so they are already set when the next
            // page is constructed.
            Preferences.Set("CatName", catProduct.category_name.ToUpper());
            Preferences.Set("CatID", catProduct.ID.ToString());

            Navigation.PushAsync(new FullMenu());
        }

    }
}
