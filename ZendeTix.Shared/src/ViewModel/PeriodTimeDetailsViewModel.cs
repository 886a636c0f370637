/*
 * Backs a form for adding or editing a device's recurring time window. InitData fills "00"-"23"
 * hour lists and "00"-"59" minute lists, preselects the entries matching Model's start and end
 * times, and builds the chosen weekdays as a list and a comma-joined label. GetPeriodTimeList
 * fetches the device's windows and shifts their times from UTC+8 to the phone's offset,
 * re-deriving each weekday. UpdatePeriodTime sends an add or an update, depending on whether
 * Model.id is positive.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ZendeTix.Core;
using ZendeTix.Core.Foundation;
using ZendeTix.Core.Helper;
using ZendeTix.Core.Service;
using ZendeTix.Core.Util;
using ZendeTix.Shared.Business;
using ZendeTix.Shared.Model;
using ZendeTix.Shared.Resx;
using Xamarin.Forms;

namespace ZendeTix.Shared.ViewModel
{
    public class PeriodTimeDetailsViewModel : ViewModelBase
    {
        /// <summary>
        /// Weekdays of the window being edited, filled from Model.devsandweek.
        /// </summary>
        public ObservableRangeCollection<Week> ListWeek
        {
            get { return _listWeek; }

            set
            {
                Set(ref _listWeek, value);
            }

        }

        public ObservableRangeCollection<string> StartTimeHours
        {
            get => startTimeHours;

            set
            {
                Set(ref startTimeHours, value);
            }
        }

        public ObservableRangeCollection<string> StartTimeMins
        {
            get => startTimeMins;

            set
            {
                Set(ref startTimeMins, value);
            }
        }

        public ObservableRangeCollection<string> EndTimeHours
        {
            get => endTimeHours;

            set
            {
                Set(ref endTimeHours, value);
            }
        }

        public ObservableRangeCollection<string> EndTimeMins
        {
            get => endTimeMins;

            set
            {
                Set(ref endTimeMins, value);
            }
        }

        /// <summary>
        /// Comma-joined Name1 of the selected weekdays. InitData builds it, for example "a,b,"
        /// trimmed to "a,b".
        /// </summary>
        public string Week
        {
            get => _week;

            set
            {
                Set(ref _week, value);
            }
        }

        public string SelectedStartHours
        {
            get => selectedStartHours;

            set
            {
                Set(ref selectedStartHours, value);
            }
        }

        public string SelectedStartMins
        {
            get => selectedStartMins;

            set
            {
                Set(ref selectedStartMins, value);
            }
        }

        public string SelectedEndHours
        {
            get => selectedEndHours;

            set
            {
                Set(ref selectedEndHours, value);
            }
        }

        public string SelectedEndMins
        {
            get => selectedEndMins;

            set
            {
                Set(ref selectedEndMins, value);
            }
        }

        /// <summary>
        /// The window being edited. An id above 0 means an existing record, and its devid, mergeid
        /// and houseid are sent with every request.
        /// </summary>
        public reDevsAndTimeApiModel Model { get; set; }

        ObservableRangeCollection<Week> _listWeek = new ObservableRangeCollection<Week>();

        ObservableRangeCollection<string> startTimeHours = new ObservableRangeCollection<string>();

        ObservableRangeCollection<string> startTimeMins = new ObservableRangeCollection<string>();

        ObservableRangeCollection<string> endTimeHours = new ObservableRangeCollection<string>();

        ObservableRangeCollection<string> endTimeMins = new ObservableRangeCollection<string>();

        string _week = "";

        string selectedStartHours;

        string selectedStartMins;

        string selectedEndHours;

        string selectedEndMins;
        bool isEdit;

        /// <summary>
        /// model must not be null, because model.id is read before anything checks it.
        /// </summary>
        public PeriodTimeDetailsViewModel(reDevsAndTimeApiModel model)
        {
            if (model.id > 0)
                isEdit = true;
            this.Model = model;
            InitData();
        }

        /// <summary>
        /// Lists are appended to, not replaced, so calling this more than once would duplicate
        /// entries. In this code only the constructor calls it.
        /// </summary>
        public void InitData()
        {
            try
            {
                //初始化时间＆分
                for (int i = 0; i < 24; i++)
                {
                    // Zero-pads to two digits: 7 becomes "07", 15 stays "15".
                    string sTmp = "";
                    if (i < 10)
                        sTmp = "0" + i.ObjToStr();
                    else
                        sTmp = i.ObjToStr();

                    StartTimeHours.Add(sTmp);
                    EndTimeHours.Add(sTmp);
                }

                // 0 to 59 inclusive, 60 entries.
                for (int i = 0; i <= 59; i++)
                {
                    string sTmp = "";
                    if (i < 10)
                        sTmp = "0" + i.ObjToStr();
                    else
                        sTmp = i.ObjToStr();

                    StartTimeMins.Add(sTmp);
                    EndTimeMins.Add(sTmp);
                }

                //获取
                if (Model.IsNotNullOrEmpty())
                {
                    // Picks entries by the same zero-padded text. A start time of 09:05 selects
                    // "09" and "05". Any valid hour or minute has a matching entry.
                    SelectedStartHours = StartTimeHours.FirstOrDefault(x => x == (Model.starttime.Hour >= 10 ? Model.starttime.Hour.ToString() : "0" + Model.starttime.Hour.ToString()));
                    SelectedStartMins = StartTimeMins.FirstOrDefault(x => x == (Model.starttime.Minute >= 10 ? Model.starttime.Minute.ToString() : "0" + Model.starttime.Minute.ToString()));
                    SelectedEndHours = EndTimeHours.FirstOrDefault(x => x == (Model.endtime.Hour >= 10 ? Model.endtime.Hour.ToString() : "0" + Model.endtime.Hour.ToString()));
                    SelectedEndMins = EndTimeMins.FirstOrDefault(x => x == (Model.endtime.Minute >= 10 ? Model.endtime.Minute.ToString() : "0" + Model.endtime.Minute.ToString()));

                    // Each week value is expected to be 1-7 and indexes the TimeHelper arrays at
                    // week-1. A value outside that range throws, and the empty catch leaves the
                    // lists partly filled.
                    foreach (var item1 in Model.devsandweek)
                    {
                        var y = TimeHelper._weekdays[item1.week.ObjToInt() - 1];
                        var y1 = TimeHelper._weekdays1[item1.week.ObjToInt() - 1];

                        ListWeek.Add(new Week { Id = item1.week.ObjToInt(), Name = y, Name1 = y1 });
                        Week += y1 + ",";
                    }

                    // Removes the comma added after the last name.
                    Week = Week.TrimEnd(',');
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// 获取定时列表
        /// </summary>
        public async Task<List<reDevsAndTimeApiModel>> GetPeriodTimeList(int iPageIndex = 1, int iPageSize = 999)
        {
            List<reDevsAndTimeApiModel> timeList = new List<reDevsAndTimeApiModel>();

            var para = new { devid = Model.devid, iPageIndex = iPageIndex, iPageSize = iPageSize };
            var response = await BusinessService.Request("GetDevPeriodTimeList", para);
            if (response.Exception == null)
            {
                ApiResult reult = response.Message as ApiResult;
                if (reult == null)
                {
                    var reDevsAndTimeApiModel = response.Message as List<reDevsAndTimeApiModel>;
                    if (reDevsAndTimeApiModel.IsNotNullOrEmpty())
                    {
                        timeList.Clear();
                        //获取时区
                        DateTime localNow = DateTime.Now;
                        //本机时区与UTC时区的时间差值
                        var offsetString = localNow.ToString("zzz");
                        var offsetHours = int.Parse(offsetString.SubString(0, 3));
                        var offsetMinutes = int.Parse((offsetHours < 0 ? "-" : "+") + offsetString.SubString(4, 2));
                        foreach (var item in reDevsAndTimeApiModel)
                        {
                            // Server times are treated as UTC+8. With a +05:30 phone, a server
                            // 20:00 becomes 12:00 UTC and then 17:30 local.
                            var starttime = item.starttime.AddHours(-8);
                            var endtime = item.endtime.AddHours(-8);
                            starttime = starttime.AddHours(offsetHours).AddMinutes(offsetMinutes);
                            endtime = endtime.AddHours(offsetHours).AddMinutes(offsetMinutes);

                            for (int i = 0; i < item.devsandweek.Count; i++)
                            {
                                reDevsAndWeekApiModel t = item.devsandweek[i];

                                // Each weekday is re-derived from the shifted start time, so a
                                // window that crosses midnight moves to the neighbouring day, in
                                // local days like the picks that the duplicate check compares.
                                var weekTime = TimeHelper.GetNextDayOfWeek(starttime, TimeHelper.GetDayOfWeek(t.week), item.starttime);
                                // Maps DayOfWeek (Sunday=0) to 1-7 with Monday=1: Monday gives
                                // (1+6)%7+1=1, Sunday gives (0+6)%7+1=7. The weekday is updated in
                                // place on the item.
                                t.week = (byte)(((int)weekTime.DayOfWeek + 6) % 7 + 1);
                                // If item.week starts as null, concatenation treats it as empty.
                                item.week = item.week + TimeHelper._weekdays[t.week - 1] + ",";
                            }


                            // Written back only after the weekday loop, because GetNextDayOfWeek
                            // above still needs the unshifted item.starttime.
                            item.starttime = starttime;
                            item.endtime = endtime;

                            item.week = (item.week ?? "").TrimEnd(',');

                            timeList.Add(item);
                        }
                    }
                }
                else
                {
                    Toast(reult.errmsg);
                }
            }
            return timeList;
        }

        /// <summary>
        /// Returns true only when the response deserializes into a non-empty reDevsAndTimeApiModel.
        /// A request exception (with no message shown), an ApiResult, or an empty result all return
        /// false.
        /// </summary>
        public async Task<bool> UpdatePeriodTime(reDevsAndTimeApiModel model, List<reDevsAndWeekApiModel> listWeek, DateTime beginTime, DateTime endTime)
        {
            // Ids come from this.Model, and the weekdays and times from the caller. An id of 0
            // goes with the "AddPeriodTime" request.
            var para = new { devid = this.Model.devid, mergeid = this.Model.mergeid, houseid = this.Model.houseid, listWeek = listWeek, beginTime = beginTime, endTime = endTime, id = this.Model.id };
            var response = await BusinessService.Request(this.Model.id > 0 ? "UpdatePeriodTime" : "AddPeriodTime", para);
            if (response.Exception == null)
            {
                ApiResult reult = response.Message as ApiResult;
                if (reult == null)
                {
                    if (StringHelper.IsNotNullOrEmpty(JsonHelper.Deserialize<reDevsAndTimeApiModel>(response.Message.ObjToStr())))
                    {
                        Toast(this.Model.id > 0 ? AppResources.Language_EditSuccessful : AppResources.Language_AddSuccess);
                        return true;
                    }
                    else
                    {
                        Toast(this.Model.id > 0 ? AppResources.Language_EditFailure : AppResources.Language_AddFailure);
                    }
                }
                else
                {
                    Toast(reult.errmsg);
                }
            }
            return false;
        }
    }
}
