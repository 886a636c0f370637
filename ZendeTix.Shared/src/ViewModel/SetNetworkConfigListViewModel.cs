/*
 * Backs a screen with three tabbed lists (devices, merged devices, partitions) and a set of Wi-Fi
 * feedback counters. RefreshCommand, or a direct ExecuteRefreshCommandAsync call, loads one tab's
 * rows from BaseDB and swaps them into the matching bound collection on the UI thread.
 * SelectAllCommand toggles check marks across the current tab. The Get*List helpers turn chosen
 * merge or partition ids into device ids or identifier strings through BusinessService requests.
 * SelectedTabIndex is the shared state that decides which tab each refresh and select-all touches.
 */
using ZendeTix.Core;
using ZendeTix.Core.Helper;
using ZendeTix.Core.Service;
using ZendeTix.Core.Util;
using ZendeTix.Shared.Business;
using ZendeTix.Shared.DB;
using ZendeTix.Shared.Helpers;
using ZendeTix.Shared.Model;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;

using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace ZendeTix.Shared.ViewModel
{
	public class SetNetworkConfigListViewModel : ZendeTix.Core.Foundation.ViewModelBase
    {
		#region Fields
		/// <summary>
		/// Tab order used by every switch in this class: 0 devices, 1 merged devices, 2 partitions;
		/// any other value makes refresh and select-all do nothing.
		/// </summary>
		private int _selectedTabIndex = 0;
		/// <summary>
		/// These three flags remember the last select-all state per tab so SelectAllCommand can
		/// flip it; in this class only that method changes them.
		/// </summary>
		private bool _DataListSelectAll = false;
		private bool _MergeListSelectAll = false;
		private bool _HouseListSelectAll = false;
		private bool _IsPopup = false;
		private Core.Foundation.ObservableRangeCollection<reDevsApiModel> _dataList;
		private Core.Foundation.ObservableRangeCollection<reMergeApiModel> _mergeList;
		private Core.Foundation.ObservableRangeCollection<reHouseBaseApiModel> _houseList;
		#endregion

		#region properties
		/// <summary>
		/// Wi-Fi feedback counts kept by App's SetWIFI handler, and the frames still unanswered.
		/// </summary>
		public int SuccessfulCount { get; set; }
		public int FailedCount { get; set; }
		public int TimeoutCount { get; set; }
		public int TotalCount { get; set; }
		/// <summary>
		/// Derived rather than stored, and timeouts are not included: with 3 successes, 1 failure
		/// and 2 timeouts it reads 4.
		/// </summary>
		public int CompleteCount => SuccessfulCount + FailedCount;
		public bool IsTimeOut { get; set; }
		public List<wsMessage> SetWIFIDevList { get; } = new List<wsMessage>();

		public int SelectedTabIndex
		{
			get { return _selectedTabIndex; }
			set { this.Set(ref _selectedTabIndex, value); }
		}
		public bool DataListSelectAll
        {
			get { return _DataListSelectAll; }
			set { this.Set(ref _DataListSelectAll, value); }
		}
		public bool MergeListSelectAll
        {
			get { return _MergeListSelectAll; }
			set { this.Set(ref _MergeListSelectAll, value); }
		}
		public bool HouseListSelectAll
        {
			get { return _HouseListSelectAll; }
			set { this.Set(ref _HouseListSelectAll, value); }
		}
		public bool IsPopup
        {
			get { return _IsPopup; }
			set { this.Set(ref _IsPopup, value); }
		}
		public Core.Foundation.ObservableRangeCollection<reDevsApiModel> DataList
        {
			get { return _dataList; }
			set { this.Set(ref _dataList, value); }
		}
		public Core.Foundation.ObservableRangeCollection<reMergeApiModel> MergeList
        {
			get { return _mergeList; }
			set { this.Set(ref _mergeList, value); }
		}
		public Core.Foundation.ObservableRangeCollection<reHouseBaseApiModel> HouseList
		{
			get { return _houseList; }
			set { this.Set(ref _houseList, value); }
		}
		#endregion

		#region  Constructors
		public SetNetworkConfigListViewModel()
        {
			this.DataList = new Core.Foundation.ObservableRangeCollection<reDevsApiModel>();
			this.MergeList = new Core.Foundation.ObservableRangeCollection<reMergeApiModel>();
			this.HouseList= new Core.Foundation.ObservableRangeCollection<reHouseBaseApiModel>();
		}
		#endregion

		/// <summary>
		/// Set to now plus 15 minutes for whichever tab RefreshCommand refreshes; nothing in this
		/// class reads them.
		/// </summary>
		public DateTime NextRefreshTime0 { get; set; }
		public DateTime NextRefreshTime1 { get; set; }
		public DateTime NextRefreshTime2 { get; set; }
		#region Commands
		ICommand refreshCommand;
		/// <summary>
		/// Created lazily on first access. The next refresh time is stamped before loading, so it
		/// moves forward even if the load fails. Exceptions are swallowed, and IsBusy is cleared in
		/// finally either way.
		/// </summary>
		public ICommand RefreshCommand => refreshCommand ?? (refreshCommand = new Command(async () =>
		{
			try
			{
				IsBusy = true;
				switch (SelectedTabIndex)
                {
                    case 0:
						NextRefreshTime0 = DateTime.Now.AddMinutes(15);
                        break;
                    case 1:
						NextRefreshTime1 = DateTime.Now.AddMinutes(15);
						break;
                    case 2:
						NextRefreshTime2 = DateTime.Now.AddMinutes(15);
						break;
                }
				await ExecuteRefreshCommandAsync();
			}
			catch (Exception) { }
			finally { IsBusy = false; }
		}));

		/// <summary>
		/// Passing -1 means use SelectedTabIndex; passing an index lets callers refresh a tab that
		/// is not on screen. Only the fetch is awaited. Clearing and refilling the list is posted
		/// to the main thread, so the returned task can complete before the collection holds the
		/// new rows.
		/// </summary>
		public async Task ExecuteRefreshCommandAsync(int selectedTabIndex = -1, int iPageIndex = 1, int iPageSize = 999)
        {
			var IntSelectedTabIndex = selectedTabIndex == -1 ? SelectedTabIndex : selectedTabIndex;
			switch (IntSelectedTabIndex)
			{
				case 0: // 设备列表
					var devList = await BaseDB.GetDevList(iPageIndex, iPageSize);
					// The bound collection is cleared and refilled one item at a time on the UI
					// thread. RefreshDevList is sent only after the list is full.
					Device.BeginInvokeOnMainThread(() =>
					{
						DataList.Clear();
						foreach (reDevsApiModel item in devList)
						{
							DataList.Add(item);
						}
						FormsToolkit.MessagingService.Current.SendMessage("RefreshDevList");
					});
					break;
				case 1: // 合并设备列表
					// Unlike the other two tabs, this one sends no message after its list is
					// filled.
					var mergeList = await BaseDB.GetMergeList(iPageIndex, iPageSize);
					
					Device.BeginInvokeOnMainThread(() =>
					{
						MergeList.Clear();
						foreach (reMergeApiModel item in mergeList)
						{
							MergeList.Add(item);
						}
					});
					break;
				case 2: // 分区列表
					var houseList = await BaseDB.GetHouseList(iPageIndex,  iPageSize);

					Device.BeginInvokeOnMainThread(() =>
					{
						HouseList.Clear();
						foreach (reHouseBaseApiModel item in houseList)
						{
							HouseList.Add(item);
						}
						FormsToolkit.MessagingService.Current.SendMessage("RefreshHouseList");
					});
					break;

				default:
					break;
			}
		}

		ICommand dataCheckCommand;
		public ICommand DataCheckCommand => dataCheckCommand ?? (dataCheckCommand = new Command(async (object reDevsApiModel) =>
		{

		}));

		/// <summary>
		/// 切换当前标签页列表的全选状态
		/// </summary>
		public void SelectAllCommand()
		{
			// Only the current tab changes, and an empty list leaves its flag untouched. For
			// example, with the flag false and 3 rows, the first call sets the flag and all 3
			// IsCheck to true. A second call clears them all, including rows that were checked by
			// hand.
			switch (SelectedTabIndex)
			{
				case 0: // 设备列表
					if (DataList.Count > 0)
					{
						DataListSelectAll = !DataListSelectAll;
						DataList.ForEach((item) =>
						{
							item.IsCheck = DataListSelectAll;
						});
					}
					break;
				case 1: // 合并设备列表
					if (MergeList.Count > 0)
					{
						MergeListSelectAll = !MergeListSelectAll;
						MergeList.ForEach((item) =>
						{
							item.IsCheck = MergeListSelectAll;
						});
					}
					break;
				case 2: // 分区列表
					if (HouseList.Count > 0)
					{
						HouseListSelectAll = !HouseListSelectAll;
						HouseList.ForEach((item) =>
						{
							item.IsCheck = HouseListSelectAll;
						});
					}
					break; 

				default:
					break;
			}
		}
		#endregion
		/// <summary>
		/// Sends one GetMerge_DevList request per merge id, one after another, passing the id with
		/// 1 and 99999. Responses carrying an exception or an ApiResult are skipped, so a failing
		/// id adds nothing. Ids are appended in order without de-duplication, so a device found
		/// under two merges appears twice. An empty input returns an empty list without any
		/// request.
		/// </summary>
		public async Task<List<int>> GetMergeDevList(List<int> mergeList)
        {
			List<int> devList = new List<int>();
			foreach (var mergeItem in mergeList)
            {
				z<int, int, int> data = new z<int, int, int>(mergeItem, 1, 99999);
				ServiceResponse response = await BusinessService.Request("GetMerge_DevList", data);
				if (response.Exception == null && !(response.Message is ApiResult))
				{
					// The message is converted to a string before it is deserialized. A model or
					// mergeanddev list that fails the StringHelper check adds nothing.
					reMergeApiModel reMergeApiModel = JsonHelper.Deserialize<reMergeApiModel>(ConvertHelper.ObjToStr(response.Message));
					if (StringHelper.IsNotNullOrEmpty(reMergeApiModel) && StringHelper.IsNotNullOrEmpty(reMergeApiModel.mergeanddev))
					{
						reMergeApiModel.mergeanddev.ForEach((dev) =>
						{
							devList.Add(dev.id);
						});
					}
				}
			}
			
			return devList;
		}
		/// <summary>
		/// Same flow as GetMergeDevList, but it sends GetHouse_DevList per partition id and reads
		/// ids from the devs list of a reHouseApiModel.
		/// </summary>
		public async Task<List<int>> GetHouseDevList(List<int> houseList)
		{
			List<int> devList = new List<int>();
			foreach (var houseItem in houseList)
			{
				ac<int, int, int> data = new ac<int, int, int>(houseItem, 1, 99999);
				ServiceResponse response = await BusinessService.Request("GetHouse_DevList", data);
				if (response.Exception == null && !(response.Message is ApiResult))
				{
					reHouseApiModel reHouseApiModel = JsonHelper.Deserialize<reHouseApiModel>(ConvertHelper.ObjToStr(response.Message));
					if (StringHelper.IsNotNullOrEmpty(reHouseApiModel) && StringHelper.IsNotNullOrEmpty(reHouseApiModel.devs))
					{
						reHouseApiModel.devs.ForEach((dev) =>
						{
							devList.Add(dev.id);
						});
					}
				}
			}
			return devList;
		}

		/// <summary>
		/// Sends the same GetMerge_DevList request per id as GetMergeDevList, but collects each
		/// device's mac instead of its id.
		/// </summary>
		public async Task<List<string>> GetDataDevMacList(List<int> dataList)
		{
			List<string> devList = new List<string>();
			foreach (var dataItem in dataList)
			{
				z<int, int, int> data = new z<int, int, int>(dataItem, 1, 99999);
				ServiceResponse response = await BusinessService.Request("GetMerge_DevList", data);
				if (response.Exception == null && !(response.Message is ApiResult))
				{
					reMergeApiModel reMergeApiModel = JsonHelper.Deserialize<reMergeApiModel>(ConvertHelper.ObjToStr(response.Message));
					if (StringHelper.IsNotNullOrEmpty(reMergeApiModel) && StringHelper.IsNotNullOrEmpty(reMergeApiModel.mergeanddev))
					{
						reMergeApiModel.mergeanddev.ForEach((dev) =>
						{
							devList.Add(dev.mac);
						});
					}
				}
			}

			return devList;
		}
		/// <summary>
		/// Uses the same merge request as GetDataDevMacList, but collects each device's udid rather
		/// than its mac.
		/// </summary>
		public async Task<List<string>> GetMergeDevMacList(List<int> mergeList)
		{
			List<string> devList = new List<string>();
			foreach (var mergeItem in mergeList)
			{
				z<int, int, int> data = new z<int, int, int>(mergeItem, 1, 99999);
				ServiceResponse response = await BusinessService.Request("GetMerge_DevList", data);
				if (response.Exception == null && !(response.Message is ApiResult))
				{
					reMergeApiModel reMergeApiModel = JsonHelper.Deserialize<reMergeApiModel>(ConvertHelper.ObjToStr(response.Message));
					if (StringHelper.IsNotNullOrEmpty(reMergeApiModel) && StringHelper.IsNotNullOrEmpty(reMergeApiModel.mergeanddev))
					{
						reMergeApiModel.mergeanddev.ForEach((dev) =>
						{
							devList.Add(dev.udid);
						});
					}
				}
			}

			return devList;
		}
		/// <summary>
		/// Partition counterpart of the method above: it sends GetHouse_DevList per id and collects
		/// each device's udid from devs.
		/// </summary>
		public async Task<List<string>> GetHouseDevMacList(List<int> houseList)
		{
			List<string> devList = new List<string>();
			foreach (var houseItem in houseList)
			{
				ac<int, int, int> data = new ac<int, int, int>(houseItem, 1, 99999);
				ServiceResponse response = await BusinessService.Request("GetHouse_DevList", data);
				if (response.Exception == null && !(response.Message is ApiResult))
				{
					reHouseApiModel reHouseApiModel = JsonHelper.Deserialize<reHouseApiModel>(ConvertHelper.ObjToStr(response.Message));
					if (StringHelper.IsNotNullOrEmpty(reHouseApiModel) && StringHelper.IsNotNullOrEmpty(reHouseApiModel.devs))
					{
						reHouseApiModel.devs.ForEach((dev) =>
						{
							devList.Add(dev.udid);
						});
					}
				}
			}
			return devList;
		}
	}
}
