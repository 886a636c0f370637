/*
 * Code-behind for a page that shows one house's details and its media file list, bound to a
 * ControlHouseDetailsViewModel built from the house model passed in. File-row handlers take the
 * row's reFileAndDevsApiModel and either call view-model methods (delete, reorder, refresh) behind
 * a loading dialog, or open the websocket through wsConnect and send a device instruction through
 * wsOperation (restart, play file, rotate), tagged with the session user id and the selected tab
 * index. The page reloads on appearing once the view model's NextRefreshTime has passed, and again
 * whenever the file page calls back into AddFileAction.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using ZendeTix.Shared.Services;
using ZendeTix.Shared.ViewModel;
using ZendeTix.Shared.Resx;
using ZendeTix.Core;
using ZendeTix.Core.Control;
using ZendeTix.Core.Helper;
using ZendeTix.Core.Util;
using ZendeTix.Shared.Model;
using Xamarin.Forms.Xaml;
using Acr.UserDialogs;

namespace ZendeTix.Shared.Page
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ControlHouseDetailsPage : ContentPage
    {
        ControlHouseDetailsViewModel vm;
        /// <summary>
        /// Caches the BindingContext cast on first use; if BindingContext is not a
        /// ControlHouseDetailsViewModel the cast yields null, vm stays null and the cast is retried
        /// on the next access.
        /// </summary>
        ControlHouseDetailsViewModel ViewModel => vm ??= BindingContext as ControlHouseDetailsViewModel;
        reHouseBaseApiModel houseModel;
        public ControlHouseDetailsPage(reHouseBaseApiModel houseModel)
        {
            InitializeComponent();

            this.houseModel = houseModel;

            // Must be set before anything reads ViewModel, since the property caches the first
            // non-null context it sees.
            BindingContext = new ControlHouseDetailsViewModel(houseModel);

            On<iOS>().SetUseSafeArea(true);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            RefreshPage();
        }

        void RefreshPage()
        {
            // The left DateTime.Now is read before the fallback one, so a null view model gives a
            // false comparison and no refresh; a NextRefreshTime still in the future also skips
            // it.
            if (DateTime.Now > (ViewModel?.NextRefreshTime ?? DateTime.Now))
            {
                ViewModel.RefreshCommand.Execute(null);
            }
        }
        void ToolbarItemClicked(object sender, EventArgs e)
        {
            ConfirmConfig confirmConfig = new ConfirmConfig();
            confirmConfig.Message = AppResources.Language_WhetherToRestartTheDevice;
            confirmConfig.Title = AppResources.Language_AppName;
            confirmConfig.OkText = AppResources.Language_Confirm;
            confirmConfig.CancelText = AppResources.Language_Cancel;
            // c is true only when the user pressed the OK button; IsBusy is cleared for either
            // choice.
            confirmConfig.OnAction = async (c) =>
            {
                IsBusy = false;
                if (c && ViewModel.IsNotNullOrEmpty())
                {
                    // The socket connection is requested before every instruction, so each send
                    // works even after the connection dropped.
                    await wsConnect.Instance.ConnectionWS();
                    var deviceNumber = ViewModel.HouseModel.id;
                    // The house id is sent as the device number, together with the session user id
                    // converted by ObjToInt and the active tab index.
                    bool result = await wsOperation.Ws_ControlDeviceRestart(UserSession.id.ObjToInt(),
                        ViewModel.SelectedTabIndex, deviceNumber);
                    // A false send result only raises a toast; the dialog has already closed by
                    // then.
                    if (!result)
                    {
                        ViewModel.Toast(AppResources.Languaue_SendInstructionFailed);
                    }
                }
            };
            UserDialogs.Instance.Confirm(confirmConfig);
        }
        /// <summary>
        /// Add media files
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        async void AddFile_Tapped(object sender, EventArgs e)
        {
            if (ViewModel.IsNullOrEmpty())
            {
                return;
            }
            // Opens the file editor with a blank record: its filename is the current time in
            // yyyyMMdd_HHmmss form, residence time "1", one play, devid and mergeid 0, tied to
            // this house; AddFileAction runs when that page reports back.
            var filePage = new ControlDeviceDetailsFilePage(new reFileAndDevsApiModel()
            {
                file = new reFileApiModel()
                {
                    filename = DateTime.Now.ToString("yyyyMMdd_HHmmss")
                },
                residencetime = "1",
                playcount = 1,
                devid = 0,
                mergeid = 0,
                houseid = ViewModel.HouseModel?.id
            }, AddFileAction);

            await NavigationHelper.PushAsync(Navigation, filePage, false);
        }
        /// <summary>
        /// Media page callback
        /// </summary>
        public async void AddFileAction()
        {
            // Reloads the list with the arguments 1 and 999, after a file is added or edited
            // through ControlDeviceDetailsFilePage.
            await ViewModel.ExecuteRefreshCommandAsync(1, 999);
        }

        /// <summary>
        /// Delete media files
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void Delete_Clicked(object sender, EventArgs e)
        {
            var imgBtn = sender as ImageButton;
            // The row's file model travels in the button's CommandParameter; a null or empty model
            // ends the handler with nothing sent.
            var fileModel = imgBtn.CommandParameter as reFileAndDevsApiModel;
            if (fileModel.IsNullOrEmpty())
            {
                return;
            }
            ConfirmConfig confirmConfig = new ConfirmConfig();
            confirmConfig.Message = AppResources.Language_DetermineToDeleteTheFile;
            confirmConfig.Title = AppResources.Language_AppName;
            confirmConfig.OkText = AppResources.Language_Confirm;
            confirmConfig.CancelText = AppResources.Language_Cancel;
            confirmConfig.OnAction = (c) =>
            {
                if (c)
                {
                    // Loading dialog and deletion run on the main thread, after the confirm dialog
                    // has closed.
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        try
                        {
                            UserDialogs.Instance.ShowLoading();
                            // The short delay lets the loading indicator draw before the delete
                            // work starts.
                            await Task.Delay(25);
                            await ViewModel.DeleteCommand(fileModel);
                        }
                        catch (Exception)
                        {
                            // Exceptions are swallowed here; the finally block hides the loading
                            // dialog in both the success and the failure case.
                            UserDialogs.Instance.HideLoading();
                        }
                        finally
                        {
                            UserDialogs.Instance.HideLoading();
                        }
                    });
                }
            };
            UserDialogs.Instance.Confirm(confirmConfig);
        }

        /// <summary>
        /// Play media files
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        async void PlayVideo_Clicked(object sender, EventArgs e)
        {
            var imgBtn = sender as ImageButton;
            var fileModel = imgBtn.CommandParameter as reFileAndDevsApiModel;
            if (fileModel.IsNullOrEmpty())
            {
                return;
            }
            //Play media files
            await wsConnect.Instance.ConnectionWS();
            // The play instruction goes out only while DayNightEnabled is true; otherwise the
            // connection is opened but nothing is sent.
            if (ViewModel.DayNightEnabled)
            {
                bool result = await wsOperation.Ws_ControlDevicePlayFile(UserSession.id.ObjToInt(),
                    ViewModel.SelectedTabIndex, fileModel.houseid ?? 0, fileModel.fileid ?? 0);
                if (!result)
                {
                    ViewModel.Toast(AppResources.Languaue_SendInstructionFailed);
                }
            }
        }
        /// <summary>
        /// Set index down
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void Down_Clicked(object sender, EventArgs e)
        {
            var imgBtn = sender as ImageButton;
            var fileModel = imgBtn.CommandParameter as reFileAndDevsApiModel;
            if (fileModel.IsNullOrEmpty())
            {
                return;
            }
            Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    UserDialogs.Instance.ShowLoading(AppResources.Language_InTheMobile);
                    await Task.Delay(25);
                    // A step of +1 moves the file one place down the order; Up_Clicked passes -1
                    // for the opposite move.
                    await ViewModel.UpdateFileOrder(1, fileModel.fileid ?? 0);
                }
                catch (Exception)
                {
                    UserDialogs.Instance.HideLoading();
                }
                finally
                {
                    UserDialogs.Instance.HideLoading();
                }
            });
        }
        /// <summary>
        /// Set index up
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void Up_Clicked(object sender, EventArgs e)
        {
            var imgBtn = sender as ImageButton;
            var fileModel = imgBtn.CommandParameter as reFileAndDevsApiModel;
            if (fileModel.IsNullOrEmpty())
            {
                return;
            }
            Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    UserDialogs.Instance.ShowLoading(AppResources.Language_InTheMobile);
                    await Task.Delay(25);
                    // Same flow as Down_Clicked, with the order step -1.
                    await ViewModel.UpdateFileOrder(-1, fileModel.fileid ?? 0);
                }
                catch (Exception)
                {
                    UserDialogs.Instance.HideLoading();
                }
                finally
                {
                    UserDialogs.Instance.HideLoading();
                }
            });
        }
        /// <summary>
        /// Play video
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        async void PlayVideoAvatar_Tapped(object sender, EventArgs e)
        {
            // The tapped item arrives as the tap gesture's parameter rather than a button's
            // CommandParameter.
            var reDevsAndFileModel = (e as Xamarin.Forms.TappedEventArgs).Parameter as reFileAndDevsApiModel;
            if (reDevsAndFileModel.IsNullOrEmpty())
            {
                return;
            }
            // Only files whose filetype equals FileType.模板 open the editor; taps on any other type
            // are ignored.
            if (reDevsAndFileModel.file.filetype != (int)FileType.模板)
            {
                return;
            }
            // Reuses AddFileAction so the list reloads after the existing file is edited.
            await NavigationHelper.PushAsync(Navigation, new ControlDeviceDetailsFilePage(reDevsAndFileModel, AddFileAction), false);
        }
        /// <summary>
        /// Left
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        async void LeftBtn_Clicked(object sender, EventArgs e)
        {
            await wsConnect.Instance.ConnectionWS();
            // An angle step of -1 turns the device left and RightBtn_Clicked sends +1; the send
            // result is not checked, so a failed rotation shows no toast.
            await wsOperation.Ws_ControlDeviceAngle(UserSession.id.ObjToInt(),
                ViewModel.SelectedTabIndex, ViewModel.HouseModel.id, -1);
        }
        /// <summary>
        /// right
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        async void RightBtn_Clicked(object sender, EventArgs e)
        {
            await wsConnect.Instance.ConnectionWS();
            await wsOperation.Ws_ControlDeviceAngle(UserSession.id.ObjToInt(),
                ViewModel.SelectedTabIndex, ViewModel.HouseModel.id, 1);
        }

        private void Switch_Toggled(object sender, ToggledEventArgs e)
        {

        }
    }
}
