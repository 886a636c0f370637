/*
 * Data for one map pin: identity, title, link, address, shop level with its icon, and the customer
 * and customer type it belongs to.
 */
using System;
using Xamarin.Forms;
using ZendeTix.Core.ViewModel;

namespace ZendeTix.Core.Model
{
    public class MapPin
    {
        public Guid PinID { get; set; }
        public string Title { get; set; }
        public string URL { get; set; }
        public string Address { get; set; }
        /// <summary>
        /// Nullable, so a pin can exist without coordinates.
        /// </summary>
        public double? Longitude { get; set; }
        public double? Latitude { get; set; }
        public int Level { get; set; }
        public string CustomerId { get; set; }
        public CustomerType Type { get; set; }
        public ImageSource ShopLevelIcon { get; set; }
    }
}
