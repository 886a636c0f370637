/*
 * Describes a shortcut record. Only name routes its changes through ViewModelBase.Set; every other
 * property is a plain auto-property, so Set's logic never runs when those change.
 */
using System; 
using Xamarin.Forms; 
using ZendeTix.Core.Foundation; 

namespace ZendeTix.Shared.Model 
{ 
    public class  reShortCut : ViewModelBase 
    { 
        public int id { get; set; } 
        public int userid { get; set; } 
        public int type { get; set; } 
        public int originalid { get; set; } 
        public DateTime createdatetime { get; set; } 

        /// <summary>
        /// Backing field for name; write it through the name setter so that Set's logic runs.
        /// </summary>
        private string _name; 
        public string name 
        { 
            get { return _name; } 
            set { Set(ref _name, value); } 
        } 

        public string image11 { get; set; } 
        public Color bgcolor { get; set; } 
        public string color2 { get; set; } 
    } 
}
