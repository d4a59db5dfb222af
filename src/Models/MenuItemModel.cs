/*
 * One menu entry whose image, name and description are all set through the constructor. Note the
 * argument order: image first, then name, then description.
 */
namespace ECommerceApp.Models
{
    public class MenuItemModel
    {
        public string ItemName { get; set; }
        public string ItemDescription { get; set; }
        public string ItemImage { get; set; }
        public MenuItemModel(string img, string nm, string desc)
        {
            this.ItemName = nm;
            this.ItemDescription = desc;
            this.ItemImage = img;
        }
    }
}
