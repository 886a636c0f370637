/*
 * Pairs an integer houseid with an integer dev_id as a plain data holder with no logic.
 */
namespace ZendeTix.Shared.Model 
{ 
    public class HouseIdAndDevid 
    { 
        public int houseid { get; set; } 

        public int dev_id { get; set; } 
    } 
}
