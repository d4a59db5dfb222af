/*
 * One product category with its photo address and card and image heights for layouts. The heights
 * depend on the device idiom and are recomputed on each read.
 */
using System;

namespace ECommerceApp.Models
{
    using Xamarin.Forms;
    public  class CategoryModel
    {
        public int ID { get; set; }
        public String product_typ { get; set; }
        public String category_name { get; set; }
        public String description { get; set; }
        public String photo { get; set; }
        public string proce_range { get; set; }
        public string photoLink => $"http://service-portal.example/img/product-img/{photo}";
        /// <summary>
        /// Phone gives 150 and any other idiom gives 250.
        /// </summary>
        public int fcardHeight
        {
            get
            {
                if (Device.Idiom == TargetIdiom.Phone)
                { return 150; } else { return 250; };
            }
        }
        /// <summary>
        /// Phone gives 110 and any other idiom gives 220. This stays 40 below the phone card height
        /// and 30 below the larger one.
        /// </summary>
        public int fimageHeight
        {
            get
            {
                if (Device.Idiom == TargetIdiom.Phone)
                { return 110; } else { return 220; };
            }
        }
    }

}
