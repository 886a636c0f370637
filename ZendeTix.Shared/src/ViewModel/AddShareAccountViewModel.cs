/*
 * Adds a shared account: one command opens a phone-sharing entry page, and another opens a QR
 * scanner whose first result is sent to the server as a share code. The bScan flag ties the
 * scanner to the handler so only one result per scan session is processed, and the outcome is
 * shown as a toast before the scanner page is popped.
 */
using ZendeTix.Core.Foundation;
using ZendeTix.Core.Service;
using ZendeTix.Shared.Resx;
using ZendeTix.Shared.DB;
using ZendeTix.Shared.Model;
using FormsToolkit;
using System;
using Xamarin.Forms;
using ZendeTix.Shared.Page;
using ZendeTix.Shared.Business;
using ZXing;
using ZendeTix.Core.Helper;
using ZendeTix.Shared.Services;
using Xamarin.Essentials;

namespace ZendeTix.Shared.ViewModel
{
    public class AddShareAccountViewModel : ViewModelBase
    {
        UserInfoViewModel Model = new UserInfoViewModel();
        RelayCommand _addShortcutCommand;
        /// <summary>
        /// The command is built on first access and cached; it returns at once while IsBusy is set.
        /// </summary>
        public RelayCommand AddShortcutCommand => _addShortcutCommand ?? (_addShortcutCommand = new RelayCommand(async () =>
        {
            if (IsBusy)
            {
                return;
            }
            Begin("loading...");

            EnterPhoneSharingPage1 EnterPhoneSharingPage1 = new EnterPhoneSharingPage1();
            await App.Navigation.PushAsync(EnterPhoneSharingPage1);

            End();
        }));
        public Action<ZXing.Result> OnScanResult;
        /// <summary>
        /// true means no scan is awaited; UsedToGuideThe sets it to false before opening the
        /// scanner, and HandleScanResult sets it back on the first result.
        /// </summary>
        public bool bScan = true;


        RelayCommand _UsedToGuideThe;
        public RelayCommand UsedToGuideThe => _UsedToGuideThe ?? (_UsedToGuideThe = new RelayCommand(async () =>
        {
            if (IsBusy)
            {
                return;
            }

            //轮询返回依旧扫码
            bScan = false;
            ScannerPage scannerPage = new ScannerPage();
            scannerPage.OnScanResult += HandleScanResult;
            await App.Navigation.PushAsync(scannerPage);

        }));


        /// <summary>
        /// Scanners can report several results in a row; the bScan check drops every result after
        /// the first, so three quick reads of one code send one AddUserShares request.
        /// </summary>
        private void HandleScanResult(ZXing.Result result)
        {
            if (bScan)
            {
                return;
            }
            bScan = true;

            Device.BeginInvokeOnMainThread(async () =>
            {
                var mAddShare = new { ShareCode = result.Text };

                var serviceResponse = await BusinessService.Request("AddUserShares", mAddShare);
                if (serviceResponse.Exception == null)
                {
                    ApiResult ApiResult = serviceResponse.Message as ApiResult;
                    // A null ApiResult means success; other results carry an errcode. Codes other
                    // than 1060 and 1048 leave the scanner page open with no message.
                    if (ApiResult == null)
                    {
                        Toast(AppResources.Language_ShareSuccess);
                        //成功后退出界面
                        await App.Navigation.PopAsync();
                    }
                    else
                    {
                        if (ApiResult.errcode== "1060")
                        {
                            Toast(AppResources.Language_UnableToShareMyself);
                            await App.Navigation.PopAsync();
                        }
                        if (ApiResult.errcode== "1048")
                        {
                            Toast(AppResources.Language_TheShareAlreadyExists);
                            await App.Navigation.PopAsync();
                        }

                    }

                }
                else
                {
                    Toast(AppResources.Language_AddFailed);
                    await App.Navigation.PopAsync();
                }

            });
        }

        public MainViewModel MainVM
        {
            get
            {
                return AppViewModel.MainVM;
            }
        }
    }
}
