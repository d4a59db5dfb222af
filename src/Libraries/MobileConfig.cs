using Xamarin.Forms;

namespace ECommerceApp.Libraries
{
    class MobileConfig
    {
        public static string ApplInk = "http://service-portal.example/mobile/";
        public static string TechLink = "http://service-portal.example/mobile/techapi.aspx";
        public static string RateLink = "https://api.exchangeratesapi.io/";
        public static string PhotolInk = "http://service-portal.example/img/product-img/";
        public static string UserPhotolInk = "http://service-portal.example/img/user-img/";
        public static string AppName = "Sample Service Store";

        public static string GetWebAddress()
        {
            return ApplInk;
        }



        public static string GetPhotoAddress()
        {
            return PhotolInk;
        }

        public static int latestItemHeight => Device.Idiom == TargetIdiom.Phone ? 1600 : 2400;

    }
}
