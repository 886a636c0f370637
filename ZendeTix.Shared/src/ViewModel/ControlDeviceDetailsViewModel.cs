/*
 * Drives a page that controls one device (tab index 0) or one merge group (tab index 1) and lists
 * the files on it. Each constructor picks the target model, sets SelectedTabIndex, subscribes to
 * upload-progress and play-state messages from wsConnect, and runs ExecuteInitCommand, which seeds
 * the controls from the device's reported state and then sets IsInitialization. Once that flag is
 * set, the Slider, DayNight and Switch setters and the left and right commands send control
 * instructions through wsOperation. Each send uses the id of whichever model SelectedTabIndex
 * selects. The file list comes from BusinessService requests; deleting or reordering a file sends
 * a file-modify instruction and then reloads the list.
 */
namespace ZendeTix.Shared.ViewModel {
    using ZendeTix.Core.Foundation;
    using ZendeTix.Shared.Business;
    using ZendeTix.Shared.Model;
    using ZendeTix.Shared.Model.ws;
    using ZendeTix.Shared.Services;
    using ZendeTix.Shared.Resx;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using Xamarin.Forms;
    using ZendeTix.Core.Service;
    using Microsoft.AppCenter.Crashes;
    using System.Windows.Input;
    using ZendeTix.Core.Util;
    using ZendeTix.Core;
    using FormsToolkit;

    /// <summary>
    /// SelectedTabIndex is the state every sending member shares: 0 picks DataModel.id, 1 picks
    /// MergeModel.id and 2 picks HouseModel.id, and any other value leaves the id at 0.
    /// </summary>
    public class ControlDeviceDetailsViewModel : ViewModelBase 
    {

        /// <summary>
        /// List bound to the page. A refresh replaces its contents, and the messenger handlers in
        /// Subscribe change its items in place.
        /// </summary>
        private ObservableRangeCollection<reFileAndDevsApiModel> _dataList;
        public ObservableRangeCollection<reFileAndDevsApiModel> DataList
        {
            get { return _dataList; }
            set
            {
                Set(ref _dataList, value);
            }
        }
        /// <summary>
        /// Device being controlled, set by the first constructor; it is read when SelectedTabIndex
        /// is 0 and by the progress handler.
        /// </summary>
        private reDevsApiModel _dataModel;
        public reDevsApiModel DataModel
        {
            get { return _dataModel; }
            set
            {
                Set(ref _dataModel, value);
            }
        }
        /// <summary>
        /// Merge group being controlled, set by the second constructor and read when
        /// SelectedTabIndex is 1.
        /// </summary>
        private reMergeApiModel _mergeModel;
        public reMergeApiModel MergeModel
        {
            get { return _mergeModel; }
            set
            {
                Set(ref _mergeModel, value);
            }
        }

        /// <summary>
        /// Target read when SelectedTabIndex is 2; neither constructor assigns it.
        /// </summary>
        private reHouseBaseApiModel _houseModel;
        public reHouseBaseApiModel HouseModel
        {
            get { return _houseModel; }
            set
            {
                Set(ref _houseModel, value);
            }
        }

        /// <summary>
        /// Gate for the sending setters. It stays false while ExecuteInitCommand assigns DayNight
        /// and Switch from the device state, so those assignments update the page without sending
        /// instructions back to the device.
        /// </summary>
        public bool IsInitialization { get; set; }
        /// <summary>
        /// File count as text. The constructors start it at "0", and a successful refresh sets it
        /// to the loaded list's count.
        /// </summary>
        private string _FileNumber;
        public string FileNumber
        {
            get { return _FileNumber; }
            set
            {
                Set(ref _FileNumber, value);
            }
        }


        #region----标签操作----

