/*
 * Shows locally stored sent and received logs, reading them from SqliteHelper one page at a time
 * into two observable lists chosen by the selected tab. RefreshCommand resets that tab's page
 * counter and reloads it from the start. LoadMoreCommand appends the next page. Both go through
 * ExecuteRefreshCommandAsync, which also sets the tab's load-more status.
 */
using System;
using Xamarin.Forms;
using ZendeTix.Shared.Model;
using ZendeTix.Core.Control;
using ZendeTix.Core.Foundation;
using ZendeTix.Shared.Helpers;
using System.Linq;
using ZendeTix.Shared.Resx;

namespace ZendeTix.Shared.ViewModel
{
    public class LogViewModel : ViewModelBase
    {
        int _selectedTabIndex;
        public int SelectedTabIndex
        {
            get { return _selectedTabIndex; }
            set
            {
                Set(ref _selectedTabIndex, value);
            }
        }
        /// <summary>
        /// Set to 15 minutes after each refresh.
        /// </summary>
        public DateTime NextRefreshTime { get; set; }

        public ObservableRangeCollection<LogSendModel> SendLogList { get; } = new ObservableRangeCollection<LogSendModel>();

        public ObservableRangeCollection<LogReceivedModel> ReceivedLogList { get; } = new ObservableRangeCollection<LogReceivedModel>();

        private System.Windows.Input.ICommand refreshCommand;

        /// <summary>
        /// Next page to fetch for each tab, starting at 1; each tab has its own counter, so
        /// switching tabs keeps its place.
        /// </summary>
        int sendPageIndex = 1;
        int receivedPageIndex = 1;
        int pageSize = 50;
        public LogViewModel()
        {                 
        }

        public System.Windows.Input.ICommand RefreshCommand => refreshCommand ?? (refreshCommand = new Command(async () =>
        {
            // The load inside runs synchronously, so IsBusy is set and cleared within the same
            // call.
            IsBusy = true;
            try
            {
                var index = SelectedTabIndex;
                switch (index)
                {
                    case 0:
                        // The selected tab's page counter is reset here. Page 1 then clears the
                        // list before the reload.
                        sendPageIndex = 1;
                        break;
                    case 1:
                        receivedPageIndex = 1;
                        break;
                }
                NextRefreshTime = DateTime.Now.AddMinutes(15);
                ExecuteRefreshCommandAsync();
            }
            catch (Exception ex)
            {
            }
            finally
            {
                IsBusy = false;
            }
        }));

        public void ExecuteRefreshCommandAsync()
        {
            // Tab indices other than 0 and 1 load nothing.
            switch (SelectedTabIndex)
            {
                case 0:
                    // Page 1 means a fresh load, so the old rows are cleared before adding.
                    if (sendPageIndex == 1)
                    {
                        SendLogList.Clear();
                    }
                    var sends = SqliteHelper.Current.QueryLogSends(sendPageIndex, pageSize);
                    if (sends.Count > 0)
                    {
                        // The counter advances only when rows came back, so an empty result leaves
                        // it in place for the next attempt.
                        sendPageIndex++;
                        SendLogList.AddRange(sends);                       
                        // The whole list is compared with pageSize. 30 rows on page 1 gives 30 <
                        // 50, so Success (all loaded); 50 rows gives Default (more may follow).
                        // After two full pages the count is 100, so a short third page still gives
                        // Default, and only the next empty fetch gives Success.
                        SendLoadStatus = SendLogList.Count < pageSize ? LoadMoreStatus.Success : LoadMoreStatus.Default;
                    }
                    else
                    {
                        // An empty first page means there are no logs at all (LastEmptyData); an
                        // empty later page means the end was reached.
                        SendLoadStatus = sendPageIndex <= 1 ? LoadMoreStatus.LastEmptyData : LoadMoreStatus.Success;                       
                    }
                    break;
                case 1:
                    if (receivedPageIndex == 1)
                    {
                        ReceivedLogList.Clear();
                    }
                    var receiveds = SqliteHelper.Current.QueryLogReceiveds(receivedPageIndex, pageSize);
                    if (receiveds.Count > 0)
                    {
                        receivedPageIndex++;
                        ReceivedLogList.AddRange(receiveds);
                        ReceivedLoadStatus = ReceivedLogList.Count < pageSize ? LoadMoreStatus.Success : LoadMoreStatus.Default;
                    }
                    else
                    {
                        ReceivedLoadStatus = receivedPageIndex <= 1 ? LoadMoreStatus.LastEmptyData : LoadMoreStatus.Success;
                    }
                    break;
            }
        }

        LoadMoreStatus sendLoadStatus;
        public LoadMoreStatus SendLoadStatus
        {
            get { return sendLoadStatus; }
            set
            {
                Set(ref sendLoadStatus, value);
            }
        }

        LoadMoreStatus receivedLoadStatus;
        public LoadMoreStatus ReceivedLoadStatus
        {
            get { return receivedLoadStatus; }
            set
            {
                Set(ref receivedLoadStatus, value);
            }
        }

        private System.Windows.Input.ICommand loadMoreCommand;
        public System.Windows.Input.ICommand LoadMoreCommand => loadMoreCommand ?? (loadMoreCommand = new Command(async () =>
        {
            // Reads the next page of the current tab using the counter left by the previous load.
            ExecuteRefreshCommandAsync();
        }));
    }
}
