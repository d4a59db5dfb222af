// Stand-in for CarouselView.FormsPlugin (not served here): a view of ItemsSource's items through ItemTemplate, one at Position.
using System.Collections;
using Xamarin.Forms;

namespace CarouselView.FormsPlugin.Abstractions
{
    public class CarouselViewControl : View
    {
        /// <summary>
        /// Plain properties here, where the plugin uses bindable ones.
        /// </summary>
        public IEnumerable ItemsSource { get; set; }
        public int Position { get; set; }
        public DataTemplate ItemTemplate { get; set; }
    }
}
