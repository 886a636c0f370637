/*
 * Holds the lists behind a tabbed control screen (devices, merges and houses) and reloads the one
 * for the current tab. RefreshCommand stamps that tab's next refresh time and calls
 * ExecuteRefreshCommandAsync. That method reads from BaseDB and announces the result with a
 * MessagingService message. Merge and house results are copied into their collections on the main
 * thread before the message goes out.
 */
using FormsToolkit;
using System;
using System.Threading.Tasks;
using ZendeTix.Core.Foundation;
using ZendeTix.Core.Service;
using ZendeTix.Core.Util;
using ZendeTix.Shared.DB;
using ZendeTix.Shared.Model;
using Xamarin.Forms;

namespace ZendeTix.Shared.ViewModel
{
    public class ControlListViewModel : ViewModelBase
    {
        private ObservableRangeCollection<reDevsApiModel> _dataList;
        private ObservableRangeCollection<reMergeApiModel> _mergeList;
        private ObservableRangeCollection<reHouseBaseApiModel> _houseList;

        public ObservableRangeCollection<reDevsApiModel> DataList
        {
            get { return _dataList; }
            set { base.Set(ref _dataList, value, "DataList"); }
        }

        public ObservableRangeCollection<reMergeApiModel> MergeList
        {
            get { return _mergeList; }
            set { base.Set(ref _mergeList, value, "MergeList"); }
        }

        public ObservableRangeCollection<reHouseBaseApiModel> HouseList
        {
            get { return _houseList; }
            set { base.Set(ref _houseList, value, "HouseList"); }
        }
        /// <summary>
        /// All three collections exist before any refresh, so bindings and the Clear calls in
        /// ExecuteRefreshCommandAsync don't meet null.
        /// </summary>
        public ControlListViewModel()
        {
            DataList = new ObservableRangeCollection<reDevsApiModel>();
            MergeList = new ObservableRangeCollection<reMergeApiModel>();
            HouseList = new ObservableRangeCollection<reHouseBaseApiModel>();
        }

        /// <summary>
        /// One timestamp per tab, set 15 minutes ahead when RefreshCommand refreshes that tab; none
        /// is read in this class.
        /// </summary>
        public DateTime NextRefreshTime0 { get; set; }
        public DateTime NextRefreshTime1 { get; set; }
        public DateTime NextRefreshTime2 { get; set; }

        private System.Windows.Input.ICommand refreshCommand;

        public System.Windows.Input.ICommand RefreshCommand =>
            refreshCommand ?? (refreshCommand = new Command(async () =>
            {
                try
                {
                    IsBusy = true;
                    // A tab index outside 0 to 2 sets no timestamp but still reaches the refresh
                    // call.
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

                    // Passing -1 tells ExecuteRefreshCommandAsync to use SelectedTabIndex.
                    await ExecuteRefreshCommandAsync(-1, iPageIndex: 1, iPageSize: 999);
                }
                catch (Exception)
                {
                }
                finally
                {
                    IsBusy = false;
                }
            }));

        public async Task ExecuteRefreshCommandAsync(int selectedTabIndex = -1, int iPageIndex = 1, int iPageSize = 999)
        {
            // Called with 1 while tab 2 is selected, this loads merges; called with -1, it loads
            // the selected tab. Any index other than 0, 1 or 2 loads nothing.
            var index = selectedTabIndex == -1 ? SelectedTabIndex : selectedTabIndex;
            switch (index)
            {
                case 0:
                    // The device list returned isn't kept here and DataList isn't filled; only the
                    // RefreshDevList message is sent.
                    await BaseDB.GetDevList(iPageIndex, iPageSize);
                    MessagingService.Current.SendMessage("RefreshDevList");
                    break;
                case 1:
                    var mergeList = await BaseDB.GetMergeList(iPageIndex, iPageSize);
                    // The collection is changed on the main thread because bound views observe it,
                    // and the message is sent after the copy so receivers see the full list.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        MergeList.Clear();
                        foreach (var item in mergeList)
                        {
                            MergeList.Add(item);
                        }
                        // Unlike the other two messages, this one carries the argument false.
                        MessagingService.Current.SendMessage("RefreshMergeList",false);

                    });
                    break;
                case 2:
                    var houseList = await BaseDB.GetHouseList(iPageIndex, iPageSize);
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        HouseList.Clear();
                        foreach (var item in houseList)
                        {
                            HouseList.Add(item);
                        }
                        MessagingService.Current.SendMessage("RefreshHouseList");
                    });
                    break;

            }
        }

        private int _selectedTabIndex;
        public int SelectedTabIndex
        {
            get { return _selectedTabIndex; }
            set { Set(ref _selectedTabIndex, value, "SelectedTabIndex"); }
        }
    }
}
