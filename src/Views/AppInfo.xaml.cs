/*
 * Builds a page under a fixed title that shows the caller's header in upper case above its info
 * text.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ECommerceApp.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AppInfo : ContentPage
    {
        public AppInfo(string header, string info)
		{
			// Must run first, so the labels set below exist.
			InitializeComponent ();
            Title = "Premium Quick Fix";
            lbl_header.Text = header.ToUpper();
            lbl_info.Text = info;
        }
    }
}
