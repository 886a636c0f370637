/*
 * Pairs an integer mergeid with an integer dev_id as a plain data holder with no logic.
 */
namespace ZendeTix.Shared.Model 
{ 
    public class MergeIdAndDevid 
    { 
        public int mergeid { get; set; } 

        public int dev_id { get; set; } 
    } 
}
