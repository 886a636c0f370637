/*
 * Drives a screen for one house. It loads the house's files from the GetHouseFileList API into
 * DataList and turns user actions into device instructions sent over a websocket. Each instruction
 * first calls wsConnect.Instance.ConnectionWS(false) and then a wsOperation method. That method
 * gets the user id from UserSession, SelectedTabIndex and the house id, and a toast is shown when
 * the send reports false. Deleting or reordering a file first changes it through BusinessService,
 * then sends Ws_FileModify, then reloads DataList. A MessagingCenter subscription made in the
 * constructor keeps each item's Play flag in step with the file the device reports as playing.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using ZendeTix.Core;
using ZendeTix.Core.Foundation;
using ZendeTix.Core.Service;
using ZendeTix.Core.Util;
using ZendeTix.Shared.Business;
using ZendeTix.Shared.Model;
using ZendeTix.Shared.Resx;
using ZendeTix.Shared.Services;
using Microsoft.AppCenter.Crashes;
using System.Collections.Generic;

namespace ZendeTix.Shared.ViewModel
{
    public class ControlHouseDetailsViewModel : ViewModelBase
    {
        /// <summary>
        /// Created up front and only cleared and refilled by ExecuteRefreshCommandAsync, so a bound
        /// view keeps the same collection instance unless DataList is assigned.
        /// </summary>
        private ObservableRangeCollection<reFileAndDevsApiModel> _dataList = new ObservableRangeCollection<reFileAndDevsApiModel>();
        private reHouseBaseApiModel _houseModel;
        /// <summary>
        /// Count of loaded files as text; starts at "0" and is rewritten by every refresh that gets
        /// past the early returns.
        /// </summary>
        private string _FileNumber = "0";
        /// <summary>
        /// Set to 2 by the constructor and passed as the second argument of every wsOperation call
        /// in this class.
        /// </summary>
        private int _selectedTabIndex;
        private bool _onOffEnabled = true;
        /// <summary>
        /// Starts false and follows the on/off state: Switch, Open and Close are what set it.
        /// </summary>
        private bool _dayNightEnabled = false;
        private bool _IsVisible;
        private string _memoryFull;
        private RadioItem _dayNight;
        /// <summary>
        /// The two choices for the day/night selector; each ID is the eBrightness value that the
        /// DayNight setter sends as the brightness instruction.
        /// </summary>
        public IEnumerable<RadioItem> DayAndNight { get; } = new List<RadioItem>()
        {
            new RadioItem()
            {
                ID=(int)eBrightness.Light,
                Name = AppResources.Language_Daytime
            },
            new RadioItem()
            {
                ID=(int)eBrightness.Dark,
                Name = AppResources.Language_Night
            }
        };
        private bool _switch;

        public ObservableRangeCollection<reFileAndDevsApiModel> DataList
        {
            get { return _dataList; }
            set { base.Set(ref _dataList, value, "DataList"); }
        }

        public reHouseBaseApiModel HouseModel
        {
            get { return _houseModel; }
            set { base.Set(ref _houseModel, value, "HouseModel"); }
        }

        public string FileNumber
        {
            get { return _FileNumber; }
            set { Set(ref _FileNumber, value, "FileNumber"); }
        }

        public int SelectedTabIndex
        {
            get { return _selectedTabIndex; }
            set { Set(ref _selectedTabIndex, value, "SelectedTabIndex"); }
        }

        public bool OnOffEnabled
        {
            get { return _onOffEnabled; }
            set { Set(ref _onOffEnabled, value, "OnOffEnabled"); }
        }

        public bool DayNightEnabled
        {
            get { return _dayNightEnabled; }
            set { Set(ref _dayNightEnabled, value, "DayNightEnabled"); }
        }

        public bool IsVisible
        {
            get { return _IsVisible; }
            set { Set(ref _IsVisible, value, "IsVisible"); }
        }

        public string MemoryFull
        {
            get { return _memoryFull; }
            set { Set(ref _memoryFull, value, "MemoryFull"); }
        }

        public RadioItem DayNight
        {
            get { return _dayNight; }
            set {
                // The choice is stored before sending, so the bound selection changes even when
                // the send fails; any exception, for example from a null HouseModel, is caught and
                // dropped.
                Set(ref _dayNight, value, "DayNight");
                try
                {
                    wsConnect.Instance.ConnectionWS(false);
                    var houseID = this.HouseModel.id;
                    // .Result waits for the send to finish inside the setter, so the failure toast
                    // is raised before the setter returns.
                    if (!wsOperation.Ws_ControlDeviceBrightness(ConvertHelper.ObjToInt(UserSession.id),
                        this.SelectedTabIndex, houseID, DayNight.ID).Result)
                    {
                        Toast(AppResources.Languaue_SendInstructionFailed);
                    }
                }
                catch (Exception  )
                {

                }
            }
        }

        public bool Switch
        {
            get { return _switch; }
            set
            {
                // Returning on an unchanged value keeps a repeated binding update from sending the
                // same on/off instruction twice.
                if (_switch == value){return;}
                Set(ref _switch, value, "Switch");
                try
                {
                    wsConnect.Instance.ConnectionWS(false);
                    var houseID = this.HouseModel.id;
                    // The day/night selector is only enabled while the device is switched on.
                    if (Switch)
                    {
                        DayNightEnabled = true;
                    }
                    else
                    {
                        DayNightEnabled = false;
                    }
                    // With Switch true this sends the same instruction as the Open command, and
                    // with false the same as Close.
                    if (!wsOperation.Ws_ControlDeviceOpen(ConvertHelper.ObjToInt(UserSession.id),
                        this.SelectedTabIndex, houseID, Switch).Result)
                    {
                        Toast(AppResources.Languaue_SendInstructionFailed);
                    }
                }
                catch (Exception  )
                {

                }
            }
        }

        public ControlHouseDetailsViewModel(reHouseBaseApiModel HouseModel)
        {
            // Assigning through the property raises change notification for HouseModel.
            this.HouseModel = HouseModel;
            this.SelectedTabIndex=2;
            // With a null house the title ends in a bare hyphen.
            Title = AppResources.Language_ControlHouse + "-" + HouseModel?.name;
            Subscribe();
        }

        /// <summary>
        /// 播放指令
        /// </summary>
        private void Subscribe()
        {
            // For each reported state, the item whose fileid equals data.FileID gets Play true and
            // every other item gets false. If no item matches, all are cleared.
            Xamarin.Forms.MessagingCenter.Subscribe<Services.wsConnect, DevStateModel>(this, "PlayCurrentFile", (model, data) =>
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

        public DateTime NextRefreshTime;
        private ICommand refreshCommand;

        public ICommand RefreshCommand =>
            refreshCommand ?? (refreshCommand = new Xamarin.Forms.Command(async () =>
            {
                try
                {
                    IsBusy = true;
                    // Stamps the next refresh time 15 minutes ahead before loading; the value
                    // isn't read in this class.
                    NextRefreshTime = DateTime.Now.AddMinutes(15);
                    // Requests a single page of up to 999 files.
                    await ExecuteRefreshCommandAsync(iPageIndex: 1, iPageSize: 999);
                }
                catch (Exception ) { }
                finally
                {
                    // Reset in finally so the busy indicator clears even when the load throws,
                    // since the catch swallows the exception.
                    IsBusy = false;
                }
            }));
        public async Task ExecuteRefreshCommandAsync(int iPageIndex = 1, int iPageSize = 999)
        {
            // Without a house there is no id to ask for, so the current list stays as it is.
            if (!HouseModel.IsNotNullOrEmpty())
                return;
            var request = new { HouseID = HouseModel.id, PageIndex = iPageIndex, PageSize = iPageSize };
            var response = await BusinessService.Request("GetHouseFileList", request);
            // On a transport exception or an ApiResult error DataList keeps its previous contents;
            // only the error case shows a toast.
            if (response.Exception != null) return;
            if (response.Message is ApiResult apiResult)
            {
                Toast(apiResult.errmsg);
                return;
            }
            // A message of any other type casts to null, and the list is then left unchanged.
            var files = response.Message as List<reFileAndDevsApiModel>;
            if (files != null)
            {
                DataList.Clear();
                foreach (var item in files)
                {
                    // Template files get tempfileurl built from fileurl plus filepath, both with
                    // backslashes turned into slashes. This must run before the next line
                    // overwrites filepath.
                    if (item.file.filetype == (int)FileType.模板)
                    {
                        item.file.tempfileurl = item.file.fileurl.Replace(@"\", "/") + item.file.filepath.Replace(@"\", "/");
                    }
                    item.file.filepath = item.file.fileurl + @"".Replace(@"\", "/") + item.file.thumbnailpath.Replace(@"\", "/");
                    DataList.Add(item);
                }
                FileNumber = DataList.Count.ToString();
            }
            // Also runs when files is null, so FileNumber matches whatever DataList holds after a
            // call that reached this point.
            FileNumber = DataList.Count.ToString();
        }

        /// <summary>
        /// 删除文件回调
        /// </summary>
        public async Task DeleteCommand(reFileAndDevsApiModel model)
        {
            // Tags attached to crash reports sent from this method.
            var properties = new Dictionary<string, string>
                {
                    { "Class", "ControlDeviceDetailsViewModel" },
                    { "Command", "DeleteCommand" }
                };
            try
            {
                // Source and destination ids go out as 0; only HouseID and FileID identify the
                // file.
                var request = new { soucefileid = 0, desfileid = 0, HouseID = this.HouseModel?.id, FileID = model.fileid };
                var response = await BusinessService.Request("RemoveFile", request);
                if (response.Exception == null)
                {
                    var apiResult = response.Message as ApiResult;
                    if (apiResult == null)
                    {
                        // A message that isn't an ApiResult is read as a boolean, and true means
                        // the file was removed.
                        if (ConvertHelper.ObjToBool(response.Message))
                        {
                            await wsConnect.Instance.ConnectionWS(false);

                            var HouseID = this.HouseModel.id;
                            // The last argument 0 is the modification code sent for a delete;
                            // UpdateFileOrder sends 2.
                            if (!await wsOperation.Ws_FileModify(ConvertHelper.ObjToInt(UserSession.id),
                                this.SelectedTabIndex, HouseID, (int)model.fileid, 0))
                            {
                                Toast(AppResources.Languaue_SendInstructionFailed);
                            }


                            // The reload and success toast run even when the websocket notice
                            // failed, since the server removal already went through.
                            await ExecuteRefreshCommandAsync();
                            Toast(AppResources.Language_DeleteSuccess);
                        }
                        else
                        {
                            Toast(AppResources.Language_DeleteFailed);
                        }
                    }
                    else
                    {
                        Toast(apiResult.errmsg);
                    }
                }
                else
                {
                    // Transport exceptions are reported to App Center without any toast.
                    Crashes.TrackError(response.Exception, properties);
                }
            }
            catch (Exception e)
            {
                // Any throw ends here and shows the delete-failed toast, including throws from the
                // websocket or reload steps after a successful removal.
                Crashes.TrackError(e, properties);
                Toast(AppResources.Language_DeleteFailed);
            }
        }

        /// <summary>
        /// 更新文件顺序
        /// </summary>
        public async Task UpdateFileOrder(int order, int fileid)
        {
            try
            {
                // Same request shape as the delete, with Order added.
                var request = new { soucefileid = 0, desfileid = 0, HouseID = this.HouseModel?.id, FileID = fileid, Order = order };
                var response = await BusinessService.Request("UpdateFileOrder", request);
                if (response.Exception == null)
                {
                    if (response.Message is ApiResult apiResult)
                    {
                        Toast(apiResult.errmsg);
                        return;
                    }
                    // Success here is any message passing IsNotNullOrEmpty, unlike DeleteCommand's
                    // boolean check.
                    if (response.Message.IsNotNullOrEmpty())
                    {
                        await wsConnect.Instance.ConnectionWS(false);

                        var HouseID = this.HouseModel.id;
                        // Modification code 2 is sent for an order change.
                        if (!await wsOperation.Ws_FileModify(ConvertHelper.ObjToInt(UserSession.id),
                           this.SelectedTabIndex, HouseID, fileid, 2))
                        {
                            Toast(AppResources.Languaue_SendInstructionFailed);
                        }
                      
                        // Reloads DataList so it shows the order the server now holds.
                        await ExecuteRefreshCommandAsync();
                    }
                    else
                    {
                        Toast(AppResources.Language_ChangeFailed);
                    }
                }
                else
                {
                    // The order and fileid values are added so the failing change can be
                    // identified in the report.
                    var properties = new Dictionary<string, string>
                        {
                            { "Class", "ControlDeviceDetailsViewModel" },
                            { "Command", "UpdateFileOrder" },
                            { "Request", "UpdateFileOrder" },
                            { "order", order.ToString() },
                            { "fileid", fileid.ToString() }
                        };
                    Crashes.TrackError(response.Exception, properties);
                }
            }
            catch (Exception e)
            {
                // Exceptions on this path are only reported; no toast is shown.
                var properties = new Dictionary<string, string>
                        {
                            { "Class", "ControlDeviceDetailsViewModel" },
                            { "Command", "UpdateFileOrder" },
                            { "order", order.ToString() },
                            { "fileid", fileid.ToString() }
                        };
                Crashes.TrackError(e, properties);
            }
        }

        


        /*旋转*/
        private RelayCommand _left;
        public RelayCommand left
        {
            get
            {
                // Created once on first access and reused. The rotation commands send an angle
                // step of -1 here and +1 in right, and neither shows a toast on failure.
                return _left ?? (_left = new RelayCommand(async () =>
                {
                    await wsConnect.Instance.ConnectionWS(false);
                    await wsOperation.Ws_ControlDeviceAngle(ConvertHelper.ObjToInt(UserSession.id),
                        this.SelectedTabIndex, this.HouseModel.id, -1);
                }));
            }
        }

        private RelayCommand _right;
        public RelayCommand right
        {
            get
            {
                return _right ?? (_right = new RelayCommand(async () =>
                {
                    await wsConnect.Instance.ConnectionWS(false);
                    await wsOperation.Ws_ControlDeviceAngle(ConvertHelper.ObjToInt(UserSession.id),
                        this.SelectedTabIndex, this.HouseModel.id, 1);
                }));
            }
        }

        /*开关*/
        private RelayCommand _Open;
        public RelayCommand Open
        {
            get
            {
                // Sets DayNightEnabled even when the send fails and leaves Switch untouched, so
                // Switch can differ from the state this command sent.
                return _Open ?? (_Open = new RelayCommand(async () =>
                {
                    await wsConnect.Instance.ConnectionWS(false);
                    if (!await wsOperation.Ws_ControlDeviceOpen(ConvertHelper.ObjToInt(UserSession.id),
                        this.SelectedTabIndex, this.HouseModel.id, true))
                    {
                        Toast(AppResources.Languaue_SendInstructionFailed);
                    }
                    DayNightEnabled = true;
                }));
            }
        }

        private RelayCommand _Close;
        public RelayCommand Close
        {
            get
            {
                // Like Open but sends false and disables the day/night selector, again without
                // changing Switch.
                return _Close ?? (_Close = new RelayCommand(async () =>
                {
                    await wsConnect.Instance.ConnectionWS(false);
                    if (!await wsOperation.Ws_ControlDeviceOpen(ConvertHelper.ObjToInt(UserSession.id),
                        this.SelectedTabIndex, this.HouseModel.id, false))
                    {
                        Toast(AppResources.Languaue_SendInstructionFailed);
                    }
                    DayNightEnabled = false;
                }));
            }
        }
    }
}
