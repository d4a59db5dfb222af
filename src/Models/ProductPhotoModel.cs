/*
 * An additional product photo, linked to its product by productID, with a full image address built
 * from the file name.
 */
namespace ECommerceApp.Models
{
    public class ProductPhotoModel
    {
        public int ID { get; set; }
        public int productID { get; set; }
        public string photo { get; set; }
        public string photoLink => $"http://service-portal.example/img/product-img/{photo}";
    }
}
