/*
 * One shipping option: destination, delivery type, notes, base amount and extra charge.
 * delivery_name returns delivery_type unchanged.
 */
namespace ECommerceApp.Models
{
    public class ShippingModel
    {
        public int ID { get; set; }

        public string destination { get; set; }

        public string delivery_type { get; set; }

        public string notes { get; set; }

        public double amount { get; set; }
        
        public double extra_charge { get; set; }

        public string delivery_name => delivery_type;

    }
}
