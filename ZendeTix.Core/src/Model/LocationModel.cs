/*
 * Data holder for a location lookup result: status and info code, province, city, area code and
 * rectangle, plus latitude and longitude kept as strings and a coordinate flag.
 */
using System.Xml.Serialization;

namespace ZendeTix.Core.Model
{
    public class LocationModel
    {
        public int status { get; set; }
        public string infocode { get; set; }
        public string province { get; set; }
        public string city { get; set; }
        public string adcode { get; set; }
        public string rectangle { get; set; }

        public string lat { get; set; }
        public string lng { get; set; }
        public bool HasCoordinate { get; set; }
    }
}
