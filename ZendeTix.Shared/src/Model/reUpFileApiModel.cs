/*
 * Upload result that holds a URL, five path strings, a frame count and a nullable FileID that
 * stays null when no value is given.
 */
namespace ZendeTix.Shared.Model
{
    public class reUpFileApiModel
    {
        public string url { get; set; }
        public string path { get; set; }
        public string cuttingpath { get; set; }
        public string thumbnailpath { get; set; }
        public string fsppath { get; set; }
        public string zippath { get; set; }
        public int FrameCount { get; set; }
        public int? FileID { get; set; }
    }
}
