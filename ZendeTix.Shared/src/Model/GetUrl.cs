/*
 * Holds one id and six URL strings as plain settable properties; nothing here checks, builds or
 * combines the URLs.
 */
namespace ZendeTix.Shared.Model
{
    public class GetUrl
    {
        public int id { get; set; }
        public string api_url { get; set; }
        public string socket_url { get; set; }
        public string media_url { get; set; }
        public string message_url { get; set; }
        public string spare_url { get; set; }
        public string base_url { get; set; }
    }
}
