/*
 * Backs a media page with two bound collections: DataList holds the user's files fetched from the
 * server, and DeviceList holds a fixed set of placeholder shortcuts. The constructor creates
 * DeviceList, fills it with the placeholders, and then starts the file request without awaiting
 * it, so the view model is returned before DataList is filled. LoadFileListAsync replaces DataList
 * only when the server returns a usable list, and it builds each file's display path from its URL
 * parts.
 */
using ZendeTix.Core.Foundation;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using FormsToolkit;
using ZendeTix.Shared.Business;
using ZendeTix.Shared.Model;
using ZendeTix.Core.Service;
using ZendeTix.Core.Util;
using ZendeTix.Shared.Helper;
using ZendeTix.Core.Helper;
namespace ZendeTix.Shared.ViewModel
{
    public class MyMediaViewModel : ViewModelBase
    {
        private ObservableRangeCollection<reShortCut> _deviceList;

        public ObservableRangeCollection<reShortCut> DeviceList
        {
            get { return _deviceList; }
            set { Set(ref _deviceList, value); }
        }

        public ObservableRangeCollection<reFileApiModel> DataList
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
        /// Created along with the field, so DataList can be cleared and appended to as soon as the
        /// object exists, before any setter runs.
        /// </summary>
        ObservableRangeCollection<reFileApiModel> _dataList = new ObservableRangeCollection<reFileApiModel>();
        public MyMediaViewModel()
        {
            DeviceList = new ObservableRangeCollection<reShortCut>();
            // AddPlaceholderShortcuts contains no await, so it runs to completion synchronously
            // here and DeviceList already holds its entries before the file request starts.
            AddPlaceholderShortcuts();
            LoadFileListAsync();
        }

        /// <summary>
        /// Requests page 1 with size 999 as a single page. Unlike the merge calls, the payload is
        /// cast directly to List&lt;reFileApiModel&gt; rather than deserialized from text. A
        /// message of any other type therefore yields null and leaves DataList as it was.
        /// </summary>
        public async Task LoadFileListAsync()
        {
            var par = new
            {
                page = 1,
                size = 999,
            };
            var result = await BusinessService.Request("GetMyFileList", par);
            // When the request reports an exception, nothing changes and no toast is shown.
            if (result.Exception == null)
            {
                var apiResult = result.Message as ApiResult;
                if (apiResult == null)
                {
                    var fileList = result.Message as List<reFileApiModel>;
 
                    if (fileList.IsNotNullOrEmpty())
                    {
                        // The list is cleared only after the new one passes IsNotNullOrEmpty, so a
                        // failed, empty or error response keeps the files already shown.
                        DataList.Clear();
                        foreach (reFileApiModel model in fileList)
                        {
                            // The path is fileurl, then Base_API_URL, then thumbnailpath, with
                            // backslashes in the last two turned into forward slashes; for
                            // example, a thumbnailpath of thumb\a.jpg contributes thumb/a.jpg.
                            // fileurl is used as it is. The path is set before the model is added,
                            // so the added item already carries it.
                            model.filepath = model.fileurl + Config.Base_API_URL.Replace("\\","/") + model.thumbnailpath.Replace("\\", "/");

                            DataList.Add(model);
                        }
                    }
                }
                else
                {
                    // A server-side ApiResult error shows its errmsg and leaves DataList
                    // untouched.
                    Toast(apiResult.errmsg);
                }
            }
        }
        /// <summary>
        /// Appends 42 shortcuts, each named "1", to DeviceList. It adds to whatever the list
        /// already holds, so a second call adds another 42 rather than resetting the list.
        /// </summary>
        public async Task AddPlaceholderShortcuts()
        {
            DeviceList.Add(new reShortCut()
            {
                name = "1",
            });
            DeviceList.Add(new reShortCut()
            {
                name = "1",
            });
            DeviceList.Add(new reShortCut()
            {
                name = "1",
            });
            DeviceList.Add(new reShortCut()
            {
                name = "1",
            });
            DeviceList.Add(new reShortCut()
            {
                name = "1",
            });
            DeviceList.Add(new reShortCut()
            {
                name = "1",
            });
            DeviceList.Add(new reShortCut()
            {
                name = "1",
            });
            DeviceList.Add(new reShortCut()
            {
                name = "1",
            });
            DeviceList.Add(new reShortCut()
            {
                name = "1",
            });
            DeviceList.Add(new reShortCut()
            {
                name = "1",
            });
            DeviceList.Add(new reShortCut()
            {
                name = "1",
            });
            DeviceList.Add(new reShortCut()
            {
                name = "1",
            });
            DeviceList.Add(new reShortCut()
            {
                name = "1",
            });
            DeviceList.Add(new reShortCut()
            {
                name = "1",
            });
            DeviceList.Add(new reShortCut()
            {
                name = "1",
            });
            DeviceList.Add(new reShortCut()
            {
                name = "1",
            });
            DeviceList.Add(new reShortCut()
            {
                name = "1",
            });
            DeviceList.Add(new reShortCut()
            {
                name = "1",
            });
            DeviceList.Add(new reShortCut()
            {
                name = "1",
            });
            DeviceList.Add(new reShortCut()
            {
                name = "1",
            });
            DeviceList.Add(new reShortCut()
            {
                name = "1",
            });
            DeviceList.Add(new reShortCut()
            {
                name = "1",
            });
            DeviceList.Add(new reShortCut()
            {
                name = "1",
            });
            DeviceList.Add(new reShortCut()
            {
                name = "1",
            });
            DeviceList.Add(new reShortCut()
            {
                name = "1",
            });
            DeviceList.Add(new reShortCut()
            {
                name = "1",
            });
            DeviceList.Add(new reShortCut()
            {
                name = "1",
            });
            DeviceList.Add(new reShortCut()
            {
                name = "1",
            });
            DeviceList.Add(new reShortCut()
            {
                name = "1",
            });
            DeviceList.Add(new reShortCut()
            {
                name = "1",
            });
            DeviceList.Add(new reShortCut()
            {
                name = "1",
            });
            DeviceList.Add(new reShortCut()
            {
                name = "1",
            });
            DeviceList.Add(new reShortCut()
            {
                name = "1",
            });
            DeviceList.Add(new reShortCut()
            {
                name = "1",
            });
            DeviceList.Add(new reShortCut()
            {
                name = "1",
            });
            DeviceList.Add(new reShortCut()
            {
                name = "1",
            });
            DeviceList.Add(new reShortCut()
            {
                name = "1",
            });
            DeviceList.Add(new reShortCut()
            {
                name = "1",
            });
            DeviceList.Add(new reShortCut()
            {
                name = "1",
            });
            DeviceList.Add(new reShortCut()
            {
                name = "1",
            });
            DeviceList.Add(new reShortCut()
            {
                name = "1",
            });
            DeviceList.Add(new reShortCut()
            {
                name = "1",
            });
        }
    }
}
