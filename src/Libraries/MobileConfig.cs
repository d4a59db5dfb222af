/*
 * Static app-wide settings: base addresses for the web service, the technician API, the
 * exchange-rate API and the product and user image folders, plus the app name and a
 * device-dependent height. The fields are public and writable, so the two getters return whatever
 * value is assigned when they are called.
 */
using Xamarin.Forms;

namespace ECommerceApp.Libraries
{
    class MobileConfig
    {
        public static string AppLink = "http://service-portal.example/mobile/";
        public static string TechLink = "http://service-portal.example/mobile/techapi.aspx";
        public static string RateLink = "https://api.exchangeratesapi.io/";
        public static string PhotoLink = "http://service-portal.example/img/product-img/";
        public static string UserPhotoLink = "http://service-portal.example/img/user-img/";
        public static string AppName = "Sample Service Store";

        public static string GetWebAddress()
        {
            return AppLink;
        }



        public static string GetPhotoAddress()
        {
            return PhotoLink;
        }

        /// <summary>
        /// Phones get 1600 and any other idiom, such as a tablet or desktop, gets 2400. The value
        /// is re-evaluated on each read.
        /// </summary>
        public static int latestItemHeight => Device.Idiom == TargetIdiom.Phone ? 1600 : 2400;

    }
}
