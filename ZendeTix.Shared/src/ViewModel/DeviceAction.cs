/*
 * Backs the screen that creates or edits a weekly time period for a device, and holds a small
 * record of online and offline device counts. The PeriodTimeEditViewModel constructor stores the
 * device view model, the parent list view model and an optional existing period, and then InitData
 * fills the hour and minute pickers and preselects values. EditWeekCommand opens a page for
 * choosing weekdays and hands it this view model. SaveCommand turns the picks into a request,
 * refreshes the parent list and pops the page on success. Whether a period is passed in decides
 * between the update request and the add request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Acr.UserDialogs;
using ZendeTix.Core;
using Xamarin.Forms;
using ZendeTix.Core.Foundation;
using ZendeTix.Shared.Page;
using ZendeTix.Core.Service;
using ZendeTix.Core.Util;
using ZendeTix.Core.Extension;
using ZendeTix.Core.Helper;
using ZendeTix.Shared.Business;
using ZXing.Net.Mobile.Forms;
using ZXing.Common;
using Plugin.Media.Abstractions;
using Plugin.Media;

namespace ZendeTix.Shared.ViewModel
{
    /// <summary>
    /// 设备信息
    /// </summary>
    public class DeviceState
    {
        /// <summary>
        /// 在线设备
        /// </summary>
        public int OnLine { get; set; }

        /// <summary>
        /// 离线设备
        /// </summary>
        public int OffLine { get; set; }
    }

    public class PeriodTimeEditViewModel : ViewModelBase
    {
        /// <summary>
        /// True only when an existing period was passed to the constructor, in which case
        /// SaveCommand sends UpdatePeriodTime with that period's id instead of AddPeriodTime.
        /// </summary>
        public bool isEdit;
        /// <summary>
        /// Its DataModel, MergeModel and HouseModel ids are sent with every save request, and any
        /// of them may be null.
        /// </summary>
        public ControlDeviceEditViewModel VM;
        /// <summary>
        /// Its InitData is awaited after a successful save, so the list holds the change before
        /// this page is popped.
        /// </summary>
        public PeriodTimeListViewModel ParentVM;
        public Model.reDevsAndTimeApiModel Model { get; set; }
        /// <summary>
        /// Holds the chosen weekday names joined by commas for display, built from ListWeek in
        /// InitData.
        /// </summary>
        string _week;
        public string Week
        {
            get { return _week; }
            set { Set(ref _week, value); }
        }
        string _selectedHours1;
        public string SelectedHours1
        {
            get { return _selectedHours1; }
            set { Set(ref _selectedHours1, value); }
        }
        string _selectedMin1;
        public string SelectedMin1
        {
            get { return _selectedMin1; }
            set { Set(ref _selectedMin1, value); }
        }
        string _selectedHours2;
        public string SelectedHours2
        {
            get { return _selectedHours2; }
            set { Set(ref _selectedHours2, value); }
        }
        string _selectedMin2;
        public string SelectedMin2
        {
            get { return _selectedMin2; }
            set { Set(ref _selectedMin2, value); }
        }
        /// <summary>
        /// Holds the chosen weekdays; each Id is a weekday number that is sent as a byte on save,
        /// and an empty list blocks saving.
        /// </summary>
        ObservableRangeCollection<Week> _listWeek = new ObservableRangeCollection<Week>();
        public ObservableRangeCollection<Week> ListWeek
        {
            get { return _listWeek; }
            set { Set(ref _listWeek, value); }
        }
        ObservableRangeCollection<string> _hours1 = new ObservableRangeCollection<string>();
        public ObservableRangeCollection<string> Hours1
        {
            get { return _hours1; }
            set { Set(ref _hours1, value); }
        }
        ObservableRangeCollection<string> _min1 = new ObservableRangeCollection<string>();
        public ObservableRangeCollection<string> Min1
        {
            get { return _min1; }
            set { Set(ref _min1, value); }
        }
        ObservableRangeCollection<string> _hours2 = new ObservableRangeCollection<string>();
        public ObservableRangeCollection<string> Hours2
        {
            get { return _hours2; }
            set { Set(ref _hours2, value); }
        }
        ObservableRangeCollection<string> _min2 = new ObservableRangeCollection<string>();
        public ObservableRangeCollection<string> Min2
        {
            get { return _min2; }
            set { Set(ref _min2, value); }
        }
        /// <summary>
        /// Leaves Model null and does not call InitData, so the picker lists stay empty.
        /// </summary>
        public PeriodTimeEditViewModel()
        {
        }
        public PeriodTimeEditViewModel(ControlDeviceEditViewModel vm, PeriodTimeListViewModel parentVM, Model.reDevsAndTimeApiModel model = null)
        {
            if (model != null)
            {
                isEdit = true;
            }
            Model = model;
            VM = vm;
            ParentVM = parentVM;
            InitData();
        }

        /// <summary>
        /// Appends to the picker lists without clearing them, so each call adds another full set of
        /// entries; Model must already be assigned before the call.
        /// </summary>
        public void InitData()
        {
            // Both branches give the same unpadded text, so hours run from "0" to "23" and minutes
            // from "0" to "59", which matches ObjToStr of DateTime.Hour and Minute further down.
            for (int i = 0; i < 24; i++)
            {
                string hour = "";
                if (i < 10)
                {
                    hour = ConvertHelper.ObjToStr(i);
                }
                else
                { hour = ConvertHelper.ObjToStr(i); }
                Hours1.Add(hour);
            }
            foreach (var item in Hours1)
            {
                Hours2.Add(item);
            }
            for (int i = 0; i < 60; i++)
            {
                string min = "";
                if (i < 10)
                {
                    min = ConvertHelper.ObjToStr(i);
                }
                else
                {
                    min = ConvertHelper.ObjToStr(i);
                }
                Min1.Add(min);
            }
            foreach (var item in Min1)
            {
                Min2.Add(item);
            }
            if (Model.IsNotNullOrEmpty())
            {
                // For a start time of 07:05 this selects "7" and "5"; a value missing from the
                // list leaves the selection null.
                SelectedHours1 = Hours1.FirstOrDefault(x => x == ConvertHelper.ObjToStr(Model.starttime.Hour));
                SelectedMin1 = Min1.FirstOrDefault(x => x == ConvertHelper.ObjToStr(Model.starttime.Minute));
                SelectedHours2 = Hours2.FirstOrDefault(x => x == ConvertHelper.ObjToStr(Model.endtime.Hour));
                SelectedMin2 = Min2.FirstOrDefault(x => x == ConvertHelper.ObjToStr(Model.endtime.Minute));
                foreach (var item in Model.devsandweek)
                {
                    // Weekday numbers start at 1, so week 1 reads _weekdays[0], and a week of 0
                    // would index -1 and throw.
                    string name = Core.Util.TimeHelper._weekdays[ConvertHelper.ObjToInt(item.week) - 1];
                    ListWeek.Add(new Week()
                    {
                        Id = ConvertHelper.ObjToInt(item.week),
                        Name = name
                    });
                    // With weeks 1 and 3, Week grows to two names that each end in a comma, and
                    // the TrimEnd below drops the last comma.
                    Week += name + ",";
                }
                // If devsandweek is empty, Week stays null here and is left null.
                Week = Week?.TrimEnd(',');
            }
            else
            {
                // A new period defaults to 0:0 for both its start and its end.
                SelectedHours1 = Hours1.FirstOrDefault();
                SelectedMin1 = Min1.FirstOrDefault();
                SelectedHours2 = Hours2.FirstOrDefault();
                SelectedMin2 = Min2.FirstOrDefault();
            }
        }
        private RelayCommand _editWeekCommand;
        public RelayCommand EditWeekCommand
        {
            get
            {
                // The command is created on first access and reused afterwards.
                return _editWeekCommand ?? (_editWeekCommand = new RelayCommand(async () =>
                {
                    // Returning while IsBusy is set keeps a repeated tap from starting another
                    // push.
                    if (IsBusy)
                        return;
                    Begin("加载中...", 15);
                    // The week page receives the device view model and this instance, so that page
                    // can reach this period's weekday selection.
                    PeriodTimeEditTimePage page = new PeriodTimeEditTimePage(new PeriodTimeEditTimeViewModel(VM, this));
                    await App.Navigation.PushAsync(page);
                    End();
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
                    // Only the time of day comes from the pickers, and the date part is today's;
                    // the text is built as year-month-day hour:minute:00 without padding, so hour
                    // 7 and minute 5 give 7:5:00.
                    DateTime startTime = ConvertHelper.ObjToDate(DateTime.Now.Year + "-" + DateTime.Now.Month + "-" + DateTime.Now.Day + " " + SelectedHours1 + ":" + SelectedMin1 + ":00");
                    DateTime endTime = ConvertHelper.ObjToDate(DateTime.Now.Year + "-" + DateTime.Now.Month + "-" + DateTime.Now.Day + " " + SelectedHours2 + ":" + SelectedMin2 + ":00");
                    // This check runs after the times are built, so an empty weekday list shows a
                    // toast and sends nothing.
                    if (ListWeek.Count == 0)
                    {
                        Toast(Resx.AppResources.Language_ChooseTime);
                        return;
                    }
                    List<Model.reDevsAndWeekApiModel> listWeek = new List<Model.reDevsAndWeekApiModel>();
                    foreach (var item in ListWeek)
                    {
                        listWeek.Add(new Model.reDevsAndWeekApiModel { week = (byte)item.Id });
                    }
                    if (isEdit)
                    {
                        // Sends the same payload as the add request, plus the id of the period
                        // being edited.
                        var result = await BusinessService.Request("UpdatePeriodTime", new
                        {
                            devId = VM.DataModel?.id,
                            mergeId = VM.MergeModel?.id,
                            houseId = VM.HouseModel?.id,
                            DevTimeWeek = listWeek,
                            StartTime = startTime,
                            EndTime = endTime,
                            id = Model.id
                        });
                        // When the request reports an exception, nothing is shown and the page
                        // stays open.
                        if (result.Exception == null)
                        {
                            // An ApiResult message carries a server error, and its errmsg is shown
                            // as it is.
                            if (result.Message is Core.Service.ApiResult)
                            {
                                Toast(((Core.Service.ApiResult)result.Message).errmsg);
                            }
                            else if (StringHelper.IsNotNullOrEmpty(result.Message.ObjToStr().Deserialize<Model.reDevsAndTimeApiModel>()))
                            {
                                // Reached only when the message deserializes to a non-empty
                                // period; the parent is refreshed before the pop so the list is
                                // current when it reappears.
                                Toast(Resx.AppResources.Language_EditSuccessful);
                                await ParentVM.InitData();
                                await App.Navigation.PopAsync();
                            }
                            else
                            {
                                Toast(Resx.AppResources.Language_EditFailure);
                            }
                        }
                    }
                    else
                    {
                        // Sends the same payload as the update request minus the period id, and
                        // the reply is handled as in the update branch.
                        var result = await BusinessService.Request("AddPeriodTime", new
                        {
                            devId = VM.DataModel?.id,
                            mergeId = VM.MergeModel?.id,
                            houseId = VM.HouseModel?.id,
                            DevTimeWeek = listWeek,
                            StartTime = startTime,
                            EndTime = endTime,
                        });
                        if (result.Exception == null)
                        {
                            if (result.Message is Core.Service.ApiResult)
                            {
                                Toast(((Core.Service.ApiResult)result.Message).errmsg);
                            }
                            else if (StringHelper.IsNotNullOrEmpty(result.Message.ObjToStr().Deserialize<Model.reDevsAndTimeApiModel>()))
                            {
                                Toast(Resx.AppResources.Language_AddSuccess);
                                await ParentVM.InitData();
                                await App.Navigation.PopAsync();
                            }
                            else
                            {
                                Toast(Resx.AppResources.Language_AddFailure);
                            }
                        }
                    }
                }));
            }
        }
    }
}
