/*
 * Loads and deletes the time schedules of one device and shows them in DataList with local times
 * and weekday names. The device id comes from the model passed in, or from one built out of a
 * ControlDeviceEditViewModel's device, merge and house ids. InitData, RefreshCommand and
 * DeleteCommand all fill the list through ExecuteRefreshCommandAsync, which calls
 * GetDevPeriodTimeList and rewrites each entry's times and weekdays before adding it. Errors
 * returned as ApiResult are shown in a toast.
 */
using ZendeTix.Core;
using ZendeTix.Core.Foundation;
using ZendeTix.Core.Service;
using ZendeTix.Core.Util;
using ZendeTix.Shared.Business;
using ZendeTix.Shared.Model;
using ZendeTix.Shared.Resx;
using Microsoft.AppCenter.Crashes;
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Xamarin.Forms;
using System.Threading.Tasks;

namespace ZendeTix.Shared.ViewModel
{
    public class PeriodTimeListViewModel : ViewModelBase
    {
        private reFileAndDevsApiModel model;
        private ObservableRangeCollection<reDevsAndTimeApiModel> _dataList = new ObservableRangeCollection<reDevsAndTimeApiModel>();

        public ObservableRangeCollection<reDevsAndTimeApiModel> DataList
        {
            get { return _dataList; }
            set
            {
                Set<ObservableRangeCollection<reDevsAndTimeApiModel>>(ref this._dataList, value);
            }
        }

        /// <summary>
        /// Set 15 minutes ahead each time RefreshCommand runs; nothing in this class reads it.
        /// </summary>
        public DateTime NextRefreshTime;

        public PeriodTimeListViewModel(reFileAndDevsApiModel model)
        {
            this.model = model;
        }

        /// <summary>
        /// The schedules of the device, wall or group that the edit page shows.
        /// </summary>
        public PeriodTimeListViewModel(ControlDeviceEditViewModel owner)
            : this(new reFileAndDevsApiModel { devid = owner.DataModel?.id, mergeid = owner.MergeModel?.id, houseid = owner.HouseModel?.id })
        {
        }

        public Task InitData() => ExecuteRefreshCommandAsync();

        private ICommand refreshCommand;

        //刷新方法  
        public ICommand RefreshCommand
        {
            get
            {
                // Any exception from the refresh is discarded, and the finally block clears IsBusy
                // either way.
                return refreshCommand ?? (refreshCommand = new Command(async () =>
                 {

                     try
                     {
                         IsBusy = true;
                         NextRefreshTime = DateTime.Now.AddMinutes(15);
                         await ExecuteRefreshCommandAsync(1, 999);


                     }
                     catch (Exception)
                     {

                     }
                     finally
                     {
                         IsBusy = false;

                     }

                 }));
            }
        }
        /// <summary>
        /// 刷新时段列表。
        /// </summary>
        /// <returns>异步Task。</returns>
        public async Task ExecuteRefreshCommandAsync(int iPageIndex = 1, int iPageSize = 999)
        {

            try
            {
                await Task.Run(async () =>
                {
                    // Only a device id above zero loads anything; otherwise no request is made and
                    // DataList keeps its items.
                    if (model.devid > 0)
                    {                            
                        var GetDevPeriodTimeListParam = new GetDevPeriodTimeListParam
                            (model.devid, iPageIndex, iPageSize);
                        var response = await BusinessService.Request("GetDevPeriodTimeList", GetDevPeriodTimeListParam);
                        if (response.Exception == null)
                        {

                            // An ApiResult message means the server reported an error, and its
                            // errmsg is toasted; any other message is taken as the schedule list.
                            if (!(response.Message is ApiResult ar))
                            {
                                var arr = response.Message as List<reDevsAndTimeApiModel>;
                                // The list is cleared before the null check, so an empty result
                                // leaves DataList empty.
                                DataList.Clear();
                                if (StringHelper.IsNotNullOrEmpty<List<reDevsAndTimeApiModel>>(arr))
                                {


                                    // The device offset comes from the "zzz" format, e.g. "+09:30"
                                    // gives Thour 9 and Tmin 30, and "-05:00" gives -5 and 0.
                                    string TimeZoneStr = DateTime.Now.ToString("zzz");
                                    int Thour = int.Parse(StringHelper.SubString(TimeZoneStr, 0, 3));
                                    int Tmin = int.Parse((Thour < 0 ? "-" : "+") + StringHelper.SubString(TimeZoneStr, 4, 2));
                                    foreach (reDevsAndTimeApiModel s in arr)
                                    {
                                        // Each time is shifted back 8 hours and then forward by
                                        // the device offset: with offset +09:30, a start of 10:00
                                        // becomes 11:30.
                                        s.starttime = s.starttime.AddHours(-8);
                                        s.endtime = s.endtime.AddHours(-8);
                                        s.starttime = s.starttime.AddHours(Thour).AddMinutes(Tmin);
                                        s.endtime = s.endtime.AddHours(Thour).AddMinutes(Tmin);
                                        for (int i = 0; i < s.devsandweek.Count; i++)
                                        {
                                            reDevsAndWeekApiModel week = s.devsandweek[i];
                                            // The weekday is recomputed from the shifted start
                                            // time, with the time as received passed as the third
                                            // argument.
                                            DateTime dt1 = TimeHelper.GetNextDayOfWeek(s.starttime, TimeHelper.GetDayOfWeek((int)week.week), s.starttime.AddHours(-Thour).AddMinutes(-Tmin).AddHours(8));
                                            var now = (int)dt1.DayOfWeek;
                                            // DayOfWeek counts Sunday as 0; it is moved to 7 so
                                            // days run 1 to 7 and dayIndex 0 to 6 indexes
                                            // _weekdays1, e.g. Sunday gives index 6.
                                            if (now == 0)
                                            {
                                                now = 7;
                                            }
                                            // The entry keeps the local day, so its edit page
                                            // shows and saves the day as picked.
                                            week.week = (byte)now;
                                            var dayIndex = now - 1;
                                            s.week = s.week + TimeHelper._weekdays1[dayIndex] + ",";
                                        }
                                        // Each name is appended with a trailing comma, and the
                                        // last comma is trimmed once all days are done, e.g.
                                        // "A,B," becomes "A,B".
                                        s.week = (s.week ?? "").TrimEnd(',');

                                        DataList.Add(s);
                                    }

                                }
                            }
                            else
                            {
                                Toast(ar.errmsg);
                            }
                        }
                    }
                });
              


            }
            catch (Exception )
            {

            }
        }

        /// <summary>
        /// Deletes one schedule by its id through DelPeriodTime, reusing GetDevPeriodTimeListParam;
        /// on a true result the list is reloaded with the default page 1 and size 999 before the
        /// success toast.
        /// </summary>
        public async Task DeleteCommand(int id)
        {

            try
            {
                var GetDevPeriodTimeListParam = new GetDevPeriodTimeListParam
                           (id);
                var response = await BusinessService.Request("DelPeriodTime", GetDevPeriodTimeListParam);
                if (response.Exception == null)
                {
                    if (!(response.Message is ApiResult ar))
                    {
                        if (ConvertHelper.ObjToBool(response.Message))
                        {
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
                        Toast(ar.errmsg);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception is reported with the schedule id and shown as a failed delete.
                var properties = new Dictionary<string, string> { { "Class", "PeriodTimeListViewModel" }, { "Command", "DeleteCommand" }, { "id", id.ToString() } };
                Crashes.TrackError(ex, properties);
                Toast(AppResources.Language_DeleteFailed);

            }
        }


    }
}
