/*
 * Plain data class for one order line: which product was ordered, how many, at what price and
 * total, with store and delivery-type fields.
 */
namespace ECommerceApp.Models
{
    public class Order
    {
        public int Order_Id { get; set; }

        public int Order_No { get; set; }

        public int Product_Id { get; set; }

        public string Product_Name { get; set; }

        public string Product_PhotoLink { get; set; }

        public int Quantity { get; set; }

        public double Product_Price { get; set; }

        public double Total_Amount { get; set; }

        public int Store_Id { get; set; }

        public string DelType { get; set; }
    }
}
