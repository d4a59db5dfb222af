/*
 * Shows one product's details page, reading the name, price, description and id from app
 * preferences, which other code sets before it opens this page. Each time the page appears, it
 * loads the product's photos into a banner carousel and its reviews into a list from the shop's
 * mobile API. Buttons ask for confirmation and then send the id to the API to add the item to the
 * cart or wishlist. The photo JSON fetched for the carousel is cached in preferences, and the
 * tap-to-zoom photo browser later reads that cache, so the carousel load has to run first.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using Acr.UserDialogs;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using CarouselView.FormsPlugin.Abstractions;

using System.Threading.Tasks;
using ECommerceApp.Libraries;
using ECommerceApp.Models;
using Newtonsoft.Json;

namespace ECommerceApp.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProductDetails : ContentPage
    {
        /// <summary>
        /// One client is shared by every API request this page makes.
        /// </summary>
        HttpClient _client = new HttpClient();
        /// <summary>
        /// Public so that other code can assign it; Timer_Elapsed is the handler that steps the
        /// carousel when it fires.
        /// </summary>
        public System.Timers.Timer timer;

        public ProductDetails()
        {
            InitializeComponent();
            // The fallback values ("-", "0.00", "0") are shown when no current product has been
            // stored.
            lbl_itemname.Text = Preferences.Get("curProdName", "-");
            lbl_price.Text = Preferences.Get("curProdPrice", "0.00");
            lbl_description.Text = Preferences.Get("curProdDesc", "0");

            UserDialogs.Instance.Toast("Tap Photo to zoom");

            // The carousel is 350 units tall on a tablet and 700 on any other idiom.
            if (Device.Idiom == TargetIdiom.Tablet)
            {
                cvBanners.HeightRequest = 350;
            } else
            {
                cvBanners.HeightRequest = 700;
            }

        }

        /// <summary>
        /// The cart number and item id go to the API as query-string values, and the response text
        /// is taken to be the new number of items in the cart.
        /// </summary>
        protected async Task AddCartItem(int ItemID){
            // Disposing the loading dialog at the end of the using block hides it on every path,
            // including the no-network alert and the caught exception.
            using (UserDialogs.Instance.Loading("Adding Item..."))
            {
                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    try
                    {
                        string url = MobileConfig.GetWebAddress() + String.Format("mobile_api.aspx?data=AddItem&cartNo={0}&itemID={1}", Preferences.Get("cartno", "0"), ItemID);

                        var result = await _client.GetStringAsync(url);
                        // The count is stored under "cartItems" so that other pages can read it
                        // without making a call.
                        Preferences.Set("cartItems", result);
                        UserDialogs.Instance.Toast("Item Added. Cart has " + result + " Items");

                    }
                    catch (Exception)
                    {

                        UserDialogs.Instance.Alert("Sorry. A connection to Contoso Shop could not be made. Check your link and try again");
                    }
                }
                else
                    UserDialogs.Instance.Alert("Sorry! No Internet Connection");

            }
        }

        /// <summary>
        /// The wishlist is keyed by the stored username rather than by a cart number, and the
        /// server's reply is shown to the user as returned.
        /// </summary>
        protected async Task AddWishlist(int ItemID)
        {
            using (UserDialogs.Instance.Loading("Adding Item..."))
            {
                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    try
                    {
                        string url = MobileConfig.GetWebAddress() + String.Format("mobile_api.aspx?data=AddWishlist&username={0}&itemID={1}", Preferences.Get("username", "-"), ItemID);

                        var result = await _client.GetStringAsync(url);

                        UserDialogs.Instance.Toast(result);

                    }
                    catch (Exception)
                    {

                        UserDialogs.Instance.Alert("Sorry. A connection to Contoso Shop could not be made. Check your link and try again");
                    }
                }
                else
                    UserDialogs.Instance.Alert("Sorry! No Internet Connection");

            }
        }

        async void cmdCart_Clicked(System.Object sender, System.EventArgs e)
        {
            await Navigation.PushAsync(new Cart());
        }

        protected override void OnDisappearing()
        {
            // The null-conditional call covers the case where no timer was ever assigned.
            timer?.Dispose();
            base.OnDisappearing();
        }

        /// <summary>
        /// The timer fires on a background thread, so the position change is marshalled to the UI
        /// thread.
        /// </summary>
        private void Timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                // This only cycles between two slides: position 0 goes to 1, then 1 wraps back to
                // 0.
                if (cvBanners.Position == 1)
                {
                    cvBanners.Position = 0;
                }
                else
                {
                    cvBanners.Position = cvBanners.Position + 1;
                }
            });
        }

        async void cmdWishList_Clicked(System.Object sender, System.EventArgs e)
        {
            // The product id is sent only after the user taps "Yes".
            if (await DisplayAlert("Add to Wishlist", "Add to wishlist?", "Yes", "No"))
            {
                // The stored id must be numeric text, and "0" is used when no id is stored.
                await AddWishlist(int.Parse(Preferences.Get("curProdID", "0")));	   
            }
        }

        protected override async void OnAppearing()
        {
            // Photos load first and comments second, both under a single loading dialog.
            using (UserDialogs.Instance.Loading("Loading..."))
            {
                await DisplayPhotoSlider();
                await DisplayComments();
            }
            base.OnAppearing();
        }

        protected async Task DisplayPhotoSlider()
        {
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                try
                {
                    string url = MobileConfig.GetWebAddress() + String.Format("mobile_api.aspx?data=ProductImages&prodImg=" + Preferences.Get("curProdID", "0"));

                    var result = await _client.GetStringAsync(url);
                    // The raw JSON is stored so that item_photo_Tapped can rebuild the photo list
                    // without making another request.
                    Preferences.Set("prodimg_json", result);

                    // The carousel is bound to a plain list of image links taken from each photo
                    // model.
                    List<ProductPhotoModel> photos = new List<ProductPhotoModel>(JsonConvert.DeserializeObject<List<ProductPhotoModel>>(Preferences.Get("prodimg_json", "[]")));
                    List<string> listLinks = new List<string>();
                    foreach (ProductPhotoModel c in photos)
                    {
                        listLinks.Add(c.photoLink);
                    }

                    cvBanners.ItemsSource = listLinks;
                }
                catch (Exception)
                {
                    UserDialogs.Instance.Alert("Sorry. A connection to Contoso Shop could not be made. Check your link and try again");
                }
            }
            else
                UserDialogs.Instance.Alert("Sorry! No Internet Connection");
        }

        /// <summary>
        /// The outer try catches anything that escapes the inner handler, such as a failing alert,
        /// and only collapses the list.
        /// </summary>
        protected async Task DisplayComments()
        {
            try
            {
                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    try
                    {
                        string url = MobileConfig.GetWebAddress() + String.Format("mobile_api.aspx?data=ProductComments&prodID=" + Preferences.Get("curProdID", "0"));

                        var result = await _client.GetStringAsync(url);
                        // A null response is treated as an empty array, so the list binds with no
                        // rows.
                        if (result == null)
                        {
                            result = "[]";
                        }
                        Preferences.Set("prodcomments_json", result);

                        List<ProductCommentModel> comments = new List<ProductCommentModel>(JsonConvert.DeserializeObject<List<ProductCommentModel>>(Preferences.Get("prodcomments_json", "[]")));

                        int num = comments.Count;
                        // Each comment row is given 100 units of height, so 3 comments make the
                        // list 300 tall and 0 comments collapse it to 0.
                        lv_comments.HeightRequest = (num * 100);
                        lv_comments.FlowItemsSource = comments;

                    }
                    catch (Exception)
                    {
                        // On a failed fetch or parse, the list shrinks to a 10-unit strip instead
                        // of keeping its last height.
                        lv_comments.HeightRequest = 10;
                        UserDialogs.Instance.Alert("Sorry. A connection to Contoso Shop could not be made. Check your link and try again");
                    }
                }
                else
                    UserDialogs.Instance.Alert("Sorry! No Internet Connection");
            }
            catch (Exception)
            {
                lv_comments.HeightRequest = 10;
            }

        }

        async void cmdAddCart_Clicked(System.Object sender, System.EventArgs e)
        {
            if (await DisplayAlert("Add to Cart", "Add to cart?", "Yes", "No"))
            {
                // The same id lookup and parse as the wishlist handler.
                await AddCartItem(int.Parse(Preferences.Get("curProdID", "0")));
            }
        }

        async void cmdComment_Tapped(System.Object sender, System.EventArgs e)
        {
            // The review form opens modally over this page.
            await Navigation.PushModalAsync(new NewReview());
        }

        #region UI Events

        void item_photo_Tapped(System.Object sender, System.EventArgs e)
        {
            try
            {
                var photoBrowser = new Stormlion.PhotoBrowser.PhotoBrowser();
                List<Stormlion.PhotoBrowser.Photo> list = new List<Stormlion.PhotoBrowser.Photo>();

                // This reads the JSON that DisplayPhotoSlider cached; if nothing has been cached
                // yet, the "[]" default opens the browser with no photos.
                List<ProductPhotoModel> photos = new List<ProductPhotoModel>(JsonConvert.DeserializeObject<List<ProductPhotoModel>>(Preferences.Get("prodimg_json", "[]")));
                int x = 1;
                foreach (ProductPhotoModel c in photos)
                {
                    Stormlion.PhotoBrowser.Photo tmpPhoto = new Stormlion.PhotoBrowser.Photo();
                    tmpPhoto.URL = c.photoLink;
                    // Titles are numbered from 1 in server order, so 3 photos are titled "Photo
                    // 1", "Photo 2" and "Photo 3".
                    tmpPhoto.Title = "Photo " + x.ToString();

                    list.Add(tmpPhoto);
                    ++x;
                }
                photoBrowser.Photos = list;
                photoBrowser.Show();
                UserDialogs.Instance.Toast("Swipe Up to Close");
            }
            catch(Exception) {
                // Any failure while parsing the cache or building the browser ends in this general
                // alert.
                UserDialogs.Instance.Alert("Sorry a problem occured. Check your link and try again");
            }
        }

        #endregion
    }
}
