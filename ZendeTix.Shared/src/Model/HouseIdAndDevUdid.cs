/*
 * Pairs an integer houseid with a string dev_udid as a plain data holder with no logic.
 */
namespace ZendeTix.Shared.Model 
{ 
    public class HouseIdAndDevUdid 
    { 
        public int houseid { get; set; } 
        public string dev_udid { get; set; } 
    } 
}
