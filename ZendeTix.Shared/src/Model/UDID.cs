/*
 * Wraps one udid value, typed as int, unlike the string dev_udid in HouseIdAndDevUdid.
 */
namespace ZendeTix.Shared.Model 
{ 
    public class UDID 
    { 
        public int udid { get; set; } 
    } 
}
