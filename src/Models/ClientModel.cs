/*
 * A user account record holding the login name and password, role, full names, contacts, photo
 * file name, country, city, physical and postal addresses, and the creation date.
 */
using System;

namespace ECommerceApp.Models
{
    public class ClientModel
    {
        public string user_name { get; set; }

        public string user_password { get; set; }

        public DateTime date_created { get; set; }

        public string user_role { get; set; }

        public string user_fullnames { get; set; }

        public string user_contacts { get; set; }

        public string photo { get; set; }

        public string country { get; set; }

        public string city { get; set; }

        public string phy_address { get; set; }

        public string post_address { get; set; }
    }
}
