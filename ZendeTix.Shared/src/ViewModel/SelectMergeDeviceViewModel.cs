/*
 * Builds the list of the current user's cached devices that are not yet placed in the given merge
 * entries.
 */
using System.Collections.Generic;
using System.Linq;
using ZendeTix.Core;
using ZendeTix.Core.Foundation;
using ZendeTix.Core.Util;
using ZendeTix.Shared.DB;
using ZendeTix.Shared.Model;

namespace ZendeTix.Shared.ViewModel
{
    public class SelectMergeDeviceViewModel : ViewModelBase
    {
        public SelectMergeDeviceViewModel(List<reMergeAndDevApiModel> mergeanddev)
        {
            _dataList = new ObservableRangeCollection<reDevsApiModel>();
            // With an empty or null device cache, DataList stays an empty collection.
            if (BaseDB.devList.IsNotNullOrEmpty())
            {
                DataList.Clear();
                if (mergeanddev.IsNotNullOrEmpty())
                {
                    foreach (var item in BaseDB.devList)
                    {
                        //过滤已添加设备
                        var placed = mergeanddev.FirstOrDefault(m => m.devid == item.id);
                        // A device is skipped when some entry's devid equals its id; since a match
                        // has devid equal to item.id, the zero check only lets a device with id 0
                        // through. Example: entries with devid 3 and 5 and user devices 3, 4, 5
                        // leave only 4.
                        if (placed.IsNullOrEmpty() || placed.devid == 0)
                        {
                            // int.Parse throws if UserSession.id is not a plain integer.
                            if (item.userid == int.Parse(UserSession.id))
                            {
                                DataList.Add(item);
                            }
                        }
                    }
                }
                else
                {
                    foreach (var item in BaseDB.devList)
                    {
                        if (item.userid == int.Parse(UserSession.id))
                        {
                            DataList.Add(item);
                        }
                    }
                }
            }
        }
        private ObservableRangeCollection<reDevsApiModel> _dataList;
        public ObservableRangeCollection<reDevsApiModel> DataList
        {
            get => _dataList;
            set => Set(ref _dataList, value);
        }
       
    }
}
