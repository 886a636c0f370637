/*
 * Creates or edits a cluster of devices. A null house model means create mode and a non-null one
 * means edit mode, and both the save and delete paths branch on this. In create mode, devices are
 * collected only in DataList. Saving then calls "AddHouse" and adds each device with
 * "AddDevToHouse", deleting the new house again unless every device was added. In edit mode,
 * saving only renames, while deleting a device calls the server at once and reloads DataList
 * through ExecuteRefreshCommandAsync. The grid1 flag tracks whether the list is empty.
 */
using ZendeTix.Core;
using ZendeTix.Core.Foundation;
using ZendeTix.Core.Helper;
using ZendeTix.Core.Service;
using ZendeTix.Core.Util;
using ZendeTix.Shared.Business;
using ZendeTix.Shared.DB;
using ZendeTix.Shared.Model;
using ZendeTix.Shared.Page;
using ZendeTix.Shared.Resx;
using FormsToolkit;
using Microsoft.AppCenter.Crashes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace ZendeTix.Shared.ViewModel
{
    public class HouseEditViewModel : ViewModelBase
    {
        /// <summary>
        /// Null in create mode; in edit mode it supplies the id for the requests and the local
        /// value resent on rename.
        /// </summary>
        private reHouseBaseApiModel houseModel;
        private ObservableRangeCollection<reDevsBaseApiModel> _dataList;

        public ObservableRangeCollection<reDevsBaseApiModel> DataList
        {
            get
            {

                return _dataList;
            }
            set
            {
                Set(ref _dataList, value);

            }
        }

        /// <summary>
        /// Stamped with the current time each time a refresh starts.
        /// </summary>
        public DateTime NextRefreshTime { get; set; }
        private int id;
        private string _name = "";
        /// <summary>
        /// Starts true, meaning no devices are shown yet; it is recomputed after each load or
        /// removal.
        /// </summary>
        private bool _grid1 = true;

        public HouseEditViewModel(reHouseBaseApiModel houseModel)
        {
            DataList = new ObservableRangeCollection<reDevsBaseApiModel>();
            this.houseModel = houseModel;
            if (houseModel != null)
            {
                ID = houseModel.id;
                Name = houseModel.name;

                // Edit mode gets the editing title and create mode the selection title.
                Title = AppResources.Language_DditorClusters;
            }
            else
            {
                Title = AppResources.Language_SelectClusters;
            }

        }



        public string Name
        {
            // Trimmed on read, so a name of only spaces becomes empty and is rejected by the save
            // check.
            get { return _name.Trim(); }
            set { Set(ref _name, value); }
        }

        public int ID
        {
            get { return id; }
            set { Set(ref id, value); }
        }

        public bool grid1
        {
            get { return _grid1; }
            set { Set(ref _grid1, value); }
        }
        /// <summary>
        /// Reloads the edit-mode device list from "GetHouse_DevList" and replaces DataList with the
        /// returned devs. It sets grid1 to true only when that list is empty. Errors are reported
        /// with properties naming this class and method, and no toast is shown for them.
        /// </summary>
        public async Task ExecuteRefreshCommandAsync()
        {
            NextRefreshTime = DateTime.Now;
            Dictionary<string, string> properties = new Dictionary<string, string> {
                                {"Class","HouseEditViewModel" },
                                {"Command","ExecuteRefreshCommandAsync" }
                            };
            try
            {
                ShowLoading(AppResources.Language_InTheLoad, 15);

                // Asks for page 1 with a page size of 99999, so the list arrives in a single call
                // instead of being paged.
                var opt = new { id = houseModel.id, page = 1, pageSize = 99999 };
                ServiceResponse Result = await BusinessService.Request("GetHouse_DevList", opt);

                if (Result.Exception == null)
                {
                    // A message that is an ApiResult carries a server error to toast; any other
                    // message is JSON text to deserialize. Every request in this class follows the
                    // same pattern.
                    ApiResult apiResult = Result.Message as ApiResult;
                    if (apiResult == null)
                    {
                        var RespM = JsonHelper.Deserialize<reHouseApiModel>(Result.Message.ObjToStr());
                        if (RespM.devs.Count == 0)
                        {
                            grid1 = true;
                            HideLoading();
                        }
                        else
                        {
                            grid1 = false;
                            HideLoading();
                        }
                        if (RespM.IsNotNullOrEmpty())
                        {
                            // Clears before adding, so repeated refreshes replace the list instead
                            // of appending duplicates.
                            DataList.Clear();
                            foreach (var item in RespM.devs)
                            {
                                DataList.Add(item);

                            }
                        }
                    }
                    else
                    {
                        Toast(apiResult.errmsg);
                    }

                }
                else
                {
                    Crashes.TrackError(Result.Exception, properties);
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex, properties);
            }
        }

        private RelayCommand _selectDeviceCommand;

        public RelayCommand SelectDeviceCommand
        {
            get
            {

                return _selectDeviceCommand ?? (_selectDeviceCommand = new RelayCommand(async () =>
                {
                    // Ignored while IsBusy is set. Otherwise it passes this view model to the
                    // selection page's view model.
                    if (IsBusy) return;

                    SelectDevicePage selectPage = new SelectDevicePage(new SelectDeviceViewModel(this));
                    await App.Navigation.PushAsync(selectPage);
                }));
            }
        }

        private RelayCommand _saveCommand;

        public RelayCommand SaveCommand
        {
            get
            {

                return _saveCommand ?? (_saveCommand = new RelayCommand(async () =>
                {
                    Dictionary<string, string> properties = new Dictionary<string, string> {
                                {"Class","MergeDetailsPage" },
                                {"Command","SaveCommand" }
                            };
                    // Both checks run before any request. A blank name, or a list of one device,
                    // stops the save with a toast and no loading dialog.
                    if (StringHelper.IsNullOrEmpty(Name))
                    {
                        Toast(AppResources.Language_ClustersNameNotNull);
                        return;
                    }
                    if (DataList.Count < 2)
                    {
                        Toast(AppResources.Language_AddAtLeastTwoDevices);
                        return;
                    }
                    // This dialog is hidden by the single HideLoading at the end, after whichever
                    // branch ran.
                    Acr.UserDialogs.UserDialogs.Instance.ShowLoading(AppResources.Language_InTheSave);
                    if (houseModel == null)
                    {

                        try
                        {

                            properties.Add("Request", "AddHouse");
                            var opt = new { name = Name, local = "" };
                            ServiceResponse Result = await BusinessService.Request("AddHouse", opt);
                            if (Result.Exception == null)
                            {
                                ApiResult apiResult = Result.Message as ApiResult;
                                if (apiResult == null)
                                {
                                    var RespM = JsonHelper.Deserialize<reHouseBaseApiModel>(Result.Message.ObjToStr());


                                    // A reply that passes the check but has id 0 counts as a
                                    // failed creation.
                                    if (RespM.IsNotNullOrEmpty() && RespM.id != 0)
                                    {
                                        int addsuccess = 0;
                                        // Adds devices one at a time and keeps going after a
                                        // failure. A device counts as added only if its reply
                                        // parses to a non-empty model; error replies are toasted
                                        // and transport exceptions are skipped.
                                        foreach (var item in DataList)
                                        {
                                            var opt1 = new { udid = item.udid, house_id = RespM.id };
                                            Result = await BusinessService.Request("AddDevToHouse", opt1);
                                            if (Result.Exception == null)
                                            {
                                                apiResult = Result.Message as ApiResult;
                                                if (apiResult == null)
                                                {
                                                    var RespM1 = JsonHelper.Deserialize<reDevsApiModel>(Result.Message.ObjToStr());
                                                    if (RespM1.IsNotNullOrEmpty())
                                                    {
                                                        addsuccess++;
                                                    }
                                                }
                                                else
                                                {
                                                    Toast(apiResult.errmsg);
                                                }

                                            }
                                        }

                                        // All-or-nothing: with 3 devices and addsuccess at 2, the
                                        // new house is deleted through "DelHouse" and the page
                                        // stays open. Only a full 3 of 3 caches the house,
                                        // broadcasts and pops.
                                        if (DataList.Count == addsuccess)
                                        {
                                            BaseDB.houseList.Add(RespM);
                                            MessagingService.Current.SendMessage("RefreshHouseList");
                                            Toast(AppResources.Language_AddClustersSuccessful);
                                            await App.Navigation.PopAsync();
                                        }
                                        else
                                        {
                                            await BusinessService.Request("DelHouse", new { id = RespM.id });
                                        }

                                    }
                                    else
                                    {
                                        Toast(AppResources.Language_AddClustersFailure);
                                    }
                                }
                                else
                                {
                                    Toast(apiResult.errmsg);

                                }
                            }
                            else
                            {
                                Crashes.TrackError(Result.Exception, properties);
                            }
                        }
                        catch (Exception ex)
                        {
                            Crashes.TrackError(ex, properties);
                        }
                    }
                    else
                    {
                        try
                        {

                            properties.Add("Request", "UpdateHouses");
                            // DataList is not sent. The rename keeps the existing local value,
                            // because membership changes in edit mode are made one by one by
                            // DeleteCommand.
                            var opt = new { id = houseModel.id, name = Name, local = houseModel.local };
                            ServiceResponse Result = await BusinessService.Request("UpdateHouses", opt);
                            if (Result.Exception == null)
                            {
                                ApiResult apiResult = Result.Message as ApiResult;
                                if (apiResult == null)
                                {
                                    var RespM = JsonHelper.Deserialize<reHouseBaseApiModel>(Result.Message.ObjToStr());

                                    if (RespM.IsNotNullOrEmpty() && RespM.id != 0)
                                    {
                                        // Updates the cached house found by the returned id, so
                                        // the list page can redraw without refetching.
                                        var listdb = BaseDB.houseList.FirstOrDefault(h => h.id == RespM.id);
                                        listdb.name = Name;
                                        listdb.local = houseModel.local;
                                        MessagingService.Current.SendMessage("RefreshHouseList");
                                        Toast(AppResources.Language_EditClustersSuccessful);
                                        await App.Navigation.PopAsync();
                                    }
                                    else
                                    {
                                        Toast(AppResources.Language_EditClustersFailure);

                                    }
                                }
                                else
                                {
                                    Toast(apiResult.errmsg);
                                }
                            }

                        }
                        catch (Exception ex)
                        {
                            Acr.UserDialogs.UserDialogs.Instance.HideLoading();

                            Crashes.TrackError(ex, properties);
                        }
                    }



                    Acr.UserDialogs.UserDialogs.Instance.HideLoading();

                }));
            }
        }

        public async Task DeleteCommand(reDevsBaseApiModel model)
        {
            Dictionary<string, string> properties = new Dictionary<string, string> {
                                {"Class","HouseEditViewModel" },
                                {"Command","DeleteCommand" }
                            };

            try
            {
                // In create mode nothing exists on the server yet, so removal only affects the
                // local list and grid1.
                if (houseModel.IsNullOrEmpty())
                {
                    DataList.Remove(model);
                    if (DataList.Count == 0)
                    {
                        grid1 = true;
                    }
                    else
                    {
                        grid1 = false;
                    }
                }
                else
                {
                    // In edit mode the device is detached from the house on the server first,
                    // using the house id and the device's own id.
                    var opt = new { house_id = houseModel.id, id = model.id };
                    ServiceResponse Result = await BusinessService.Request("DelDevToHouse", opt);
                    if (Result.Exception == null)
                    {
                        ApiResult apiResult = Result.Message as ApiResult;
                        if (apiResult == null)
                        {
                            // The reply is read as a boolean; only true removes the device
                            // locally.
                            if (Result.Message.ObjToBool())
                            {
                                DataList.Remove(model);
                                // Not awaited, so grid1 set below reflects the local removal until
                                // the reload clears DataList, refills it from the server and sets
                                // grid1 again.
                                ExecuteRefreshCommandAsync();
                                if (DataList.Count == 0)
                                {
                                    grid1 = true;
                                }
                                else
                                {
                                    grid1 = false;
                                }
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
                        Crashes.TrackError(Result.Exception, properties);
                    }

                }


            }
            catch (Exception ex)
            {

                Crashes.TrackError(ex, properties);
            }
        }
    }
}
