/*
 * Lists the signed-in user's wishlist through FullMenu's fetch and tap handling, stored under
 * wishlist_json; the username is escaped because RefreshProducts appends the query as is, and with
 * no login '-' is sent.
 */
using System;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Essentials;
using Acr.UserDialogs;

namespace ECommerceApp.Views
{
    public partial class WishList : ContentPage
    {
        readonly HttpClient _client = new HttpClient();

        public WishList()
        {
            InitializeComponent();
        }

        protected override async void OnAppearing()
        {
            using (UserDialogs.Instance.Loading("Loading..."))
            {
                await FullMenu.RefreshProducts(_client, lv_menuList, "Wishlist&username=" + Uri.EscapeDataString(Preferences.Get("username", "-")), "wishlist_json");
            }

            base.OnAppearing();
        }

        void lv_menuList_FlowItemTapped(object sender, ItemTappedEventArgs e)
        {
            FullMenu.OpenProduct(Navigation, e);
        }
    }
}
