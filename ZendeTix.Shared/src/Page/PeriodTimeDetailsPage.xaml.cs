/*
 * Edits a period time entry made of a start time, an end time and a set of weekdays, and saves it
 * through the view model. The constructor stores the entry and an optional refresh callback, then
 * sets a view model built from the entry as BindingContext, which the lazy ViewModel property
 * reads. Tapping the week row opens a weekday picker that reports back through SelectWeek. Saving
 * checks the input, rejects a copy of an existing entry, shifts the times and weekdays, sends the
 * update, and on success runs the callback and closes the page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZendeTix.Core;
using ZendeTix.Shared.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZendeTix.Shared.Model;
using ZendeTix.Core.Util;
using ZendeTix.Core.Helper;

namespace ZendeTix.Shared.Page
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PeriodTimeDetailsPage : ContentPage
    {
        PeriodTimeDetailsViewModel vm;

        /// <summary>
        /// Cached on first use, so BindingContext must already hold a PeriodTimeDetailsViewModel,
        /// as it does once the constructor finishes.
        /// </summary>
        private PeriodTimeDetailsViewModel ViewModel => vm ?? (vm = BindingContext as PeriodTimeDetailsViewModel);

        ZendeTix.Shared.Model.reDevsAndTimeApiModel reDevsTimeModel = null;

        private Action updateListAction = null;

        public PeriodTimeDetailsPage(ZendeTix.Shared.Model.reDevsAndTimeApiModel model, Action updateListAction)
        {
            InitializeComponent();

            reDevsTimeModel = model;

            this.updateListAction = updateListAction;

            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(this, true);
            BindingContext = new PeriodTimeDetailsViewModel(model);
        }

        private async void Week_Tapped(object sender, EventArgs e)
        {
            // The picker gets a copy of the current selection and calls SelectWeek with the new
            // choice.
            PeriodTimeWeeksPage page = new PeriodTimeWeeksPage(ViewModel.ListWeek.ToList(), SelectWeek);
            await NavigationHelper.PushAsync(Navigation, page);
        }

        private async void Save_Clicked(object sender, EventArgs e)
        {
            DateTime cTime = DateTime.Now;
            // Both times fall on today's date, so only the chosen hours and minutes differ.
            DateTime beginTime = (cTime.Year + "-" + cTime.Month + "-" + cTime.Day + " " + ViewModel.SelectedStartHours + ":" + ViewModel.SelectedStartMins + ":00").ObjToDate();
            DateTime endTime = (cTime.Year + "-" + cTime.Month + "-" + cTime.Day + " " + ViewModel.SelectedEndHours + ":" + ViewModel.SelectedEndMins + ":00").ObjToDate();

            if (beginTime == endTime)
            {
                ViewModel.Toast(ZendeTix.Shared.Resx.AppResources.Language_KSSJJSSJ);
                return;
            }
            if (ViewModel.ListWeek.Count == 0)
            {
                ViewModel.Toast(ZendeTix.Shared.Resx.AppResources.Language_ChooseTime);
                return;
            }

            List<reDevsAndWeekApiModel> listWeek = new List<reDevsAndWeekApiModel>();
            foreach (var item in ViewModel.ListWeek)
            {
                listWeek.Add(new reDevsAndWeekApiModel { week = (byte)item.Id });
            }

            // Requests up to 999 existing entries in one page to look for a copy.
            foreach (var item in await ViewModel.GetPeriodTimeList(1, 999))
            {
                // The comparison uses local times of day before the server-zone shift below.
                if (item.starttime.TimeOfDay == beginTime.TimeOfDay && item.endtime.TimeOfDay == endTime.TimeOfDay && item.devsandweek.Count == listWeek.Count)
                {
                    bool ok = true;
                    item.devsandweek.ForEach(d =>
                    {
                        // With equal counts, an entry counts as a copy only if each of its
                        // weekdays is in the new selection.
                        if (listWeek.FirstOrDefault(w => w.week == d.week).IsNullOrEmpty())
                            ok = false;
                    });

                    if (ok)
                    {
                        ViewModel.Toast(ZendeTix.Shared.Resx.AppResources.Language_TimeRepeatsItself);
                        return;
                    }
                }
            }

            //时区
            string timeZone = DateTime.Now.ToString("zzz");
            int hour = int.Parse(timeZone.SubString(0, 3));
            // The minutes take the sign of the hours, so both parts of an offset shift the same
            // way; "+05:30" gives 5 and 30, "-03:30" gives -3 and -30.
            int minute = int.Parse(((hour < 0 ? "-" : "+") + timeZone.SubString(4, 2)));

            // Removes the local offset, then adds eight hours.
            beginTime = beginTime.AddHours(-hour).AddMinutes(-minute);
            beginTime = beginTime.AddHours(8);

            endTime = endTime.AddHours(-hour).AddMinutes(-minute);
            endTime = endTime.AddHours(8);
            foreach (var w in listWeek)
            {
                // Weekdays are recomputed after the shift, since the time change can move the
                // start onto another day.
                cTime = beginTime.GetNextDayOfWeek(((int)w.week).GetDayOfWeek(), beginTime.AddHours(hour - 8).AddMinutes(minute));
                // Sunday is stored as 7, and Monday to Saturday keep 1 to 6.
                int week = cTime.DayOfWeek == DayOfWeek.Sunday ? 7 : (int)cTime.DayOfWeek;
                w.week = byte.Parse(week.ToString());
            }

            if (await ViewModel.UpdatePeriodTime(reDevsTimeModel, listWeek, beginTime, endTime))
            {
                // The callback runs before the page closes, so the previous list is refreshed.
                updateListAction?.Invoke();

                await Navigation.PopAsync();
            }
        }

        public void SelectWeek(List<ZendeTix.Shared.ViewModel.Week> weeks)
        {
            ViewModel.ListWeek.Clear();
            ViewModel.ListWeek.AddRange(weeks);

            // Builds the week label from the picked names, for example "Mon,Tue" for two days.
            string weekStr = "";
            foreach (var w in weeks)
            {
                weekStr += w.Name1 + ",";
            }
            ViewModel.Week = weekStr.TrimEnd(',');
        }
    }
}
