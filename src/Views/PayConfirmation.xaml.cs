/*
 * Confirms a payment with the shop's web API and, once it is done or cancelled, starts a fresh
 * cart. OnAppearing runs CompleteCheckout, which sends the stored phone, cart number and total. A
 * reply containing "completed" switches the page to its success state: the checkout button reads
 * "Back to Home" and cancel is hidden. The checkout button's text then decides what a tap does,
 * and cancelling calls CancelOrder before creating a new cart. Both paths share one HttpClient and
 * the cartno, cartItems, PendingPayment and paytotal preferences.
 */
using Acr.UserDialogs;
using ECommerceApp.Libraries;
using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ECommerceApp.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PayConfirmation : ContentPage
    {
        /// <summary>
        /// A single client instance serves every request this page sends.
        /// </summary>
        HttpClient _client = new HttpClient();

        public PayConfirmation()
        {
            InitializeComponent();
        }

        private async void cmdCheckOut_Clicked(object sender, EventArgs e)
        {
            // The button text doubles as page state: it contains "Back" only after
            // CompleteCheckout saw a completed reply, so any other tap simply retries the
            // confirmation.
            if (cmdCheckOut.Text.Contains("Back")){
                try
                {
                    //CreateCart
                    string cartNo = new Random().Next(10000, 99999).ToString();
                    // The local number falls in 10000 to 99999 (upper bound exclusive). If no
                    // username is stored, that same number is sent as the username.
                    string weburl = MobileConfig.GetWebAddress() + string.Format("mobile_api.aspx?data=CreateCart&cartNo={0}&username={1}", cartNo, Preferences.Get("username", cartNo));
                    string ret_cartno = await _client.GetStringAsync(weburl);

                    // The server's returned cart number is stored, not the local candidate, and
                    // the other keys reset so the new cart starts empty with nothing pending.
                    Preferences.Set("cartno", ret_cartno);
                    Preferences.Set("cartItems", "0");
                    Preferences.Set("PendingPayment", "N");
                    Preferences.Set("paytotal", "0");

                    UserDialogs.Instance.Toast("New Cart Created. No: " + ret_cartno);

                    // Returns to the first page of the navigation stack.
                    await Navigation.PopToRootAsync();
                }
                catch (Exception)
                {
                    // Any failure before this point leaves every preference unchanged.
                    UserDialogs.Instance.Alert("Sorry. A connection to Harbor Lane Market could not be made. Check your link and try again");
                }
            }
            else
            {
                await CompleteCheckout();
            }
           
        }

        /// <summary>
        /// Confirmation runs again every time the page becomes visible.
        /// </summary>
        protected override async void OnAppearing()
        {
            using (var dialog = UserDialogs.Instance.Loading("Confirming Payment...")) {
                await CompleteCheckout();
            }
            base.OnAppearing();
        }

        protected async Task CompleteCheckout()
        {
            using (var dialog = UserDialogs.Instance.Loading("Confirming Payment..."))
            {
                //Check NetworkConnection
                var current = Connectivity.NetworkAccess;
                if (current == NetworkAccess.Internet)
                {
                    //Internet connection is available
                    try
                    {
                        // Missing preferences are sent as "0", so a missing cart number still
                        // makes a request.
                        string weburl = MobileConfig.GetWebAddress() + string.Format("mobile_api.aspx?data=ConfirmPay&payphone={0}&cartNo={1}&totalamount={2}", Preferences.Get("PayPhone", "0"), Preferences.Get("cartno", "0"), Preferences.Get("paytotal", "0"));
                        var result = await _client.GetStringAsync(weburl);

                        // This is a substring test, so a reply such as "Payment completed" counts
                        // as success and any other text as failure.
                        if (result.Contains("completed"))
                        {
                            img_confirm.Source = "icon_success.png";
                            lbl_comment.TextColor = Color.White;
                            cmdCheckOut.Text = "Back to Home";
                            cmdCancel.IsVisible = false;
                        }
                        else
                        {
                            // On failure the button text and cancel button stay as they were,
                            // leaving retry or cancel open.
                            img_confirm.Source = "icon_failed.png";
                            lbl_comment.TextColor = Color.Black;
                        }

                        // The raw server reply is shown in both cases.
                        lbl_comment.Text = result;

                    }
                    catch (Exception ex)
                    {
                        UserDialogs.Instance.Alert("Sorry. A connection to Harbor Lane Market could not be made. Check your link and try again");
                    }

                }
                else
                {
                    UserDialogs.Instance.Alert("Sorry! No Internet Connection");
                }
            }
        }

        private async void cmdCancel_Clicked(object sender, EventArgs e)
        {
            // A new cart is made only when CancelOrder returns true; otherwise the current cart
            // and page stay as they are.
            if (!await CancelOrder())
                return;

            try
            {
                //CreateCart
                string cartNo = new Random().Next(10000, 99999).ToString();
                string weburl = MobileConfig.GetWebAddress() + string.Format("mobile_api.aspx?data=CreateCart&cartNo={0}&username={1}", cartNo, Preferences.Get("username", cartNo));
                string ret_cartno = await _client.GetStringAsync(weburl);

                Preferences.Set("cartno", ret_cartno);
                Preferences.Set("cartItems", "0");
                Preferences.Set("PendingPayment", "N");
                Preferences.Set("paytotal", "0");

                UserDialogs.Instance.Toast("New Cart Created. No: " + ret_cartno);

                await Navigation.PopToRootAsync();
            }
            catch (Exception)
            {
                UserDialogs.Instance.Alert("Sorry. A connection to Harbor Lane Market could not be made. Check your link and try again");
            }
        }

        /// <summary>
        /// Returns true whenever the server answers, whatever the reply says, and shows that reply.
        /// It returns false when there is no internet or the request throws.
        /// </summary>
        protected async Task<bool> CancelOrder()
        {
            using (var dialog = UserDialogs.Instance.Loading("Cancelling Order..."))
            {
                //Check NetworkConnection
                var current = Connectivity.NetworkAccess;
                if (current == NetworkAccess.Internet)
                {
                    //Internet connection is available
                    try
                    {
                        string weburl = MobileConfig.GetWebAddress() + string.Format("mobile_api.aspx?data=CancelOrder&cartNo={0}", Preferences.Get("cartno", "0"));
                        var result = await _client.GetStringAsync(weburl);

                        UserDialogs.Instance.Alert(result);

                        return true;
                    }
                    catch (Exception ex)
                    {
                        UserDialogs.Instance.Alert("Sorry. A connection to Harbor Lane Market could not be made. Check your link and try again");
                    }

                }
                else
                {
                    UserDialogs.Instance.Alert("Sorry! No Internet Connection");
                }
            }
            // Reached only through the no-internet and exception paths.
            return false;
        }
    }
}
