/*
 * Shows a popup over device details that either closes every popup or opens a file page to add
 * media for the device. The popup reads a ControlDeviceDetailsViewModel from BindingContext, which
 * the caller must set before any tap. Adding a file hands AddFileAction to the new page as a
 * callback, so that page can trigger a reload of the details view model.
 */
using System; 
using Rg.Plugins.Popup.Extensions; 
using Rg.Plugins.Popup.Services; 
using ZendeTix.Core.Helper; 
using ZendeTix.Core.Util; 
using ZendeTix.Shared.Animations; 
using ZendeTix.Shared.Helpers; 
using ZendeTix.Shared.Model; 
using ZendeTix.Shared.Util; 
using ZendeTix.Shared.ViewModel; 
using Xamarin.Forms; 
using Xamarin.Forms.Xaml; 

namespace ZendeTix.Shared.Page.Controls 
{ 
    [XamlCompilation(XamlCompilationOptions.Compile)] 
    public partial class  MyMediaPopupPage : Rg.Plugins.Popup.Pages.PopupPage 
    { 
        private ControlDeviceDetailsViewModel vm = null; 
        /// <summary>
        /// Casts BindingContext on first access and caches the result. A later BindingContext
        /// change is not seen, while a null cast is retried on the next access.
        /// </summary>
        private ControlDeviceDetailsViewModel ViewModel => vm ?? (vm = this.BindingContext as ControlDeviceDetailsViewModel); 

        public MyMediaPopupPage() 
        { 
            InitializeComponent(); 

            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(this, true); 
        } 

        private async void Cancel_Tapped1(object sender, EventArgs e) 
        { 
            await PopupNavigation.Instance.PopAllAsync(); 
        } 

        private async void AddFile_Tapped(object sender, EventArgs e) 
        { 
            if (StringHelper.IsNullOrEmpty(ViewModel)) return; 
            // Blocks adding only on tab 0 and only when a State exists; for example,
            // SelectedTabIndex 0 with MemoryFull 1 shows a toast and returns.
            if (ViewModel.SelectedTabIndex == 0 && StringHelper.IsNotNullOrEmpty(ViewModel.DataModel.State) && ViewModel.DataModel.State.MemoryFull == 1) 
            { 
                ViewModel.Toast(Resx.AppResources.Language_InsufficientDeviceSpaceToAddVideo); 
                return; 
            } 

            // Prefills the entry: filename is local time as yyyyMMdd_HHmmss, residencetime "1" and
            // playcount 1; each id stays null when its model is missing.
            var page = new ControlDeviceDetailsFilePage(new reFileAndDevsApiModel() { file = new reFileApiModel() { filename = DateTime.Now.ToString("yyyyMMdd_HHmmss") }, residencetime = "1", playcount = 1, devid = ViewModel.DataModel?.id, mergeid = ViewModel.MergeModel?.id, houseid = ViewModel.HouseModel?.id }, AddFileAction); 
            await NavigationHelper.PushAsync(this.Navigation, page, false); 
        } 

        //添加返回回调，父级会话刷新 
        public async void AddFileAction() 
        { 
            await ViewModel.ExecuteRefreshCommandAsync(1, 999); 
        } 
    } 
}
