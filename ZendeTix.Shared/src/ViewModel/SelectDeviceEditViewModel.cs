/*
 * Final step of placing a device into a merge. On save, the device model, including its x and y,
 * is added to the parent merge's DataList. When the merge already has a positive ID, an
 * AddDevToMerge request is sent first. Afterwards ClearPage removes the device selection, edit and
 * scanner pages from the navigation stack.
 */
using System;
using System.Linq;
using ZendeTix.Core;
using ZendeTix.Core.Configuration;
using ZendeTix.Core.Foundation;
using ZendeTix.Core.Helper;
using ZendeTix.Core.Util;
using ZendeTix.Shared.Business;
using ZendeTix.Shared.DB;
using ZendeTix.Shared.Model;
using ZendeTix.Shared.Page;
using ZendeTix.Shared.Resx;
using Xamarin.Forms;

namespace ZendeTix.Shared.ViewModel
{
    public class SelectDeviceEditViewModel : ViewModelBase
    {
        /// <summary>
        /// Static, so every instance shares it: each two-argument construction overwrites it, and
        /// the parameterless constructor keeps whatever was set last.
        /// </summary>
        public static MergeEditViewModel parentVM;

        private reMergeAndDevApiModel _model;
        public reMergeAndDevApiModel Model
        {
            get => _model;
            set => Set(ref _model, value);
        }

        public SelectDeviceEditViewModel()
        {
        }
        public SelectDeviceEditViewModel(MergeEditViewModel vm, reMergeAndDevApiModel model)
        {
            parentVM = vm;
            Model = model;
        }

        private RelayCommand _saveCommand;
        public RelayCommand SaveCommand
        {
            get => _saveCommand ?? (_saveCommand = new RelayCommand(async () =>
            {
                if (parentVM.ID > 0)
                {
                    //网络请求 
                    var data = new { x = Model.x, y = Model.y, deviceid = Model.id, udid = Model.udid, mergeid = parentVM.ID };
                    var result = await BusinessService.Request("AddDevToMerge", data);
                    if (result.Exception == null)
                    {
                        // The device is added only when the reply deserializes to a non-empty
                        // reDevsApiModel; otherwise, including on a request exception, the page
                        // stays open with no message.
                        if (JsonHelper.Deserialize<reDevsApiModel>(ConvertHelper.ObjToStr(result.Message)).IsNotNullOrEmpty())
                        {
                            parentVM.DataList.Add(Model);
                            ClearPage();
                        }
                    }
                }
                else
                {
                    // With no positive merge ID the device is added locally without a request.
                    parentVM.DataList.Add(Model);
                    ClearPage();
                }
            }));
        }

        public static void ClearPage()
        {
            // Loops over a copy of the stack because RemovePage changes NavigationStack during the
            // loop; pages of any other type stay on the stack.
            foreach (var page in App.Navigation.NavigationStack.ToList())
            {
                var pages = App.Navigation.NavigationStack.ToList();
                var editPage = page as SelectDeviceEditPage;
                if (editPage.IsNotNullOrEmpty()) { App.Navigation.RemovePage(editPage); }
                var selectPage = page as SelectDevicePage;
                if (selectPage.IsNotNullOrEmpty()) { App.Navigation.RemovePage(selectPage); }
                var scannerPage = page as ScannerPage;
                if (scannerPage.IsNotNullOrEmpty()) { App.Navigation.RemovePage(scannerPage); }
            }
        }
    }
}
