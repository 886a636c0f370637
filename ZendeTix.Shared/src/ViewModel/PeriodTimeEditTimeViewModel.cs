/*
 * Builds the weekday choices for a period-time editor. Each name in TimeHelper._weekdays becomes a
 * selectable Week, and it starts selected when the parent view model's ListWeek already holds a
 * week with the same Id.
 */
using System.Linq;
using ZendeTix.Core.Foundation;
using ZendeTix.Core.Util;
using Rg.Plugins.Popup;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Interfaces;
using Rg.Plugins.Popup.Interfaces.Animations;
using Xamarin.Forms;

namespace ZendeTix.Shared.ViewModel
{
	public class PeriodTimeEditTimeViewModel : ViewModelBase
	{
		public ControlDeviceEditViewModel VM;

		public PeriodTimeEditViewModel ParentVM;

		private ObservableRangeCollection<SelectableData<Week>> _dataList = new ObservableRangeCollection<SelectableData<Week>>();

		public ObservableRangeCollection<SelectableData<Week>> DataList
		{
			get { return _dataList; }
			set { Set(ref _dataList, value); }
		}

		public PeriodTimeEditTimeViewModel()
		{
		}

		/// <summary>
		/// Only this constructor fills DataList; the parameterless one leaves it empty.
		/// </summary>
		public PeriodTimeEditTimeViewModel(ControlDeviceEditViewModel vm, PeriodTimeEditViewModel parentVM)
		{ 
			VM = vm;
            ParentVM = parentVM;
			InitData();
		}

		public void InitData()
		{
            // A fresh collection means repeated calls rebuild the list instead of appending
            // duplicates.
            DataList = new ObservableRangeCollection<SelectableData<Week>>();

			for (int i = 0; i < TimeHelper._weekdays.Length; i++)
			{
				var m = new SelectableData<Week>()
				{
					Data = new Week() { Id = i + 1, Name = TimeHelper._weekdays[i]}
				};

				// When ParentVM fails this check, the inner if/else is skipped and Selected keeps
				// its default, but the entry is still added.
				if(ParentVM.IsNotNullOrEmpty())
				if (ParentVM.ListWeek.FirstOrDefault(x => x.Id == m.Data.Id).IsNullOrEmpty())
				{
					m.Selected = false;
				}
				else
				{
					m.Selected = true;
				}
				DataList.Add(m);
			}
		}
	}
}
