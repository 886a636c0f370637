/*
 * Map marker data: coordinates as plain doubles, a draggable flag, a level, and the address broken
 * down from province to township.
 */
namespace ZendeTix.Core.Model
{
    public class MarkerData
    {
        public double Longitude { get; set; }
        public double Latitude { get; set; }
        public bool IsDraggable { get; set; }
        public int Level { get; set; }

        public string Address { get; set; }
        public string Province { get; set; }
        public string City { get; set; }
        public string District { get; set; }
        public string Township { get; set; }
    }
}
