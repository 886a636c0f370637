/*
 * Describes one share record: owner and share user ids, create and expiry times, an enable flag,
 * and ids of shared houses, merges and devices. Only phonenumber1 goes through ViewModelBase.Set;
 * phonenumber and the rest are plain auto-properties.
 */
using System; 
using ZendeTix.Core.Foundation; 
using Xamarin.Forms; 

namespace ZendeTix.Shared.Model 
{ 
    public class  reUserShares : ViewModelBase 
    { 
        public int id { get; set; } 
        public int userid { get; set; } 
        public int shareuserid { get; set; } 
        public DateTime createtime { get; set; } 
        public DateTime exprietime { get; set; } 
        public bool enable { get; set; } 
        public int sharehousesid { get; set; } 
        public int sharemergesid { get; set; } 
        public int sharedevsid { get; set; } 
        public string username { get; set; } 
        public string phonenumber { get; set; } 

        private string _phonenumber1; 
        public string phonenumber1 
        { 
            get { return _phonenumber1; } 
            set { Set(ref _phonenumber1, value); } 
        } 

        public string email { get; set; } 
    } 
}
