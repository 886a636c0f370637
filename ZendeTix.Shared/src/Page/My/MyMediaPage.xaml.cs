/*
 * Hosts the media screen. The constructor builds the XAML first, then sets a new MyMediaViewModel
 * as BindingContext, so bindings resolve against it.
 */
using Acr.UserDialogs; 
using Microsoft.AppCenter.Analytics; 
using Rg.Plugins.Popup.Services; 
using ZendeTix.Core.Foundation; 
using ZendeTix.Core.Helper; 
using ZendeTix.Core.Util; 
using ZendeTix.Shared.Helpers; 
using ZendeTix.Shared.ViewModel; 
using ZendeTix.Shared.Util; 
using Xamarin.Forms; 
using Xamarin.Forms.Xaml; 

namespace ZendeTix.Shared.Page.My 
{ 
    [XamlCompilation(XamlCompilationOptions.Compile)] 
    public partial class  MyMediaPage : ContentPage 
    { 
        private MyMediaViewModel vm = null; 
        /// <summary>
        /// Caches the cast; because the constructor sets BindingContext, the first access returns
        /// that MyMediaViewModel.
        /// </summary>
        private MyMediaViewModel ViewModel => vm ?? (vm = this.BindingContext as MyMediaViewModel); 

        public  MyMediaPage() 
        { 
            InitializeComponent(); 

            this.BindingContext = new MyMediaViewModel(); 
        } 
    } 
}
