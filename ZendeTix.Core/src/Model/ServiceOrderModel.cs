/*
 * Flat data holder for one service order between a farmer and an expert. It carries the order
 * number and time, the prescription, both parties' names, images and video call IDs, ratings,
 * coupons, location and the display text for the status button.
 */
using System;

namespace ZendeTix.Core.Model
{
    public class ServiceOrderModel
    {
        public Guid ID { get; set; } 
        public string OrderNumber { get; set; }
        public DateTime? CreateTime { get; set; }

        public string PreScriptionTitle { get;set;}
        public string ExpertName { get;set;}
        public string ExpertVideoCallID { get; set; }
        public string FarmerVideoCallID { get; set; }
        public string StatusName { get; set; }
        public string FarmerName { get;set;}
        public string FarmerAddress { get; set; }
        public string ExpertHeadImage { get; set; }
        public string FarmerHeadImage { get;set;}
        /// <summary>
        /// Nullable ratings and score keep "not yet rated" apart from a rating of zero.
        /// </summary>
        public decimal? FarmerEvaluate { get; set; }
        public decimal? PrescriptionEvaluate { get; set; }
        public Guid? PrescriptionId { get; set; }

        public decimal? Score { get; set; }
        public string FarmerID { get; set; }

        public string ExpertID { get; set; }


        /// <summary>
        /// Coupons use double, while ratings and coordinates use decimal.
        /// </summary>
        public double CouponForFarmer { get; set; } 


        public double CouponForExpert { get; set; }

        /// <summary>
        /// Not nullable, so an order without a position reads as 0, 0.
        /// </summary>
        public decimal Lat { get; set; }

        public decimal Long { get; set; }

        public string Region { get; set; }

        public string OutlineImage { get;set;}

        public string SelectedImage { get;set;}

        public string Evaluate { get; set; }

        public string StatusButtonText { get; set; }
    }
}
