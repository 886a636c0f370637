/*
 * Holds three integer counts, devcount, mydevcount and shareddevcount, and enforces no rule that
 * links them.
 */
namespace ZendeTix.Shared.Model 
{ 
    public class  reDevsCountApiModel 
    { 
        public int devcount { get; set; } 
        public int mydevcount { get; set; } 
        public int shareddevcount { get; set; } 
    } 
}
