/*
 * Plain data holder pairing a numeric error Code with its text Content.
 */
namespace ZendeTix.Shared.Model
{
    public class ErrorModels
    {
        public int Code { get; set; }
        public string Content { get; set; }
    }
}
