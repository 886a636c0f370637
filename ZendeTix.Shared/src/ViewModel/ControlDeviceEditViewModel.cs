/*
 * Holds the play-state, display state and file list for one target: a device (reDevsApiModel), a
 * merge (reMergeApiModel) or a house (reHouseBaseApiModel). The constructor used sets
 * SelectedTabIndex to 0, 1 or 2, and that index decides which of DataModel, MergeModel or
 * HouseModel InitData, the play-state setter and the period-time command read. InitData clears
 * DataList and refills it from the business service. The file commands reorder, delete, add, edit
 * or preview a file; after a successful reorder or delete they send a websocket notice and then
 * call InitData again. The child pages are given this instance, so they work on the same target.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ZendeTix.Core.Foundation;
using ZendeTix.Shared.Model;
using ZendeTix.Shared.Resx;
using ZendeTix.Shared.Services;
using ZendeTix.Core;
using Acr.UserDialogs;
using ZendeTix.Shared.Model.ws;
using ZendeTix.Shared.Business;
using ZendeTix.Shared.Page;
using ZendeTix.Core.Service;
using ZendeTix.Core.Util;

namespace ZendeTix.Shared.ViewModel
{
    public class ControlDeviceEditViewModel : ViewModelBase
    {
        /// <summary>
        /// Public and settable, so code outside the constructors can also open or close the
        /// play-command gate; the parameterless constructor never sets it, so it stays false there.
        /// </summary>
        public bool IsFirst { get; set; }
        /// <summary>
        /// Target used when SelectedTabIndex is 0. The file commands send its id through ?., so
        /// when this target is unset its id goes out as null.
        /// </summary>
        private reDevsApiModel _dataModel;
        public reDevsApiModel DataModel
        {
            get => _dataModel;
            set => Set(ref _dataModel, value);
        }

        private reMergeApiModel _mergeModel;
        public reMergeApiModel MergeModel
        {
            get => _mergeModel;
            set => Set(ref _mergeModel, value);
        }

        private reHouseBaseApiModel _houseModel;
        public reHouseBaseApiModel HouseModel
        {
            get => _houseModel;
            set => Set(ref _houseModel, value);
        }

        /// <summary>
        /// The constructors assign the field, not the property, so no change notice is raised while
        /// the instance is being built; InitData only clears and refills this same collection.
        /// </summary>
        private ObservableRangeCollection<reFileAndDevsApiModel> _dataList;
        public ObservableRangeCollection<reFileAndDevsApiModel> DataList
        {
            get => _dataList;
            set => Set(ref _dataList, value);
        }

        /// <summary>
        /// The row the up and down commands move. It is cleared to null after a successful reorder,
        /// so each further move needs a fresh pick.
        /// </summary>
        private reFileAndDevsApiModel _selectedModel;
        public reFileAndDevsApiModel SelectedModel
        {
            get => _selectedModel;
            set => Set(ref _selectedModel, value);
        }

        private RadioItem _selectedRadioItem;
        public RadioItem SelectedRadioItem
        {
            get => _selectedRadioItem;
            set
            {
                // Reassigning the same item returns here, so picking the current state again sends
                // no play command.
                if (_selectedRadioItem == value)
                {
                    return;
                }
                // When the value really changed but is now null, the setter stops, so clearing the
                // choice never sends a command built from SelectedRadioItem.ID.
                if (Set(ref _selectedRadioItem, value))
                {
                    if (_selectedRadioItem == null)
                    {
                        return;
                    }
                }
                // The play command goes out only once IsFirst is true. The model constructors
                // hold it false around InitData, whose synchronous part reaches this setter before
                // its first await, so loading the device's state sends nothing.
                if (IsFirst)
                {
                    // Any exception from the send is swallowed, so the radio keeps the new choice
                    // whether or not the command went out.
                    try
                    {
                        // The tab index is sent as the kind of target, with that target's id and
                        // the radio ID. Example: choosing Play (ID 1) on a merge sends user id, 1,
                        // MergeModel.id, 1.
                        switch (SelectedTabIndex)
                        {
                            case 0:
                                wsOperation.Ws_ControlDevicePlay(UserSession.id.ObjToInt(), SelectedTabIndex, DataModel.id, SelectedRadioItem.ID);
                                break;
                            case 1:
                                wsOperation.Ws_ControlDevicePlay(UserSession.id.ObjToInt(), SelectedTabIndex, MergeModel.id, SelectedRadioItem.ID);
                                break;
                            case 2:
                                wsOperation.Ws_ControlDevicePlay(UserSession.id.ObjToInt(), SelectedTabIndex, HouseModel.id, SelectedRadioItem.ID);
                                break;
                        }
                    }
                    catch (Exception e)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Three fixed items whose IDs 0, 1 and 2 are matched against the device's PlayStats in
        /// InitData; the list never changes after construction.
        /// </summary>
        public IEnumerable<RadioItem> RadioGroupSource { get; }

        private bool _switch;
        public bool Switch
        {
            get => _switch;
            set => Set(ref _switch, value);
        }

        private bool _start;
        public bool Start
        {
            get => _start;
            set => Set(ref _start, value);
        }

        /// <summary>
        /// Filled by InitData only for a device target with state, through BrightnessToValue; merge
        /// and house targets leave it at 0.
        /// </summary>
        private double _brightness;
        public double Brightness
        {
            get => _brightness;
            set => Set(ref _brightness, value);
        }

        /// <summary>
        /// 0 means device, 1 merge, 2 house. It has to be set before InitData runs, since InitData
        /// picks its branch from it.
        /// </summary>
        private int _selectedTabIndex;
        public int SelectedTabIndex
        {
            get => _selectedTabIndex;
            set => Set(ref _selectedTabIndex, value);
        }

        /// <summary>
        /// Leaves all three targets null and SelectedTabIndex at 0, and loads nothing, so a target
        /// has to be assigned before InitData or any file command runs.
        /// </summary>
        public ControlDeviceEditViewModel()
        {
            _dataList = new ObservableRangeCollection<reFileAndDevsApiModel>();

            RadioGroupSource = new List<RadioItem>
            {
                new RadioItem { ID = 0, Name = AppResources.Language_Stop },
                new RadioItem { ID = 1, Name = AppResources.Language_Play },
                new RadioItem { ID = 2, Name = AppResources.Language_Suspended }
            };
            //默认强制选择开机
            _start = true;
        }

        /// <summary>
        /// Order matters: the tab index and the closed gate come first, then the model, because
        /// InitData reads both when it starts.
        /// </summary>
        public ControlDeviceEditViewModel(reDevsApiModel model)
        {
            _dataList = new ObservableRangeCollection<reFileAndDevsApiModel>();
            RadioGroupSource = new List<RadioItem>
            {
                new RadioItem { ID = 0, Name = AppResources.Language_Stop },
                new RadioItem { ID = 1, Name = AppResources.Language_Play },
                new RadioItem { ID = 2, Name = AppResources.Language_Suspended }
            };
            //默认强制选择开机
            _start = true;

            SelectedTabIndex = 0;
            IsFirst = false;
            DataModel = model;
            // The returned Task is not awaited, so DataList fills only after the request
            // completes, which can be after the constructor has returned.
            InitData();
            // From here on, a user's change of play state sends the play command.
            IsFirst = true;
        }

        public ControlDeviceEditViewModel(reMergeApiModel model)
        {
            _dataList = new ObservableRangeCollection<reFileAndDevsApiModel>();
            RadioGroupSource = new List<RadioItem>
            {
                new RadioItem { ID = 0, Name = AppResources.Language_Stop },
                new RadioItem { ID = 1, Name = AppResources.Language_Play },
                new RadioItem { ID = 2, Name = AppResources.Language_Suspended }
            };
            //默认强制选择开机
            _start = true;

            SelectedTabIndex = 1;
            IsFirst = false;
            MergeModel = model;
            InitData();
            IsFirst = true;
        }

        public ControlDeviceEditViewModel(reHouseBaseApiModel model)
        {
            _dataList = new ObservableRangeCollection<reFileAndDevsApiModel>();
            RadioGroupSource = new List<RadioItem>
            {
                new RadioItem { ID = 0, Name = AppResources.Language_Stop },
                new RadioItem { ID = 1, Name = AppResources.Language_Play },
                new RadioItem { ID = 2, Name = AppResources.Language_Suspended }
            };
            //默认强制选择开机
            _start = true;

            SelectedTabIndex = 2;
            IsFirst = false;
            HouseModel = model;
            InitData();
            IsFirst = true;
        }

        /// <summary>
        /// Only the block matching SelectedTabIndex sends a request. Each block clears DataList,
        /// then asks for one page of up to 99999 rows. If the response carries an exception, the
        /// list stays empty and no message is shown. An ApiResult reply shows its errmsg for 1.5
        /// seconds. Any other reply type, or an empty list, leaves the list empty.
        /// </summary>
        public async Task InitData()
        {
            if (SelectedTabIndex == 0)
            {
                // With state present, PlayStats is turned into an int and matched against the
                // radio IDs. If nothing matches, FirstOrDefault yields null and the setter sends
                // nothing.
                if (DataModel.State.IsNotNullOrEmpty())
                {
                    Brightness = DataModel.State.Brightness.BrightnessToValue();
                    Switch = DataModel.State.Open;
                    SelectedRadioItem = RadioGroupSource.FirstOrDefault(x => x.ID == DataModel.State.PlayStats.ObjToInt());
                }
                else
                {
                    // With no state, the first item (ID 0, the Stop label) is chosen.
                    SelectedRadioItem = RadioGroupSource.FirstOrDefault();
                }

                // The list is cleared before the await, so old rows are gone while the new ones
                // load.
                DataList.Clear();
                var packege = new
                {
                    devsid = DataModel.id,
                    page = 1,
                    pagesize = 99999
                };
                var serviceResponse = await BusinessService.Request("GetDevFileList", packege);
                if (serviceResponse.Exception == null)
                {
                    // An ApiResult reply is treated as an error report; any other reply is only
                    // used if it is a list of file rows.
                    if (!(serviceResponse.Message is ApiResult result))
                    {
                        if (serviceResponse.Message is List<reFileAndDevsApiModel> models)
                        {
                            if (models.IsNotNullOrEmpty())
                            {
                                foreach (var item in models)
                                {
                                    // Backslashes become forward slashes, for example
                                    // "media\a.mp4" becomes "media/a.mp4". PlayVideoCommand later
                                    // opens this path as it stands.
                                    item.file.filepath = item.file.filepath.Replace("\\", "/");
                                    DataList.Add(item);
                                }
                            }
                        }
                    }
                    else
                    {
                        Toast(result.errmsg, 1500);
                    }
                }
            }
            if (SelectedTabIndex == 1)
            {
                DataList.Clear();
                // Same steps as the device branch, but keyed by mergeid and the GetMergeFileList
                // request; it loads no brightness, power or play state.
                var packege = new
                {
                    mergeid = MergeModel.id,
                    page = 1,
                    pagesize = 99999
                };
                var serviceResponse = await BusinessService.Request("GetMergeFileList", packege);
                if (serviceResponse.Exception == null)
                {
                    if (!(serviceResponse.Message is ApiResult result))
                    {
                        if (serviceResponse.Message is List<reFileAndDevsApiModel> models)
                        {
                            if (models.IsNotNullOrEmpty())
                            {
                                foreach (var item in models)
                                {
                                    item.file.filepath = item.file.filepath.Replace("\\", "/");
                                    DataList.Add(item);
                                }
                            }
                        }
                    }
                    else
                    {
                        Toast(result.errmsg, 1500);
                    }
                }
            }
            if (SelectedTabIndex == 2)
            {
                DataList.Clear();
                // Same steps again, keyed by houseid and the GetHouseFileList request.
                var packege = new
                {
                    houseid = HouseModel.id,
                    page = 1,
                    pagesize = 99999
                };
                var serviceResponse = await BusinessService.Request("GetHouseFileList", packege);
                if (serviceResponse.Exception == null)
                {
                    if (!(serviceResponse.Message is ApiResult result))
                    {
                        if (serviceResponse.Message is List<reFileAndDevsApiModel> models)
                        {
                            if (models.IsNotNullOrEmpty())
                            {
                                foreach (var item in models)
                                {
                                    item.file.filepath = item.file.filepath.Replace("\\", "/");
                                    DataList.Add(item);
                                }
                            }
                        }
                    }
                    else
                    {
                        Toast(result.errmsg, 1500);
                    }
                }
            }
        }

        #region 命令
        private RelayCommand _updateFileOrderUpCommand;
        /// <summary>
        /// Each command is created on its first read and cached in its field, so the view always
        /// binds to the same instance.
        /// </summary>
        public RelayCommand UpdateFileOrderUpCommand => _updateFileOrderUpCommand ?? (_updateFileOrderUpCommand = new RelayCommand(async () =>
        {
            if (SelectedModel.IsNotNullOrEmpty())
            {
                // -1 asks the server to move the selected file up one place and +1 down; the list
                // is only refreshed after the server accepts.
                await UpdateFileOrder(-1);
            }
            else
            {
                Toast(AppResources.Language_SelectTheOptionToMove, 1500);
            }
        }));

        private RelayCommand _updateFileOrderDownCommand;
        public RelayCommand UpdateFileOrderDownCommand => _updateFileOrderDownCommand ?? (_updateFileOrderDownCommand = new RelayCommand(async () =>
        {
            if (SelectedModel.IsNotNullOrEmpty())
            {
                await UpdateFileOrder(1);
            }
            else
            {
                Toast(AppResources.Language_SelectTheOptionToMove, 1500);
            }
        }));

        /// <summary>
        /// The caller must make sure SelectedModel is not null; both move commands check this
        /// first. All three target ids are sent, and any unset one goes as null. A non-empty reply
        /// that is not an ApiResult counts as success. It then sends a file-modify notice (kind 1)
        /// for the file, reloads, and clears the selection.
        /// </summary>
        public async Task UpdateFileOrder(int order)
        {
            var packege = new
            {
                devsid = DataModel?.id,
                mergeid = MergeModel?.id,
                houseid = HouseModel?.id,
                fileid = SelectedModel.fileid,
                order = order
            };
            var serviceResponse = await BusinessService.Request("UpdateFileOrder", packege);
            if (serviceResponse.Exception == null)
            {
                if (!(serviceResponse.Message is ApiResult result))
                {
                    if (serviceResponse.Message.IsNotNullOrEmpty())
                    {
                        // The notice goes out before the reload, while SelectedModel still holds
                        // the moved row's fileid.
                        wsOperation.Ws_FileModify(UserSession.id.ObjToInt(), 1, SelectedModel.fileid.ObjToInt());
                        await InitData();
                        SelectedModel = null;
                    }
                    else
                    {
                        // An empty reply with no exception is reported as a failed change; a reply
                        // carrying an exception shows nothing.
                        Toast(AppResources.Language_ChangeFailed, 1500);
                    }
                }
                else
                {
                    Toast(result.errmsg, 1500);
                }
            }
        }

        private RelayCommand _editPeriodTimeCommand;
        /// <summary>
        /// The period-time page gets this instance rather than an id, so it reads the target from
        /// SelectedTabIndex and the three models itself.
        /// </summary>
        public RelayCommand EditPeriodTimeCommand => _editPeriodTimeCommand ?? (_editPeriodTimeCommand = new RelayCommand(async () =>
        {
            if (!IsBusy)
            {
                // Begin and End wrap the page push; the IsBusy check above skips the command while
                // the view model is busy.
                Begin("加载中...");
                int id;
                switch (SelectedTabIndex)
                {
                    case 0:
                        id = DataModel.id;
                        break;
                    case 1:
                        id = MergeModel.id;
                        break;
                    case 2:
                        id = HouseModel.id;
                        break;
                }
                var pageContent = new PeriodTimeListPage(new PeriodTimeListViewModel(this));
                await App.Navigation.PushAsync(pageContent);
                End();
            }
        }));

        private RelayCommand _addFileCommand;
        public RelayCommand AddFileCommand => _addFileCommand ?? (_addFileCommand = new RelayCommand(async () =>
        {
            if (!IsBusy)
            {
                Begin("加载中...");
                // No file row is passed, so the shared file page opens with no existing file,
                // unlike EditFileCommand.
                var pageContent = new ControlDeviceFileEditPage(new ControlDeviceFileEditViewModel(this));
                await App.Navigation.PushAsync(pageContent);
                End();
            }
        }));

        private RelayCommand<reFileAndDevsApiModel> _deleteCommand;
        /// <summary>
        /// IsBusy is set before the dialog so further taps are ignored while it is open. OnAction
        /// clears it for both answers, so a cancel does not leave the command blocked.
        /// </summary>
        public RelayCommand<reFileAndDevsApiModel> DeleteCommand => _deleteCommand ?? (_deleteCommand = new RelayCommand<reFileAndDevsApiModel>(async model =>
        {
            if (!IsBusy)
            {
                IsBusy = true;

                var sure = new ConfirmConfig
                {
                    Message = AppResources.Language_DetermineToDeleteTheFile,
                    Title = AppResources.Language_AppName,
                    OkText = AppResources.Language_Confirm,
                    CancelText = AppResources.Language_Cancel,
                    OnAction = c =>
                    {
                        IsBusy = false;
                        if (c)
                        {
                            // The request, the reload and the toasts run through
                            // BeginInvokeOnMainThread, because the dialog callback may not run on
                            // the UI thread.
                            Xamarin.Forms.Device.BeginInvokeOnMainThread(async () =>
                            {
                                var packege = new
                                {
                                    devsid = DataModel?.id,
                                    mergeid = MergeModel?.id,
                                    houseid = HouseModel?.id,
                                    fileid = model.fileid
                                };
                                var serviceResponse = await BusinessService.Request("RemoveFile", packege);
                                if (serviceResponse.Exception == null)
                                {
                                    if (!(serviceResponse.Message is ApiResult result))
                                    {
                                        // Here success means a reply that ObjToBool reads as true;
                                        // UpdateFileOrder instead only checks that the reply is
                                        // not empty.
                                        if (serviceResponse.Message.ObjToBool())
                                        {
                                            wsOperation.Ws_FileModify(UserSession.id.ObjToInt(), 1, model.fileid.ObjToInt());
                                            await InitData();
                                            Toast(AppResources.Language_DeleteSuccess, 1500);
                                        }
                                        else
                                        {
                                            Toast(AppResources.Language_DeleteFailed, 1500);
                                        }
                                    }
                                    else
                                    {
                                        Toast(result.errmsg, 1500);
                                    }
                                }
                            });
                        }
                    }
                };

                // The call only shows the dialog; the answer arrives later through OnAction.
                UserDialogs.Instance.Confirm(sure);
            }
        }));

        private RelayCommand<reFileAndDevsApiModel> _playVideoCommand;
        public RelayCommand<reFileAndDevsApiModel> PlayVideoCommand => _playVideoCommand ?? (_playVideoCommand = new RelayCommand<reFileAndDevsApiModel>(async model =>
        {
            if (!IsBusy)
            {
                // Only paths containing ".mp4" open the player; taps on any other file do nothing.
                if (model.file.filepath.Contains(".mp4"))
                {
                    Begin("加载中...");
                    var pageContent = new PlayVideoResourcePage(model.file.filepath);
                    await App.Navigation.PushAsync(pageContent);
                    End();
                }
            }
        }));

        private RelayCommand<reFileAndDevsApiModel> _editFileCommand;
        public RelayCommand<reFileAndDevsApiModel> EditFileCommand => _editFileCommand ?? (_editFileCommand = new RelayCommand<reFileAndDevsApiModel>(async model =>
        {
            if (!IsBusy)
            {
                Begin("加载中...");
                // Passes this instance and the tapped row, so the edit page changes that file on
                // the same target.
                var pageContent = new ControlDeviceFileEditPage(new ControlDeviceFileEditViewModel(this, model));
                await App.Navigation.PushAsync(pageContent);
                End();
            }
        }));
        #endregion
    }
}
