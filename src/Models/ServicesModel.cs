/*
 * One offered service, whose image address uses the svr-img folder. Its card and image heights are
 * 150 and 110 on phones and 250 and 220 on other idioms.
 */
namespace ECommerceApp.Models
{
    using Xamarin.Forms;
    public class ServicesModel
    {
        public int ServiceID { get; set; }
        public string ServiceName { get; set; }
        public string Description { get; set; }
        public string Photo { get; set; }
        public string RealPhoto => $"http://service-portal.example/img/svr-img/{Photo}";

        public int fcardHeight => Device.Idiom == TargetIdiom.Phone ? 150 : 250;

        public int fimageHeight => Device.Idiom == TargetIdiom.Phone ? 110 : 220;
    }
}
