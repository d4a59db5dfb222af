/*
 * One product review with its text, author, numeric rating, reply, product reference and date. It
 * also maps the rating to a star image file name.
 */
using System;

namespace ECommerceApp.Models
{
    public class ProductCommentModel
    {
        public string ID { get; set; }
        public string comment_text { get; set; }
        public String comment_by { get; set; }
        public int rating { get; set; }
        /// <summary>
        /// 1 to 4 map to star1.png through star4.png. Every other value falls through to star5.png,
        /// including 5, 0, negatives and anything above 5, so an unrated comment shows five stars.
        /// </summary>
        public String ratingImage
        {
            get
            {
                if (rating == 1)
                {
                    return "star1.png";
                }
                else if (rating == 2)
                {
                    return "star2.png";
                }
                else if (rating == 3)
                {
                    return "star3.png";
                }
                else if (rating == 4)
                {
                    return "star4.png";
                }
                else
                {
                    return "star5.png";
                }

            }

        }
        public string reply { get; set; }
        public string productID { get; set; }
        public DateTime comment_date { get; set; }
    }
}
