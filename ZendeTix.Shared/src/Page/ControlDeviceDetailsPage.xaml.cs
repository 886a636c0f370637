/*
 * Shows one control target's file list and sends remote commands to that target. The page is built
 * from either a device model or a merge model, and the view model becomes its binding context.
 * Every command handler reads SelectedTabIndex to choose which target id to use: 0 is the device,
 * 1 the merge, 2 the house. Remote commands open the WebSocket through wsConnect first and then
 * send through wsOperation. Deletes and reorders go through the view model on the main thread
 * under a loading overlay, and child file pages get AddFileAction so they can reload the list
 * after saving.
 */
using System;
using System.Threading.Tasks;
using Acr.UserDialogs;
using ZendeTix.Core;
using ZendeTix.Core.Helper;
using ZendeTix.Core.Interface;
using ZendeTix.Core.Util;
using ZendeTix.Shared.Model;
using ZendeTix.Shared.Resx;
using ZendeTix.Shared.Services;
using ZendeTix.Shared.ViewModel;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZendeTix.Shared.Page
{
    /// <summary>
    /// 屏幕控制
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ControlDeviceDetailsPage : ContentPage
    {
        /// <summary>
        /// 视图模型
        /// </summary>
        /// <value>The view model.</value>
        ControlDeviceDetailsViewModel vm;
        /// <summary>
        /// 屏幕控制 视图模型
        /// </summary>
        /// <value>The view model.</value>
        ControlDeviceDetailsViewModel ViewModel =>
            vm ?? (vm = BindingContext as ControlDeviceDetailsViewModel);

        /// <summary>
        /// 屏 Data
        /// </summary>
        /// <value>The 屏 data.</value>
        reDevsApiModel dataModel;
        /// <summary>
        /// 汇 Data
        /// </summary>
        /// <value>The 汇 data.</value>
        reMergeApiModel mergeModel;
        /// <summary>
        /// 屏幕控制（群组） Data
        /// </summary>
        /// <value>The 屏幕控制（群组） data.</value>
        reHouseBaseApiModel houseModel;

        /// <summary>
        /// Initializes a new instance of the <see cref="T:ZendeTix.Shared.Page.ControlDeviceDetailsPage"/> class.
        /// 屏幕控制 构造函数
        /// </summary>
        /// <param name="model">Model.</param>
        public ControlDeviceDetailsPage(reDevsApiModel model)
        {
            // InitializeComponent must run before InitViews, because InitViews wires events on
            // listFile, which the XAML creates. The dataModel field is kept because
            // EditPeriodTime_Tapped later passes it to the period list page.
            InitializeComponent();
            dataModel = model;
            // ViewModel reads BindingContext only on first access and caches it in vm, so a
            // BindingContext assigned later would not be seen by the handlers.
            BindingContext = new ControlDeviceDetailsViewModel(dataModel);
            InitViews();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="T:ZendeTix.Shared.Page.ControlDeviceDetailsPage"/> class.
        /// 汇
        /// </summary>
        /// <param name="mergeModel">Merge model.</param>
        public ControlDeviceDetailsPage(reMergeApiModel mergeModel)
        {
            // Same setup as the device constructor, but only the merge model is stored and handed
            // to the view model; dataModel is not set here.
            InitializeComponent();
            this.mergeModel = mergeModel;
            BindingContext = new ControlDeviceDetailsViewModel(mergeModel);
            InitViews();
        }

        private bool isInitialization;

        /// <summary>
        /// 初始化视图
        /// </summary>
        private void InitViews()
        {

            // iOS 11.0 以上，闪避SafeAreaInsets区域
            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(this, true);

            // 列表列表项选中事件
            listFile.ItemSelected += (sender, e) =>
            {
                // Clearing the selection stops a row from staying highlighted, so the list works
                // only as a tap surface. Setting null raises ItemSelected again, and that call
                // just sets null again.
                listFile.SelectedItem = null;
            };
            // 列表列表项点击事件
            listFile.ItemTapped += (sender, e) =>
            {
                // Tapping an already selected row raises no ItemSelected, so the selection is
                // cleared here too.
                listFile.SelectedItem = null;
            };

        }

        /// <summary>
        /// Raises the appearing event.
        /// 屏幕控制 列表
        /// 当页面显示时
        /// </summary>
        protected override void OnAppearing()
        {
            // This runs each time the page shows again, including when a pushed child page is
            // popped. The network check only sets the banner flag, and RefreshPage still runs
            // either way. RefreshPage refreshes only once NextRefreshTime has passed. With a null
            // view model, the ?? fallback reads DateTime.Now a second time, which is never
            // earlier, so the test is false. With NextRefreshTime at 10:05 and the time now 10:03,
            // the refresh is skipped.
            base.OnAppearing();

            // 如果网络可达
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                // 则无网络标志为离线，不显示异常横幅
                ViewModel.NetworkUnavailable = false;
            }
            // 否则网络不可达
            else
            {
                // 则无网络标志为在线，显示异常横幅
                ViewModel.NetworkUnavailable = true;
            }
            // 刷新页面
            RefreshPage();

        }

        /// <summary>
        /// 刷新页面
        /// </summary>
        private void RefreshPage()
        {
            // 如果现在时间大于下次刷新时间
            if (DateTime.Now > (ViewModel?.NextRefreshTime ?? DateTime.Now))
            {
                // 则执行命令
                ViewModel.RefreshCommand.Execute(null);
            }
        }

        /// <summary>
        /// 重启设备
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">E.</param>
        void ToolbarItemClicked(object sender, EventArgs e)
        {
            // 创建配置项 - 提示确认
            ConfirmConfig confirmConfig = new ConfirmConfig
            {
                Message = AppResources.Language_WhetherToRestartTheDevice,
                Title = AppResources.Language_AppName,
                OkText = AppResources.Language_Confirm,
                CancelText = AppResources.Language_Cancel,
                OnAction = async (c) =>
                {
                    // 移除遮罩
                    IsBusy = false;
                    // 如果选中事件存在，并且视图模型存在
                    if (c && ViewModel.IsNotNullOrEmpty())
                    {
                        // 连接  -  WebSocket（如果未连接）
                        await wsConnect.Instance.ConnectionWS();
                        // 设备ID
                        int devId = 0;
                        // 选中Tab下标
                        switch (ViewModel.SelectedTabIndex)
                        {
                            // The tab index is sent as controlType and also picks which model's id
                            // names the target. Any index other than 0, 1 or 2 leaves devId at 0,
                            // and the restart is still sent with that value.
                            case 0:
                                // 设备Id = 设备信息.Id
                                devId = ViewModel.DataModel.id;
                                break;
                            // On the merge tab, the id comes from ViewModel.MergeModel rather than
                            // the device data.
                            case 1:
                                // 设备Id = 汇.Id
                                devId = ViewModel.MergeModel.id;
                                break;

                            // On the house tab, ViewModel.HouseModel must be set, otherwise
                            // reading its id throws inside the dialog callback.
                            case 2:
                                // 设备Id = 群组.Id
                                devId = ViewModel.HouseModel.id;
                                break;
                        }
                        // 如果发送失败
                        if (!await wsOperation.Ws_ControlDeviceRestart(
                            userId: ConvertHelper.ObjToInt(UserSession.id), // 自增Id
                            controlType: ViewModel.SelectedTabIndex,        // 类型
                            deviceId: devId))                               // 设备Id
                        {
                            // 则显示提示信息 : 发送指令失败
                            Toast(AppResources.Languaue_SendInstructionFailed);
                            // A failed send shows a toast through this page's own Toast helper,
                            // and a successful send shows nothing.
                            return;
                        }
                    }
                    // Reached on cancel, on success, or when the view model is missing; the dialog
                    // just closes.
                    return;
                }
            };
            // 显示提示框
            UserDialogs.Instance.Confirm(confirmConfig);

        }

        /// <summary>
        /// Adds the file.
        /// 添加视频
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">E.</param>
        async void AddFile_Tapped(object sender, EventArgs e)
        {
            // 如果视图模型不存在
            if (ViewModel.IsNullOrEmpty())
            {
                // The view model comes from BindingContext, so if the extension check reports it
                // missing, the tap does nothing.
                return;
            }
            // 如果选中Tab下标 = 0
            // 并且 视图模型.设备信息.状态存在
            // && 视图模型.设备信息.状态.内存满标志 = 1
            if (ViewModel.SelectedTabIndex == 0 &&
                ViewModel.DataModel.State.IsNotNullOrEmpty() &&
                ViewModel.DataModel.State.MemoryFull == 1)
            {
                // 则显示提示信息 : 设备空间不足以添加视频
                ViewModel.Toast(AppResources.Language_InsufficientDeviceSpaceToAddVideo);
                // The memory-full check applies only on tab 0, because only DataModel.State
                // carries the flag; merge and house tabs go straight to the file page. Past this
                // point, a draft record is built. Its name comes from the current time in
                // yyyyMMdd_HHmmss form, it has a residence time of "1" and one play, and it
                // carries whichever of the three ids are set. AddFileAction is passed in so the
                // child page can reload the list through ExecuteRefreshCommandAsync(1, 999).
                return;
            }
            // 屏幕控制 屏幕视频 对象
            ControlDeviceDetailsFilePage screenDetailsFilePage =
                new ControlDeviceDetailsFilePage(new reFileAndDevsApiModel
                {
                    // 表 - 文件对象
                    file = new reFileApiModel
                    {
                        // 文件名 = 当前时间
                        filename = DateTime.Now.ToString("yyyyMMdd_HHmmss")
                    },
                    residencetime = "1",    // 驻留时间 : 1秒
                    playcount = 1,          // 播放次数 : 1次
                    devid = ViewModel.DataModel?.id,        // 设备Id
                    mergeid = ViewModel.MergeModel?.id,     // 汇Id
                    houseid = ViewModel.HouseModel?.id,     // 群组Id
                }, AddFileAction);
            // 将页面推入到导航堆栈顶部
            await NavigationHelper.PushAsync(Navigation, screenDetailsFilePage, false);
        }
        /// <summary>
        /// 添加文件动作
        /// </summary>
        public async void AddFileAction()
        {
            // 刷新列表
            await ViewModel.ExecuteRefreshCommandAsync(1, 999);
        }

        /// <summary>
        /// Edits the period time.
        /// 编辑时间段
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">E.</param>
        async void EditPeriodTime_Tapped(object sender, EventArgs e)
        {
            // Only tab 0 opens the period list; on the merge and house tabs this tap does nothing.
            switch (ViewModel.SelectedTabIndex)
            {
                case 0:
                    // The period list gets the dataModel field from the device constructor, not
                    // ViewModel.DataModel.
                    await NavigationHelper.PushAsync(
                        Navigation,
                        new PeriodTimeListPage(dataModel),
                        false);
                    break;
            }

        }

        /// <summary>
        /// Deletes the cliced.
        /// 删除按钮点击事件
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">E.</param>
        void Delete_Clicked(object sender, EventArgs e)
        {
            // 将发送器转换为ImageButton
            var button = sender as ImageButton;
            // 将命令参数数据转换为设备文件 类型
            reFileAndDevsApiModel fileModel =
                button.CommandParameter as reFileAndDevsApiModel;
            // 如果设备文件为空
            if (fileModel.IsNullOrEmpty())
            {
                // 则停止运行
                return;
            }

            // 创建配置项 - 提示确认
            ConfirmConfig confirmConfig = new ConfirmConfig
            {
                Message = AppResources.Language_DetermineToDeleteTheFile,
                Title = AppResources.Language_AppName,
                OkText = AppResources.Language_Confirm,
                CancelText = AppResources.Language_Cancel,
                OnAction = (c) =>
                {
                    // 如果选中事件存在
                    if (c)
                    {
                        // The dialog callback hops to the main thread before it shows the overlay
                        // and runs the view model's delete.
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            try
                            {
                                UserDialogs.Instance.ShowLoading();
                                // The short pause lets the loading overlay render before the
                                // delete request starts.
                                await Task.Delay(300);
                                // 执行删除命令
                                await ViewModel.DeleteCommand(fileModel);
                            }
                            catch (Exception)
                            {
                                // A failed delete is swallowed with no message. The overlay is
                                // hidden here and again in finally, so HideLoading runs twice on
                                // failure.
                                UserDialogs.Instance.HideLoading();
                            }
                            finally
                            {
                                // On success, this pause keeps the overlay up briefly after the
                                // delete returns, and then it is hidden.
                                await Task.Delay(300);
                                UserDialogs.Instance.HideLoading();
                            }
                        });
                    }
                    // A cancel returns without touching the list.
                    return;
                }
            };
            // 显示提示框
            UserDialogs.Instance.Confirm(confirmConfig);


        }

        /// <summary>
        /// Plaies the video cliced.
        /// 播放视频
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">E.</param>
        async void PlayVideo_Clicked(object sender, EventArgs e)
        {
            // 将发送器转换为ImageButton
            var button = sender as ImageButton;
            // 将命令参数数据转换为设备文件 类型
            reFileAndDevsApiModel fileModel =
                button.CommandParameter as reFileAndDevsApiModel;
            // 如果设备文件为空
            if (fileModel.IsNullOrEmpty())
            {
                // 则停止运行
                return;
            }
            // The connection is made before the ids are read, so it also happens when the ids
            // below end up 0 and nothing is sent.
            await wsConnect.Instance.ConnectionWS();

            // 设备Id
            int devId = 0;
            // 文件Id
            int fileId = 0;
            // 如果命令参数
            if (fileModel.IsNotNullOrEmpty())
            {
                // 选中Tab下标
                switch (ViewModel.SelectedTabIndex)
                {
                    // Here the ids come from the tapped row rather than from the view model. Tab 2
                    // has no case, so both ids stay 0 and the guard below skips sending.
                    case 0:
                        // 设备Id = 命令参数.Id
                        devId = fileModel.devid ?? 0;
                        // 文件Id = 命令参数.文件Id
                        fileId = fileModel.fileid ?? 0;
                        break;
                    // On the merge tab, the row's mergeid is used as the target. For example,
                    // mergeid 7 with fileid null gives fileId 0, and no command is sent.
                    case 1:
                        // 设备Id = 命令参数.汇Id
                        devId = fileModel.mergeid ?? 0;
                        // 文件Id = 命令参数.文件Id
                        fileId = fileModel.fileid ?? 0;
                        // Only a pair of positive ids is sent; a failed send shows the view
                        // model's toast rather than this page's.
                        break;
                }
                // 如果设备Id大于0, 并且文件Id大于0
                if (devId > 0 && fileId > 0)
                {
                    // 如果发送失败
                    if (!await wsOperation.Ws_ControlDevicePlayFile(
                        userId: ConvertHelper.ObjToInt(UserSession.id), // 自增Id
                        controlType: ViewModel.SelectedTabIndex,        // 类型
                        deviceId: devId,                                // 设备Id
                        fileId: fileId))                                // 文件Id
                    {
                        // 则显示提示信息 : 发送指令失败
                        ViewModel.Toast(AppResources.Languaue_SendInstructionFailed);
                    }
                }
            }
        }

        /// <summary>
        /// 调整序号 → 后移
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">E.</param>
        private void Down_Clicked(object sender, EventArgs e)
        {
            // 将发送器转换为ImageButton
            var button = sender as ImageButton;
            // 将命令参数数据转换为设备文件 类型
            reFileAndDevsApiModel fileModel =
                button.CommandParameter as reFileAndDevsApiModel;
            // 如果设备文件为空
            if (fileModel.IsNullOrEmpty())
            {
                // 则停止运行
                return;
            }
            // The row's fileid is passed with direction 1 to move it later in the order. A null
            // fileid is sent as 0.
            Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    UserDialogs.Instance.ShowLoading(AppResources.Language_InTheMobile);
                    // This pause lets the "moving" overlay render before the order update starts.
                    await Task.Delay(300);
                    // 修改设备文件顺序
                    await ViewModel.UpdateFileOrder(1, fileModel.fileid ?? 0);
                }
                catch (Exception)
                {
                    // An error is swallowed without a message; the overlay is hidden here and
                    // again in finally.
                    UserDialogs.Instance.HideLoading();
                }
                finally
                {
                    await Task.Delay(300);
                    // Hiding in finally clears the overlay after both success and failure.
                    UserDialogs.Instance.HideLoading();
                }
            });
        }

        /// <summary>
        /// 调整序号 → 前移
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">E.</param>
        private void Up_Clicked(object sender, EventArgs e)
        {
            // 将发送器转换为ImageButton
            var button = sender as ImageButton;
            // 将命令参数数据转换为设备文件 类型
            reFileAndDevsApiModel fileModel =
                button.CommandParameter as reFileAndDevsApiModel;
            // 如果设备文件为空
            if (fileModel.IsNullOrEmpty())
            {
                // 则停止运行
                return;
            }
            // This mirrors Down_Clicked with direction -1, which moves the file earlier in the
            // order.
            Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    UserDialogs.Instance.ShowLoading(AppResources.Language_InTheMobile);
                    // Up uses 225 ms pauses, while Down uses 300 ms.
                    await Task.Delay(225);
                    // 修改设备文件顺序
                    await ViewModel.UpdateFileOrder(-1, fileModel.fileid ?? 0);
                }
                catch (Exception)
                {
                    // As with Down, a failure is silent and HideLoading runs twice.
                    UserDialogs.Instance.HideLoading();
                }
                finally
                {
                    await Task.Delay(225);
                    UserDialogs.Instance.HideLoading();
                }
            });
        }

        /// <summary>
        /// Plaies the vudio avatar tapped.
        /// 播放视频 头像图片
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">E.</param>
        async void PlayVideoAvatar_Tapped(object sender, EventArgs e)
        {
            // 获取发送器对象
            var recognizer = e as TappedEventArgs;
            // 获取参数
            reFileAndDevsApiModel fileModel =
                recognizer.Parameter as reFileAndDevsApiModel;
            // 如果为空
            if (fileModel.IsNullOrEmpty())
            {
                // The row comes from TappedEventArgs.Parameter, which is the gesture's command
                // parameter, not from sender.
                return;
            }
            // Only files whose filetype equals FileType.模板 open the file page; tapping any other
            // type does nothing.
            if (fileModel.file.filetype != (int)FileType.模板)
            {
                // Non-matching file types stop here, before any navigation.
                return;
            }
            // 屏幕控制 屏幕视频 对象
            ControlDeviceDetailsFilePage screenDetailsFilePage =
                new ControlDeviceDetailsFilePage(fileModel, AddFileAction);
            // 将页面推入到导航堆栈顶部
            await NavigationHelper.PushAsync(Navigation, screenDetailsFilePage, false);
        }

        // 显示Toast信息
        public void Toast(string sMessage)
        {
            // IToast is looked up through DependencyService on each call, so each platform project
            // has to register an implementation.
            DependencyService.Get<IToast>().Send(sMessage);
        }

        /// <summary>
        /// Raises the left button[ event.
        /// 3D处理:向左按钮按下角度增加
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">E.</param>
        private async void LeftBtn_Clicked(object sender, EventArgs e)
        {
            // The connection is made before the tab is checked, so it is also opened on tabs that
            // send nothing.
            await wsConnect.Instance.ConnectionWS();
            // adjustType -1 is sent for the left button. The result of the send is ignored, so no
            // failure toast is shown, unlike restart and play.
            switch (ViewModel.SelectedTabIndex)
            {
                case 0:
                    // Tab 0 sends the angle change for the device id from ViewModel.DataModel.
                    await wsOperation.Ws_ControlDeviceAngle(
                        userId: ConvertHelper.ObjToInt(UserSession.id),
                        controlType: ViewModel.SelectedTabIndex,
                        deviceId: ViewModel.DataModel.id,
                        adjustType: -1);
                    break;
                case 1:
                    // Tab 1 sends the angle change for the merge id, and tab 2 below for the house
                    // id.
                    await wsOperation.Ws_ControlDeviceAngle(
                        userId: ConvertHelper.ObjToInt(UserSession.id),
                        controlType: ViewModel.SelectedTabIndex,
                        deviceId: ViewModel.MergeModel.id,
                        adjustType: -1);
                    break;

                case 2:
                    await wsOperation.Ws_ControlDeviceAngle(
                        userId: ConvertHelper.ObjToInt(UserSession.id),
                        controlType: ViewModel.SelectedTabIndex,
                        deviceId: ViewModel.HouseModel.id,
                        adjustType: -1);
                    break;
            }
        }

        /// <summary>
        /// Raises the right button clicked] event.
        /// 3D处理:向右按钮按下角度减少
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">E.</param>
        private async void RightBtn_Clicked(object sender, EventArgs e)
        {
            // As with the left button, the connection is made before the tab check.
            await wsConnect.Instance.ConnectionWS();
            // This mirrors LeftBtn_Clicked with adjustType 1. Indexes outside 0 to 2 send nothing,
            // and a failed send is not reported.
            switch (ViewModel.SelectedTabIndex)
            {
                case 0:
                    await wsOperation.Ws_ControlDeviceAngle(
                        userId: ConvertHelper.ObjToInt(UserSession.id),
                        controlType: ViewModel.SelectedTabIndex,
                        deviceId: ViewModel.DataModel.id,
                        adjustType: 1);
                    break;
                case 1:
                    await wsOperation.Ws_ControlDeviceAngle(
                        userId: ConvertHelper.ObjToInt(UserSession.id),
                        controlType: ViewModel.SelectedTabIndex,
                        deviceId: ViewModel.MergeModel.id,
                        adjustType: 1);
                    break;

                case 2:
                    await wsOperation.Ws_ControlDeviceAngle(
                        userId: ConvertHelper.ObjToInt(UserSession.id),
                        controlType: ViewModel.SelectedTabIndex,
                        deviceId: ViewModel.HouseModel.id,
                        adjustType: 1);
                    break;
            }
        }
    }
}
