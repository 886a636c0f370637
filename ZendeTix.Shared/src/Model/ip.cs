/*
 * Flat record whose fourteen properties are all strings, including lat, lon and zip, so any
 * numeric use needs parsing by the caller; status is stored as received and not read here.
 */
namespace ZendeTix.Shared.Model
{
    public class ip
    {
        public string As { get; set; }
        public string city { get; set; }
        public string country { get; set; }
        public string countryCode { get; set; }
        public string isp { get; set; }
        public string lat { get; set; }
        public string lon { get; set; }
        public string org { get; set; }
        public string query { get; set; }
        public string region { get; set; }
        public string regionName { get; set; }
        public string status { get; set; }
        public string timezone { get; set; }
        public string zip { get; set; }
    }
}