        //Tab当前下标
        private int _selectedTabIndex;
        /// <summary>
        /// 0 for a device, 1 for a merge group, 2 for the HouseModel target. It also chooses which
        /// list request ExecuteRefreshCommandAsync makes.
        /// </summary>
        public int SelectedTabIndex
        {
            get { return _selectedTabIndex; }
            set
            {
                Set(ref _selectedTabIndex, value);
            }
        }

        /// <summary>
        /// ExecuteInitCommand sets this from the device's online state on tab 0 and to true on tabs
        /// 1 and 2.
        /// </summary>
        private bool _onOffEnabled;
        public bool OnOffEnabled
        {
            get { return _onOffEnabled; }
            set
            {
                Set(ref _onOffEnabled, value);
            }
        }

        /// <summary>
        /// Follows the online state on tab 0 at initialization; on tab 1 the Switch setter keeps it
        /// equal to the switch position.
        /// </summary>
        private bool _dayNightEnabled;
        public bool DayNightEnabled
        {
            get { return _dayNightEnabled; }
            set
            {
                Set(ref _dayNightEnabled, value);
            }
        }

        /// <summary>
        /// The device constructor sets this to true; the merge constructor leaves it at the default
        /// false.
        /// </summary>
        private bool _IsVisible;
        public bool IsVisible
        {
            get { return _IsVisible; }
            set
            {
                Set(ref _IsVisible, value);
            }
        }
        #endregion



        #region -----旋转开关-----

        /// <summary>
        /// Slider value at the last send, so each send carries a relative angle rather than an
        /// absolute one.
        /// </summary>
        private int _lastSlider;
        private int _Slider;
        /// <summary>
        /// Rotation control. After initialization, each change sends the difference from the
        /// previous sent value: if _lastSlider is 30 and the slider moves to 45, an angle of 15 is
        /// sent and _lastSlider becomes 45.
        /// </summary>
        public int Slider
        {
            get
            {
                return _Slider;
            }
            set
            {
                if (_Slider == value)
                {
                    return;
                }
                if (Set(ref _Slider, value))
                {
                    var current = _Slider;
                }
                // Changes made before IsInitialization is true do not update _lastSlider, so the
                // first send afterwards includes them. From the starting 0, a slider at 10 that
                // moves to 20 sends 20.
                if (IsInitialization)
                {
                    int ID = 0;
                    wsConnect.Instance.ConnectionWS(false);
                    // The DayNight and Switch setters check ID > 0 before sending; this path has
                    // no such check.
                    switch (SelectedTabIndex)
                    {
                        case 0:
                            ID = DataModel.id;
                            break;
                        case 1:
                            ID = MergeModel.id;
                            break;
                        case 2:
                            ID = HouseModel.id;
                            break;
                    }
                    var angle = _Slider - _lastSlider;
                    _lastSlider = _Slider;
                    // The arguments are the session user id converted to int, the tab index as the
                    // target kind, the selected id and the relative angle.
                    wsOperation.Ws_ControlDeviceAngle(ConvertHelper.ObjToInt(UserSession.id), SelectedTabIndex, ID, angle);
                }
            }
        }

        #endregion

        #region-----地址满亮度提示语-----
        /// <summary>
        /// Set to a parenthesised warning when the device state reports MemoryFull as 1; otherwise
        /// it stays null.
        /// </summary>
        private string _memoryFull;
        public string MemoryFull
        {
            get { return _memoryFull; }
            set
            {
                Set(ref _memoryFull, value);
            }
        }
        #endregion

