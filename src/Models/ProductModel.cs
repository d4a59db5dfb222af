/*
 * One catalogue product with display properties derived on each read. The price is converted with
 * the "Rate" preference and prefixed with the "Currency" preference. The name is upper-cased, the
 * photo address is built from the file name, and card and image heights are doubled-or-larger on
 * non-phone devices.
 */
using System;
using ECommerceApp.Libraries;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace ECommerceApp.Models
{
    public class ProductModel
    {

        public int ID { get; set; }

        public int categoryID { get; set; }

        public string product_name { get; set; }

        public double price { get; set; }

        public string description { get; set; }

        public string available_qty { get; set; }

        public string photo { get; set; }

        public string owner { get; set; }

        public string photo_aray { get; set; }

        public string photoLink => $"http://service-portal.example/img/product-img/{photo}";

        /// <summary>
        /// Defaults are UGX and 1.0. The "0,0" format rounds to whole units with culture group
        /// separators, so price 12500 at Rate 1.0 shows "UGX 12,500".
        /// </summary>
        public string price_data => $"{Preferences.Get("Currency", "UGX")} {(price * Preferences.Get("Rate", 1.0)).ToString("0,0")}";

        /// <summary>
        /// ToUpper needs product_name to be set, because a null name throws here.
        /// </summary>
        public string productname => product_name.ToUpper();

        //-------------- Dimensions ---------------//

        public int cardHeight => Device.Idiom == TargetIdiom.Phone ? 220 : 440;

        /// <summary>
        /// The phone and other-idiom pairs are 220/440 for the card and 170/340 for the image. The
        /// f-variants below are 230/360 and 170/340.
        /// </summary>
        public int imageHeight => Device.Idiom == TargetIdiom.Phone ? 170 : 340;

        public int fcardHeight => Device.Idiom == TargetIdiom.Phone ? 230 : 360;

        public int fimageHeight => Device.Idiom == TargetIdiom.Phone ? 170 : 340;
    }
}
