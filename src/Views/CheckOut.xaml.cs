/*
 * Shows the payable total stored in preferences, checks the phone number entered, and sends a
 * payment-start request to the web API. Once that request succeeds, the "PendingPayment"
 * preference is set to "Y". From then on, both the page appearing and the button press go straight
 * to PayConfirmation instead of starting another payment.
 */
using System;
using System.Net;
using Xamarin.Forms;
using Acr.UserDialogs;
using Newtonsoft.Json;
using System.Net.Http;
using Xamarin.Essentials;
using ECommerceApp.Libraries;
using System.Threading.Tasks;

namespace ECommerceApp.Views
{
    public partial class CheckOut : ContentPage
    {

        HttpClient _client = new HttpClient();

        public CheckOut()
        {
            InitializeComponent();

            // double.Parse throws if "paytotal" holds non-numeric text; "0,0" groups thousands, so
            // 150000 shows as 150,000.
            lbl_amount.Text = "AMOUNT PAYABLE:\n UGX " + double.Parse(Preferences.Get("paytotal", "0")).ToString("0,0");
        }

        protected override void OnAppearing()
        {

            // The push is not awaited, so base.OnAppearing runs while navigation is still in
            // progress.
            if (Preferences.Get("PendingPayment", "N") == "Y")
            {
                Navigation.PushAsync(new PayConfirmation());
            }

            base.OnAppearing();

        }

        private async void cmdPayment_Clicked(object sender, EventArgs e)
        {

            try
            {

                //Reformat to preferred format if user precedes 0 with number
                if (txtPayPhone.Text.StartsWith("0"))
                    { 
                        // Swaps the leading 0 for the 256 prefix, e.g. 0772123456 becomes
                        // 256772123456, which is 12 characters and passes the check below.
                        txtPayPhone.Text = "256" + txtPayPhone.Text.Substring(1, txtPayPhone.Text.Length-1);
                }

                if (!txtPayPhone.Text.StartsWith("256") || txtPayPhone.Text.Length != 12)
                    throw new FormatException();

                if (Preferences.Get("PendingPayment", "N") == "Y")
                {
                    await Navigation.PushAsync(new PayConfirmation());
                }
                else
                {
                    await PayInitiator();
                }


            }
            catch (Exception)
            {

                // Every exception from the try block lands here, including a null phone Text, so
                // all of them show the phone-format message.
                UserDialogs.Instance.Alert("Invalid Phone No. Please follow format: 2567XXXXXXXX");

            }

        }

        protected async Task PayInitiator()
        {

            using (UserDialogs.Instance.Loading("Initiating Payment...", null, null, true))
            {

                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    try
                    {

                        string cmd;

                        // Only the order notes are URL-escaped; the phone, cart number and total
                        // go into the query string as stored.
                        cmd = MobileConfig.GetWebAddress() + string.Format("mobile_api.aspx?data=InitiatePay&payphone={0}&cartNo={1}&totalamount={2}&order_notes={3}",
                            txtPayPhone.Text, Preferences.Get("cartno", "0"), Preferences.Get("paytotal", "0"), Uri.EscapeDataString(txtOrderNotes.Text ?? ""));

                        var result = await _client.GetStringAsync(cmd);

                        UserDialogs.Instance.Alert(result);

                        // This flag routes later button presses and page appearances to
                        // PayConfirmation, so the payment is not started twice.
                        Preferences.Set("PendingPayment", "Y");
                        Preferences.Set("PayPhone", txtPayPhone.Text);

                        cmdPayment.Text = "COMPLETE CHECKOUT";

                        txtPayPhone.IsVisible = false;

                        await Navigation.PushAsync(new PayConfirmation());
                       
                    }
                    catch (Exception)
                    {

				        UserDialogs.Instance.Alert("Sorry. A connection to Sample Store could not be made. Check your link and try again");
						
                    }

                }
                else
                {

                    UserDialogs.Instance.Alert("Sorry! No Internet Connection");

                }

            }

        }

    }
}
