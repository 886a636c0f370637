/*
 * Keeps three bindable lists for a tabbed screen (devices, merges and houses) and adds to or
 * deletes from them through BusinessService requests. RefreshCommand and
 * ExecuteRefreshCommandAsync refill whichever list the tab index names from BaseDB. AddCommand
 * opens a ScannerPage, and HandleScanResult sends the scanned text as a ScanAddDev request. After
 * each change the bound list and the matching BaseDB list are edited in place, and a Refresh
 * message goes out through MessagingService. The public bScan flag ties AddCommand to
 * HandleScanResult so that one scanner page acts on a single scan.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using ZendeTix.Core;
using ZendeTix.Core.Foundation;
using ZendeTix.Core.Helper;
using ZendeTix.Core.Service;
using ZendeTix.Core.Util;
using ZendeTix.Shared.Business;
using ZendeTix.Shared.DB;
using ZendeTix.Shared.Helpers;
using ZendeTix.Shared.Model;
using ZendeTix.Shared.Services;
using ZendeTix.Shared.Page;
using ZendeTix.Shared.Resx;
using Xamarin.Forms;
using Acr.UserDialogs;
using ZXing;
using Microsoft.AppCenter.Crashes;
using FormsToolkit;

namespace ZendeTix.Shared.ViewModel
{
    public class DeviceListViewModel : ViewModelBase
    {
        /// <summary>
        /// 缓存
        /// </summary>
        private ObservableRangeCollection<reDevsApiModel> _dataList;
        /// <summary>
        /// Device rows for tab 0: ExecuteRefreshCommandAsync replaces them all at once, while the
        /// scan-add and delete paths change one item at a time.
        /// </summary>
        public ObservableRangeCollection<reDevsApiModel> DataList
        {
            get { return _dataList; }
            set { Set(ref _dataList, value); }
        }
        private ObservableRangeCollection<reMergeApiModel> _mergeList;
        /// <summary>
        /// Tab 1 rows, filled from BaseDB.GetMergeList and shortened by DelMerge deletions.
        /// </summary>
        public ObservableRangeCollection<reMergeApiModel> MergeList
        {
            get { return _mergeList; }
            set { Set(ref _mergeList, value); }
        }
        private ObservableRangeCollection<reHouseBaseApiModel> _houseList;
        /// <summary>
        /// Tab 2 rows, filled from BaseDB.GetHouseList and shortened by DelHouse deletions.
        /// </summary>
        public ObservableRangeCollection<reHouseBaseApiModel> HouseList
        {
            get { return _houseList; }
            set { Set(ref _houseList, value); }
        }
        public DateTime NextRefreshTime0 { get; set; }
        public DateTime NextRefreshTime1 { get; set; }
        public DateTime NextRefreshTime2 { get; set; }
        /// <summary>
        /// 构造函数
        /// </summary>
        public DeviceListViewModel()
        {
            // The three collections are created once here and afterwards only cleared and
            // refilled, so views bound to them keep the same instances.
            DataList = new ObservableRangeCollection<reDevsApiModel>();
            MergeList = new ObservableRangeCollection<reMergeApiModel>();
            HouseList = new ObservableRangeCollection<reHouseBaseApiModel>();
        }
        /// <summary>
        /// 刷新命令
        /// </summary>
        private ICommand refreshCommand;
        public ICommand RefreshCommand
        {
            // The command is built on first read and then cached. IsBusy stays raised for the
            // whole refresh, which makes AddCommand ignore taps meanwhile, and the finally block
            // clears it even when loading throws; the exception itself is swallowed without any
            // message.
            get { return refreshCommand ?? (refreshCommand = new Command(async () =>
            {
                try
                {
                    IsBusy = true;
                    switch (SelectedTabIndex)
                    {
                        case 0:
                            // Example: refreshing tab 1 at time T sets NextRefreshTime1 to T plus
                            // 15 minutes and leaves the other two untouched; an index outside 0 to
                            // 2 sets no time but still runs the refresh.
                            NextRefreshTime0 = DateTime.Now.AddMinutes(15);
                            break;
                        case 1:
                            NextRefreshTime1 = DateTime.Now.AddMinutes(15);
                            break;
                        case 2:
                            NextRefreshTime2 = DateTime.Now.AddMinutes(15);
                            break;
                        default:
                            break;
                    }

                    await ExecuteRefreshCommandAsync();
                     
                }
                catch (Exception)
                {
                }
                finally
                {
                    IsBusy = false;
                }
            })); }
        }
        /// <summary>
        /// A selectedTabIndex of -1 means the tab in SelectedTabIndex, and any other value picks
        /// the tab directly, so a call with 2 reloads houses whatever tab is shown. Page 1 with
        /// size 999 is the default, and indexes other than 0 to 2 do nothing.
        /// </summary>
        public async Task ExecuteRefreshCommandAsync(int selectedTabIndex = -1,int iPageIndex = 1, int iPageSize = 999)
        {
            int iSelectTab = selectedTabIndex == -1 ? SelectedTabIndex : selectedTabIndex;
            switch (iSelectTab)
            {
                case 0:
                    //设备列表
                    List<reDevsApiModel> dataList = await BaseDB.GetDevList(iPageIndex, iPageSize);

                    // Clear then AddRange replaces the contents in place, and the RefreshDevList
                    // message is sent only after the list is full again.
                    DataList.Clear();
                    DataList.AddRange(dataList);
                    MessagingService.Current.SendMessage("RefreshDevList");
                    break;
                case 1:
                    //自建合并
                    List<reMergeApiModel> mergeList = await BaseDB.GetMergeList(iPageIndex, iPageSize);
                    MergeList.Clear();
                    MergeList.AddRange(mergeList);
                    // Unlike the other two tabs, the merge message carries a bool, passed as false
                    // here and after a merge deletion.
                    MessagingService.Current.SendMessage<bool>("RefreshMergeList",false);
                    break;
                case 2:
                    //自建房间
                    List<reHouseBaseApiModel> houseList = await BaseDB.GetHouseList(iPageIndex, iPageSize);

                    HouseList.Clear();
                    HouseList.AddRange(houseList);
                    MessagingService.Current.SendMessage("RefreshHouseList");
                    break;
                default:
                    break;
            }
        }

        //新增
        private RelayCommand<reDevsApiModel> _addCommand;
        public RelayCommand<reDevsApiModel> AddCommand
        {
            get { return _addCommand ?? (_addCommand = new RelayCommand<reDevsApiModel>(async (model) =>
            {
                // Scanning is refused while a refresh holds IsBusy.
                if (IsBusy)
                    return;

                // bScan is cleared before the page is pushed so that this scanner's first result
                // is accepted; each tap makes a new ScannerPage with its own handler subscription.
                bScan = false;
                ScannerPage tmpScanPage = new ScannerPage();
                tmpScanPage.OnScanResult += HandleScanResult;
                await App.Navigation.PushAsync(tmpScanPage);  
            })); }
        }

        private readonly ZXing.Net.Mobile.Forms.ZXingScannerPage scanner;

        public event EventHandler BindingEvent;

        /// <summary>
        /// 扫描二维码
        /// </summary>
        /// <param name="result"></param>
        private void HandleScanResult(ZXing.Result result)
        {
            // Further results return here until AddCommand clears bScan again. The flag is set
            // before the UI work is queued, so repeat results that arrive while that work waits
            // are dropped too.
            if (bScan)
                return;
            bScan = true;
            // The rest runs on the main thread because it navigates and shows dialogs.
            Device.BeginInvokeOnMainThread(async () =>
            {
                // These extra properties go with every error that this handler reports to Crashes.
                var properties = new Dictionary<string, string>
                {
                    { "Class", "HomePageViewModel" },
                    { "Command", "DeviceListViewModel"}
                };

                try
                {
                    // The scanner page is closed before the request is made.
                    await App.Navigation.PopAsync();
                    ad<string> req = new ad<string>(result.Text);

                    UserDialogs.Instance.ShowLoading();
                    // The scanned text is the only payload of the ScanAddDev request.
                    ServiceResponse response = await BusinessService.Request("ScanAddDev", req);

                    if (response.Exception == null)
                    {
                        // An ApiResult in Message means the server refused the add. Any other
                        // Message is the device itself, turned into text and deserialized.
                        ApiResult result1 = response.Message as ApiResult;
                        if (result1 == null)
                        {
                            reDevsApiModel dev = JsonHelper.Deserialize<reDevsApiModel>(ConvertHelper.ObjToStr(response.Message));

                            // Only a device that passes StringHelper.IsNotNullOrEmpty is added;
                            // otherwise the add-failure toast is shown.
                            if (StringHelper.IsNotNullOrEmpty(dev))
                            {
                                // The device goes into both the bound list and the BaseDB cache so
                                // both stay in step without another fetch. A state pushed before
                                // this reply has already listed it under its id: that entry is
                                // replaced and its state kept.
                                reDevsApiModel pushed = BaseDB.devList.FirstOrDefault(x => x.id == dev.id);
                                dev.State = pushed?.State;
                                this.DataList.Add(dev);
                                BaseDB.devList.Add(dev);
                                BaseDB.devList.Remove(pushed);

                                MessagingService.Current.SendMessage("RefreshDevList");
                                UserDialogs.Instance.HideLoading();
                                Toast(AppResources.Language_AddSuccess);
                            }
                            else
                            {
                                Toast(AppResources.Language_AddFailure);
                            }
                        }
                        else
                        {
                            Toast(result1.errmsg);
                        }
                        // Each way out of the request calls HideLoading: success, refusal, network
                        // error or exception.
                        UserDialogs.Instance.HideLoading();
                    }
                    else
                    {
                        // A network-level failure adds the request name to the tracked properties
                        // and shows an alert instead of a toast.
                        properties.Add("Request", "ScanAddDev");
                        Crashes.TrackError(response.Exception, properties);
                        UserDialogs.Instance.HideLoading();
                        Alert(AppResources.Language_NetworkExceptionPleaseTryAgainLater, AppResources.Language_TheSystemPrompt, AppResources.Language_Confirm);
                    }
                }
                catch (Exception ex)
                {
                    // Any exception, including one from navigation or deserialization, is reported
                    // with the same properties and shown as a generic error toast.
                    Crashes.TrackError(ex, properties);
                    UserDialogs.Instance.HideLoading();
                    Toast(AppResources.Language_Error);
                }
            });
        }

        /// <summary>
        /// 永久删除云记录
        /// </summary>
        /// <returns></returns>
        public async Task DeleteCommandAsync(int ID)
        {
            // Deletes the record with this ID on the server for the tab in SelectedTabIndex. On
            // success it removes the record from both the bound list and the BaseDB list, then
            // sends that tab's refresh message. Success means Message is not an ApiResult and
            // ConvertHelper.ObjToBool gives true; an ApiResult shows its errmsg instead.
            ae<int> req = new ae<int>(ID);
            ServiceResponse response;
            switch (SelectedTabIndex)
            {
                case 0:
                    response = await BusinessService.Request("DelDev", req);
                    if (response.Exception == null)
                    {
                        ApiResult result1 = response.Message as ApiResult;
                        if (result1 == null)
                        {
                            if (ConvertHelper.ObjToBool(response.Message))
                            {
                                this.DataList.Remove(this.DataList.FirstOrDefault(x => x.id == ID));

                                BaseDB.devList.Remove(BaseDB.devList.FirstOrDefault(x => x.id == ID));

                                MessagingService.Current.SendMessage("RefreshDevList");
                                UserDialogs.Instance.HideLoading();
                                Toast(AppResources.Language_DeleteSuccess);
                            }
                            else
                            {
                                Toast(AppResources.Language_DeleteFailed);
                            }
                        }
                        else
                        {
                            Toast(result1.errmsg);
                        }
                    }
                    break;
                case 1:
                    response = await BusinessService.Request("DelMerge", req);
                    if (response.Exception == null)
                    {

                        ApiResult result1 = response.Message as ApiResult;
                        if (result1 == null)
                        {
                            if (ConvertHelper.ObjToBool(response.Message))
                            {
                                this.MergeList.Remove(this.MergeList.FirstOrDefault(x => x.id == ID));

                                BaseDB.mergeList.Remove(BaseDB.mergeList.FirstOrDefault(x => x.id == ID));

                                MessagingService.Current.SendMessage<bool>("RefreshMergeList", false);
                                UserDialogs.Instance.HideLoading();
                                Toast(AppResources.Language_DeleteSuccess);
                            }
                            else
                            {
                                Toast(AppResources.Language_DeleteFailed);
                            }
                        }
                        else
                        {
                            Toast(result1.errmsg);
                        }
                    }
                    break;
                case 2:
                    // A house's devices are handled before the house itself is deleted. Its device
                    // list is fetched first with page 1 and size 99999; an ApiResult shows its
                    // errmsg and ends the method, so DelHouse is not sent.
                    ac<int, int, int> header = new ac<int, int, int>(ID, 1, 99999);
                    ServiceResponse response1 = await BusinessService.Request("GetHouse_DevList", header);
                    ApiResult result = response1.Message as ApiResult;
                    if (result != null)
                    {
                        Toast(result.errmsg);
                        return;
                    }
                    // A null house or a null devs list gives an empty loop and goes straight on to
                    // DelHouse.
                    reHouseApiModel house = JsonHelper.Deserialize<reHouseApiModel>(ConvertHelper.ObjToStr(response1.Message));
                    
                    foreach(reDevsBaseApiModel tmpD in house?.devs ?? Enumerable.Empty<reDevsBaseApiModel>())
                    {
                        // The same file-list request, keyed by the house ID, is sent once per
                        // device. Example: 2 devices with 3 files each make 2 GetHouseFileList
                        // requests and 6 Ws_FileModify calls.
                        ac<int, int, int> reqFile = new ac<int, int, int>(ID, 1, 99999);
                        ServiceResponse responseFile = await BusinessService.Request("GetHouseFileList", reqFile);
                        // A Message that is not a List<reFileAndDevsApiModel>, such as an
                        // ApiResult, gives null, and no files are sent for that device.
                        List<reFileAndDevsApiModel> lstFiles = responseFile.Message as List<reFileAndDevsApiModel>;
                        // Failures are counted per device, so at most one toast is shown for each
                        // device that had a failed send.
                        int wsResultFailed = 0;
                        foreach (reFileAndDevsApiModel tmpF in lstFiles ?? new List<reFileAndDevsApiModel>())
                        {
                            // ConnectionWS(false) is called before every send. Each Ws_FileModify
                            // gets the session user id, the device id and the file id, with zeros
                            // in the other two places.
                            wsConnect.Instance.ConnectionWS(false);
                            bool bResponse = await wsOperation.Ws_FileModify(ConvertHelper.ObjToInt(UserSession.id), 0, tmpD.id, ConvertHelper.ObjToInt((object)tmpF.fileid), 0);
                            if (!bResponse)
                            {
                                wsResultFailed++;
                            }
                        }
                        //发送失败弹窗
                        if (wsResultFailed>0)
                        {
                            Toast(AppResources.Languaue_SendInstructionFailed);
                        }
                    }
                    

                    // DelHouse is sent whether or not the file instructions succeeded.
                    response = await BusinessService.Request("DelHouse", req);
                    if (response.Exception == null)
                    {

                        ApiResult result1 = response.Message as ApiResult;
                        if (result1 == null)
                        {
                            if (ConvertHelper.ObjToBool(response.Message))
                            {
                                this.HouseList.Remove(this.HouseList.FirstOrDefault(x => x.id == ID));

                                BaseDB.houseList.Remove(BaseDB.houseList.FirstOrDefault(x => x.id == ID));

                                MessagingService.Current.SendMessage("RefreshHouseList");
                                UserDialogs.Instance.HideLoading();
                                Toast(AppResources.Language_DeleteSuccess);
                            }
                            else
                            {
                                Toast(AppResources.Language_DeleteFailed);
                            }
                        }
                        else
                        {
                            Toast(result1.errmsg);
                        }
                    }
                    break;
                default:
                    break;
            }
        }

        private int _selectedTabIndex;
        /// <summary>
        /// Picks the tab for RefreshCommand, for ExecuteRefreshCommandAsync when it is called with
        /// -1, and for DeleteCommandAsync: 0 is devices, 1 merges and 2 houses.
        /// </summary>
        public int SelectedTabIndex
        {
            get { return _selectedTabIndex; }
            set { Set(ref _selectedTabIndex, value); }
        }

        /// <summary>
        /// True while no scanner waits for a result; only AddCommand sets it to false, and
        /// HandleScanResult sets it back on the first result.
        /// </summary>
        public bool bScan = true;
    }
}
