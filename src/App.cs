/*
 * Starts the app with its main page inside a navigation stack.
 */
using Xamarin.Forms;

namespace ECommerceApp
{
    public partial class App : Application
    {
        public App()
        {
            MainPage = new NavigationPage(new MainPage());
        }
    }
}
