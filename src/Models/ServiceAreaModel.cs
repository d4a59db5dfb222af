/*
 * One service region with its serial number, per-mileage fare and active status text.
 */
namespace ECommerceApp.Models
{
    public class ServiceAreaModel
    {
        public int Sno { get; set; }
        public string Region { get; set; }
        public double MilleageFare { get; set; }
        public string ActiveStatus { get; set; }
    }
}
