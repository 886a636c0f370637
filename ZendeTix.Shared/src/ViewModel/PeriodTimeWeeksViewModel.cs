/*
 * Builds one selectable entry per name in TimeHelper._weekdays, numbered from 1, and marks an
 * entry as selected when the given list holds a Week with that Id.
 */
using System.Collections.Generic;
using System.Linq;
using ZendeTix.Core.Foundation;
using ZendeTix.Core.Util;

namespace ZendeTix.Shared.ViewModel
{
    public class PeriodTimeWeeksViewModel : ViewModelBase
    {
        private ObservableRangeCollection<SelectableData<Week>> weekList = new ObservableRangeCollection<SelectableData<Week>>();

        public ObservableRangeCollection<SelectableData<Week>> WeekList
        {
            get { return weekList; }
            set
            {
                Set<ObservableRangeCollection<SelectableData<Week>>>(ref this.weekList, value);
            }
        }


        public PeriodTimeWeeksViewModel(List<Week> weeks)
        {

            for (int i = 0; i < TimeHelper._weekdays.Length; i++)
            {
                SelectableData<Week> week = new SelectableData<Week>() { Data = new Week { Id = i + 1, Name = TimeHelper._weekdays[i], Name1 = TimeHelper._weekdays1[i] } };
                // With a null or empty list, Selected keeps its default for every day.
                if (StringHelper.IsNotNullOrEmpty<List<Week>>(weeks))
                {
                    // Matching is by Id only, e.g. a passed Week with Id 3 selects the third
                    // entry.
                    if (StringHelper.IsNullOrEmpty<Week>(weeks.FirstOrDefault(x => x.Id == week.Data.Id)))
                    {
                        week.Selected = false;
                    }
                    else
                    {
                        week.Selected = true;
                    }
                }
                WeekList.Add(week); ;
            }
        }
    }
}
