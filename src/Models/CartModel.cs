/*
 * One cart line as returned by the service, with raw amounts and derived properties that convert
 * them by an exchange rate. Each real_ property reads the Preferences key "Rate" on every access,
 * with 1.0 when it is unset, so a new rate shows up without reloading the cart.
 */
using System;
using Xamarin.Essentials;

namespace ECommerceApp.Models
{
    public class CartModel
    {
        public string ID { get; set; }
        public string cartID { get; set; }
        public string item_id { get; set; }
        public int itemID { get; set; }
        public string product_name { get; set; }
        public double price { get; set; }
        public string photo { get; set; }
        public double total { get; set; }
        public string item_size { get; set; }
        public string item_comments { get; set; }

        public string description { get; set; }
        public int qty { get; set; }
        public double total_amount { get; set; }

        /// <summary>
        /// Uses a fixed host rather than MobileConfig.PhotoLink. A null photo leaves only the
        /// folder address.
        /// </summary>
        public string photoLink => "https://media-host.example/img/product-img/" + photo;

        /// <summary>
        /// Example: price 5000 with Rate 0.0003 gives 1.5, and with no Rate stored it stays 5000.
        /// </summary>
        public double real_price => price * Preferences.Get("Rate", 1.0);

        public double real_total => total * Preferences.Get("Rate", 1.0);
        public double real_total_amount => total_amount * Preferences.Get("Rate", 1.0);
    }
}
