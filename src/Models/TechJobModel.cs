/*
 * One technician job request: the client, date, region, details, assigned technician and provider,
 * status, cost, comments, service, location, service name, photo and contact. RealPhoto builds the
 * image address from the product-img folder, unlike ServicesModel, which uses svr-img for the same
 * kind of field.
 */
namespace ECommerceApp.Models
{
    using System;
    public class TechJobModel
    {
        public int ID { get; set; }
        public string client_id { get; set; }
        public DateTime request_date { get; set; }
        public string request_region { get; set; }
        public string job_details { get; set; }

        public string assigned_tech { get; set; }
        public string job_status { get; set; }
        public double job_cost { get; set; }
        public string job_comments { get; set; }

        public string service_id { get; set; }

        public string assigned_provider { get; set; }

        public string job_location { get; set; }

        public string ServiceName { get; set; }

        public string Photo { get; set; }

        public string RealPhoto => $"http://service-portal.example/img/product-img/{Photo}";

        public string Contact { get; set; }


    }
}