        #region ----昼夜picker控件----
        /// <summary>
        /// Three items with IDs 0, 1 and 2, built in each constructor with localized stop, play and
        /// suspended names.
        /// </summary>
        public IEnumerable<RadioItem> RadioGroupSource { get; }
        /// <summary>
        /// Two items whose IDs are the eBrightness Light and Dark values. ExecuteInitCommand picks
        /// from these instances, so the reference comparison in DayNight matches them.
        /// </summary>
        public IEnumerable<RadioItem> DayAndNight { get; }
        private RadioItem _dayNight;
        /// <summary>
        /// Day/night picker selection. Its ID, an eBrightness value, is what gets sent as the
        /// brightness instruction.
        /// </summary>
        public RadioItem DayNight
        {
            get { return _dayNight; }
            set
            {
                // A cleared selection is ignored, so the picker resetting to null neither changes
                // the stored item nor sends anything.
                if (value == null)
                {
                    return;
                }
                // RadioItem defines no equality of its own, so this compares references: choosing
                // the same list item again does nothing.
                if (_dayNight == value)
                {
                    return;
                }
                if (Set(ref _dayNight, value))
                {
                    try
                    {
                        if (IsInitialization)
                        {
                            int ID = 0;
                            wsConnect.Instance.ConnectionWS(false);
                            switch (SelectedTabIndex)
                            {
                                case 0:
                                    ID = DataModel.id;
                                    break;
                                case 1:
                                    ID = MergeModel.id;
                                    break;
                                case 2:
                                    ID = HouseModel.id;
                                    break;
                            }
                            // On tab 2 without HouseModel, or with a model id of 0, no instruction
                            // is sent, though the new selection is still stored.
                            if (ID > 0)
                            {
                                // The call's boolean result decides whether the failure toast
                                // appears; the selected item's ID is the brightness value sent.
                                var res = wsOperation.Ws_ControlDeviceBrightness(ConvertHelper.ObjToInt(UserSession.id), SelectedTabIndex, ID, DayNight.ID).Result;
                                if (!res)
                                {
                                    Toast(AppResources.Languaue_SendInstructionFailed);
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {

                    }
                }
            }
        }
        #endregion

        #region ------开关开-----

        private bool _switch;
        /// <summary>
        /// On/off switch. It is assigned from the device state during initialization and sends an
        /// open or close instruction when changed afterwards.
        /// </summary>
        public bool Switch
        {
            get
            {
                return _switch;
            }
            set
            {
                if (_switch == value)
                {
                    return;
                }
                // The field is stored first because the code below reads Switch and must see the
                // new position.
                Set(ref _switch, value);
                if (IsInitialization)
                {
                    try
                    {
                        int ID = 0;
                        wsConnect.Instance.ConnectionWS(false);
                        // Only tabs 0 and 1 have cases here, so on tab 2 the ID stays 0 and the
                        // guard below skips the send.
                        switch (SelectedTabIndex)
                        {
                            case 0:
                                ID = DataModel.id;
                                break;
                            case 1:
                                ID = MergeModel.id;
                                
                                // On a merge group, the day/night picker is usable only while the
                                // switch is on.
                                if (Switch)
                                {
                                    DayNightEnabled = true;
                                }
                                else
                                {
                                    DayNightEnabled = false;
                                }
                                break;
                        }
                        if (ID > 0)
                        {
                            // Sends the new open state. A false result only raises a toast; Switch
                            // keeps its new value.
                            var res = wsOperation.Ws_ControlDeviceOpen(ConvertHelper.ObjToInt(UserSession.id), SelectedTabIndex, ID, Switch).Result;
                            if (!res)
                            {
                                Toast(AppResources.Languaue_SendInstructionFailed);
                            }
                        }
                    }
                    catch (Exception ex)
                    {

                    }
                }
            }
        }
        #endregion


        #region ----增删改查----
        /// <summary>
        /// Builds the page for a single device. Subscribe runs before ExecuteInitCommand, and
        /// ExecuteInitCommand must run last because it sets IsInitialization after seeding DayNight
        /// and Switch. A null model name leaves the title ending in "-".
        /// </summary>
        public ControlDeviceDetailsViewModel(reDevsApiModel DataModel)
        {
            _dataList = new ObservableRangeCollection<reFileAndDevsApiModel>();
            _FileNumber = "0";
            //初始化单选菜单
            var RadioGroup = new List<RadioItem>()
            {
                new RadioItem() { ID = 0, Name = AppResources.Language_Stop },
                new RadioItem() { ID = 1, Name = AppResources.Language_Play},
                new RadioItem() { ID = 2, Name = AppResources.Language_Suspended }
            };
            RadioGroupSource = RadioGroup;

            var DayAndNightGroup = new List<RadioItem>()
            {
                new RadioItem() { ID = (int)eBrightness.Light, Name = AppResources.Language_Daytime },
                new RadioItem() { ID = (int)eBrightness.Dark, Name = AppResources.Language_Night}
            };
            DayAndNight = DayAndNightGroup;
            IsVisible = true;
            // Assigned before ExecuteInitCommand, which reads DataModel.State for tab 0.
            this.DataModel = DataModel;
            SelectedTabIndex = 0;
            Title = AppResources.Language_ControlDeviceDditor + "-" + DataModel?.name;
            Subscribe();
            ExecuteInitCommand();
        }

        /// <summary>
        /// Builds the page for a merge group. Unlike the device constructor, it leaves IsVisible
        /// false and DataModel null.
        /// </summary>
        public ControlDeviceDetailsViewModel(reMergeApiModel MergeModel)
        {
            _dataList = new ObservableRangeCollection<reFileAndDevsApiModel>();
            _FileNumber = "0";
            //初始化单选菜单
            var RadioGroup = new List<RadioItem>()
            {
                new RadioItem() { ID = 0, Name = AppResources.Language_Stop },
                new RadioItem() { ID = 1, Name = AppResources.Language_Play},
                new RadioItem() { ID = 2, Name = AppResources.Language_Suspended}
            };
            RadioGroupSource = RadioGroup;

            var DayAndNightGroup = new List<RadioItem>()
            {
                new RadioItem() { ID = (int)eBrightness.Light, Name =  AppResources.Language_Daytime},
                new RadioItem() { ID = (int)eBrightness.Dark, Name =  AppResources.Language_Night}
            };
            DayAndNight = DayAndNightGroup;
            this.MergeModel = MergeModel;
            SelectedTabIndex = 1;
            Title = AppResources.Language_ControlMerge + "-" + MergeModel?.name;
            Subscribe();
            ExecuteInitCommand();
        }
        #endregion


        #region----注册订阅---
        /// <summary>
        /// Registers this instance for two messages from wsConnect. Both handlers change items
        /// already in DataList and never add or remove items.
        /// </summary>
        private void Subscribe()
        {
            // Applies only when DataModel has a nonzero id. For a merge page DataModel is null, so
            // id is a null int?, its ToString() gives "", and the check stops before DataModel.id
            // is read.
            MessagingCenter.Subscribe<wsConnect, UploadProgress>(this, "a", (model, data) =>
            {
                var id = DataModel?.id;
                if (id.ToString() != "" && DataModel.id != 0)
                {
                    foreach (var item in DataList)
                    {
                        // Every item with the reported fileid is updated; items that do not match
                        // are left as they are.
                        if (item.fileid == data.FileID)
                        {
                            item.hidden = true;
                            // A Percentage of 37 gives progress 0.37 and the label "37%". At 100
                            // or more, hidden is set back to false.
                            var percentage = ConvertHelper.ObjToInt(data.Percentage);
                            item.progress = ConvertHelper.ObjToDouble(percentage) / 100.0;
                            item.percentage1 = data.Percentage.ToString() + "%";
                            if (data.Percentage >= 100)
                            {
                                item.hidden = false;
                            }
                        }
                    }
                }
            });
            // Marks each item whose fileid matches the reported one as playing and clears the flag
            // on all others, so one message resets the whole list.
            MessagingCenter.Subscribe<wsConnect, DevStateModel>(this, "PlayCurrentFile", (model, data) =>
            {
                foreach (var item in DataList)
                {
                    if (item.fileid == data.FileID)
                    {
                        item.Play = true;
                    }
                    else
                    {
                        item.Play = false;
                    }
                }
            });
        }
        #endregion


        #region -----刷新数据-----
        /// <summary>
        /// Set to now plus fifteen minutes each time RefreshCommand runs.
        /// </summary>
        public DateTime NextRefreshTime;
        private ICommand refreshCommand;
        /// <summary>
        /// Created on first access and reused. It sets IsBusy, waits one second and loads the full
        /// list. On platforms other than iOS and Android no load happens, but the delay and busy
        /// flag still apply.
        /// </summary>
        public ICommand RefreshCommand
        {
            get
            {
                return refreshCommand =
                  refreshCommand ?? new Command(async () =>
                  {
                      try
                      {
                          IsBusy = true;
                          NextRefreshTime = DateTime.Now.AddMinutes(15);
                          await Task.Delay(1000);
                          if (Device.RuntimePlatform == Device.iOS)
                          {
                              await ExecuteRefreshCommandAsync(1, 999);
                          }
                          else if (Device.RuntimePlatform == Device.Android)
                          {
                              // On Android the load runs on a worker thread, and the bound list is
                              // refilled on the main thread. On iOS it is awaited directly on the
                              // calling context.
                              await Task.Run(async () =>
                              {
                                  await ExecuteRefreshCommandAsync(1, 999);
                              });
                          }
                      }
                      catch (Exception ex)
                      {

                      }
                      finally
                      {
                          IsBusy = false;
                      }
                  });
            }
        }
        /// <summary>
        /// Loads the file list for the current tab: 0 posts "GetDevFileList" with devid, 1 posts
        /// "GetMergeFileList" with mergeid, and other tabs do nothing. A Message that casts to
        /// ApiResult is treated as an error whose errmsg is toasted; otherwise a list of files is
        /// expected.
        /// </summary>
        public async Task ExecuteRefreshCommandAsync(int iPageIndex = 1, int iPageSize = 999)
        {
            switch (SelectedTabIndex)
            {
                case 0:
                    if (StringHelper.IsNotNullOrEmpty(DataModel))
                    {
                        var request = new
                        {
                            devid = DataModel.id,
                            pageindex = iPageIndex,
                            pagesize = iPageSize
                        };
                        var result = await BusinessService.Request("GetDevFileList", request);
                        // When the request reports an exception, nothing is shown and the current
                        // list stays.
                        if (result.Exception == null)
                        {
                            var model = result.Message as ApiResult;
                            if (model == null)
                            {
                                var _DataList = result.Message as List<reFileAndDevsApiModel>;
                                // A missing list leaves DataList and FileNumber unchanged;
                                // an empty one empties them.
                                if (_DataList != null)
                                {
                                    foreach (var item in _DataList)
                                    {
                                        // The template URL must be built before the next statement
                                        // overwrites filepath. For example, fileurl "X/" and
                                        // filepath "up\a" give "X/up/a".
                                        if (item.file.filetype == (int)FileType.模板)
                                        {
                                            item.file.tempfileurl = item.file.fileurl.Replace("\\", "/") + item.file.filepath.Replace("\\", "/");
                                        }
                                        // After this, filepath holds fileurl followed by the
                                        // thumbnail path with backslashes turned into slashes, so
                                        // it points at the thumbnail rather than the file.
                                        item.file.filepath = item.file.fileurl + "".Replace("\\", "/") +
                                            (item.file.thumbnailpath).Replace("\\", "/");
                                        // Files still uploading start hidden with their progress
                                        // filled in: a percentage of 40 gives progress 0.4 and
                                        // "40%". Finished files keep their defaults.
                                        if (item.percentage != 100)
                                        {
                                            item.hidden = true;
                                            item.progress = ConvertHelper.ObjToDouble(item.percentage) / 100.0;
                                            item.percentage1 = item.percentage + "%";
                                        }
                                    }
                                    // The list is replaced as a whole, because each refresh loads
                                    // every file in one page of up to 999. The bound count and list
                                    // change on the main thread, as the load may run on a worker.
                                    Device.BeginInvokeOnMainThread(() =>
                                    {
                                        FileNumber = _DataList.Count.ToString();
                                        DataList.Clear();
                                        DataList.AddRange(_DataList);
                                    });
                                }
                            }
                            else
                            {
                                Toast(model.errmsg);
                            }
                        }
                    }
                    break;
                // The merge branch fixes template URLs as the device branch does, but it does not
                // rewrite filepath or set up progress. It does its item work inside the
                // main-thread callback and adds items one by one.
                case 1:
                    if (StringHelper.IsNotNullOrEmpty(MergeModel))
                    {
                        var request1 = new
                        {
                            mergeid = MergeModel.id,
                            pageindex = iPageIndex,
                            pagesize = iPageSize
                        };
                        var result = await BusinessService.Request("GetMergeFileList", request1);
                        if (result.Exception == null)
                        {
                            var model = result.Message as ApiResult;
                            if (model == null)
                            {
                                var _DataList = result.Message as List<reFileAndDevsApiModel>;
                                if (_DataList != null)
                                {
                                    Device.BeginInvokeOnMainThread(() =>
                                    {
                                        FileNumber = _DataList.Count.ToString();
                                        DataList.Clear();
                                        foreach (var item in _DataList)
                                        {
                                            if (item.file.filetype == (int)FileType.模板)
                                            {
                                                item.file.tempfileurl = item.file.fileurl.Replace("\\", "/") + item.file.filepath.Replace("\\", "/");
                                            }
                                            DataList.Add(item);
                                        }
                                    });
                                }
                            }
                            else
                            {
                                Toast(model.errmsg);
                            }
                        }
                    }
                    break;
            }
        }

        #endregion


        #region-----页面初始化数据-----

        /// <summary>
        /// Seeds the controls from the device state and then opens the gate. Because
        /// IsInitialization is still false when DayNight and Switch are assigned here, those
        /// assignments send nothing.
        /// </summary>
        public void ExecuteInitCommand()
        {
            if (SelectedTabIndex == 0 &&
                StringHelper.IsNotNullOrEmpty(DataModel) &&
                StringHelper.IsNotNullOrEmpty(DataModel.State))
            {
                if (DataModel.State.MemoryFull == 1)
                {
                    MemoryFull = "(" + AppResources.Language_InsufficientDeviceSpace + ")";
                }
                // Any other brightness value leaves DayNight unset, so the picker starts with no
                // selection.
                if (DataModel.State.Brightness == (int)eBrightness.Light || DataModel.State.Brightness == (int)eBrightness.Dark)
                {
                    DayNight = DayAndNight.FirstOrDefault(x => x.ID == DataModel.State.Brightness);
                }
                
                // An offline device gets both controls disabled; an online one gets both enabled.
                if (DataModel.State.IsOnline)
                {
                    OnOffEnabled = true;
                    DayNightEnabled = true;
                }
                else
                {
                    OnOffEnabled = false;
                    DayNightEnabled = false;
                }

                // Set through the property so the bound switch reflects the reported open state.
                Switch = DataModel.State.Open;
            }
            // Merge and house targets have no state check, so the on/off control is enabled
            // unconditionally.
            if (SelectedTabIndex == 1)
            {
                OnOffEnabled = true;
            }
            if (SelectedTabIndex == 2)
            {
                OnOffEnabled = true;
            }
            // Setting this last is what keeps the seeding assignments above from sending
            // instructions.
            IsInitialization = true;
        }

        #endregion


        #region-----列表删除-----
        /// <summary>
        /// Removes a file from the current target. The request carries all three ids, with null for
        /// targets that are absent. A Message that is not an ApiResult is read as a boolean success
        /// flag.
        /// </summary>
        public async Task DeleteCommand(reFileAndDevsApiModel model)
        {
            try
            {
                var request = new
                {
                    devid = DataModel?.id,
                    mergeid = MergeModel?.id,
                    houseid = HouseModel?.id,
                    fileid = model.fileid
                };
                var result = await BusinessService.Request("RemoveFile", request);
                if (result.Exception == null)
                {
                    var ApiResult = result.Message as ApiResult;
                    if (ApiResult == null)
                    {
                        if (ConvertHelper.ObjToBool(result.Message))
                        {
                            wsConnect.Instance.ConnectionWS(false);
                            var ID = 0;
                            switch (SelectedTabIndex)
                            {
                                case 0:
                                    ID = DataModel.id;
                                    break;
                                case 1:
                                    ID = MergeModel.id;
                                    break;
                                case 2:
                                    ID = HouseModel.id;
                                    break;
                            }
                            // fileid is nullable and is unwrapped here. The last argument is 0,
                            // where UpdateFileOrder passes 2.
                            var sent = await wsOperation.Ws_FileModify(ConvertHelper.ObjToInt(UserSession.id), SelectedTabIndex, ID, model.fileid.Value, 0);
                            if (!sent)
                            {
                                Toast(AppResources.Languaue_SendInstructionFailed);
                            }
                            // The reload and success toast follow even when the instruction send
                            // failed, so both toasts can appear.
                            await ExecuteRefreshCommandAsync(1, 999);
                            Toast(AppResources.Language_DeleteSuccess);
                        }
                        else
                        {
                            Toast(AppResources.Language_DeleteFailed);
                        }
                    }
                    else
                    {
                        Toast(ApiResult.errmsg); ;
                    }
                }
                else
                {
                    // A request exception is only reported to App Center with these labels; the
                    // user sees no toast on this path.
                    var custom = new Dictionary<string, string>
                    {
                        {"Class", "ControlDeviceDetailsViewModel"},
                        {"Command", "DeleteCommand"},
                        {"Request", "RemoveFile"},
                    };
                    Crashes.TrackError(result.Exception, custom);
                }

            }
            catch (Exception ex)
            {
                // Any other exception is reported and shown as a delete failure.
                var custom = new Dictionary<string, string>
                {
                    {"Class", "ControlDeviceDetailsViewModel"},
                    {"Command", "DeleteCommand"}
                };
                Crashes.TrackError(ex, custom);
                Toast(AppResources.Language_DeleteFailed);
            }
        }
        #endregion


        #region ----排序----
        /// <summary>
        /// Moves a file to a new position. Success means the Message is not an ApiResult and passes
        /// StringHelper.IsNotNullOrEmpty, after which a modify instruction is sent and the list is
        /// reloaded.
        /// </summary>
        public async Task UpdateFileOrder(int order, int fileid)
        {
            try
            {
                var request = new
                {
                    devid = DataModel?.id,
                    mergeid = MergeModel?.id,
                    houseid = HouseModel?.id,
                    fileid = fileid,
                    order = order
                };
                // Stored in the session before the request, so it is kept even when the request
                // fails.
                UserSession.Order = order;
                var result = await BusinessService.Request("UpdateFileOrder", request);
                if (result.Exception == null)
                {
                    var ApiResult = result.Message as ApiResult;
                    if (ApiResult == null)
                    {
                        if (StringHelper.IsNotNullOrEmpty(result.Message))
                        {
                            wsConnect.Instance.ConnectionWS(false);
                            var ID = 0;
                            switch (SelectedTabIndex)
                            {
                                case 0:
                                    ID = DataModel.id;
                                    break;
                                case 1:
                                    ID = MergeModel.id;
                                    break;
                                case 2:
                                    ID = HouseModel.id;
                                    break;
                            }
                            // The last argument is 2 here, where DeleteCommand passes 0.
                            var reorder = await wsOperation.Ws_FileModify(ConvertHelper.ObjToInt(UserSession.id), SelectedTabIndex, ID, fileid, 2);
                            if (!reorder)
                            {
                                Toast(AppResources.Languaue_SendInstructionFailed);
                            }
                            await ExecuteRefreshCommandAsync(1, 999);
                        }
                        else
                        {
                            Toast(AppResources.Language_ChangeFailed);
                        }
                    }
                    else
                    {
                        Toast(ApiResult.errmsg); ;
                    }
                }
                else
                {
                    // The order and fileid are included in the report so a failed reorder can be
                    // traced to its inputs.
                    var custom = new Dictionary<string, string>
                    {
                        {"Class", "ControlDeviceDetailsViewModel"},
                        {"Command", "UpdateFileOrder"},
                        {"Request", "UpdateFileOrder"},
                        {"order",order.ToString()},
                        {"fileid",fileid.ToString()}
                    };
                    Crashes.TrackError(result.Exception, custom);
                }
            }
            catch (Exception ex)
            {
                var custom = new Dictionary<string, string>
                {
                    {"Class", "ControlDeviceDetailsViewModel"},
                    {"Command", "UpdateFileOrder"},
                    {"order",order.ToString()},
                    {"fileid",fileid.ToString()}
                };
                // No toast on this path; the failure is only reported.
                Crashes.TrackError(ex, custom);
            }
        }
        #endregion

        #region ----上下左右控制开关----

        /// <summary>
        /// Created on first use. The left command sends a fixed angle of -1 and the right command
        /// +1 for the current tab, without touching Slider or _lastSlider, so the slider's next
        /// difference ignores these steps.
        /// </summary>
        private RelayCommand _left;
        private RelayCommand _right;
        public RelayCommand left
        {
            get
            {
                // Tabs other than 0, 1 and 2 fall through the switch and send nothing.
                return _left ?? (_left = new RelayCommand(async () =>
                {
                    wsConnect.Instance.ConnectionWS(false);
                    switch (SelectedTabIndex)
                    {
                        case 0:
                            await wsOperation.Ws_ControlDeviceAngle(ConvertHelper.ObjToInt(UserSession.id), SelectedTabIndex, DataModel.id, -1);
                            break;
                        case 1:
                            await wsOperation.Ws_ControlDeviceAngle(ConvertHelper.ObjToInt(UserSession.id), SelectedTabIndex, MergeModel.id, -1);
                            break;
                        case 2:
                            await wsOperation.Ws_ControlDeviceAngle(ConvertHelper.ObjToInt(UserSession.id), SelectedTabIndex, HouseModel.id, -1);
                            break;
                    }
                }));
            }
        }

        public RelayCommand right
        {
            get
            {
                // Mirrors left with a step of +1.
                return _right ?? (_right = new RelayCommand(async () =>
                {
                    wsConnect.Instance.ConnectionWS(false);
                    switch (SelectedTabIndex)
                    {
                        case 0:
                            await wsOperation.Ws_ControlDeviceAngle(ConvertHelper.ObjToInt(UserSession.id), SelectedTabIndex, DataModel.id, 1);
                            break;
                        case 1:
                            await wsOperation.Ws_ControlDeviceAngle(ConvertHelper.ObjToInt(UserSession.id), SelectedTabIndex, MergeModel.id, 1);
                            break;
                        case 2:
                            await wsOperation.Ws_ControlDeviceAngle(ConvertHelper.ObjToInt(UserSession.id), SelectedTabIndex, HouseModel.id, 1);
                            break;
                    }
                }));
            }
        }
        #endregion


    }

    #region ----昼夜继承类----
    /// <summary>
    /// Name and ID pair that fills both pickers. It has no equality override, so comparisons in
    /// DayNight are by reference.
    /// </summary>
    public class RadioItem
    {
        public string Name { get; set; }
        public int ID { get; set; }
    }
    #endregion

}
