/*
 * Builds the pickers for adding a shortcut: a type list from LogicCommon and, for the chosen type,
 * its devices, merges or houses. InitData copies id and name pairs out of the BaseDB caches into
 * three source lists. The SelectListType setter then copies one of those lists into
 * ListDeviceModel, preselects its first entry and sets IsEnabled. The constructor must run
 * InitData before setting the type, because the setter reads the source lists only at the moment
 * of selection.
 */
using System.Collections.Specialized;
using System.Linq;
using ZendeTix.Core;
using ZendeTix.Core.Foundation;
using ZendeTix.Core.Util;
using ZendeTix.Shared.Business;
using ZendeTix.Shared.DB;
using ZendeTix.Shared.Model;
using ZendeTix.Shared.Resx;
using Xamarin.Forms;

namespace ZendeTix.Shared.ViewModel
{
    public class AddShortcutViewModel : ViewModelBase
    {
        public AddShortcutViewModel()
        {
            //加载设备
            InitData();
            // Assigning through the property runs the setter, which fills ListDeviceModel; if
            // ListType is empty the value is null, equals the initial null and the setter returns
            // at once, leaving nothing selected.
            SelectListType = ListType.FirstOrDefault();
        }

        /// <summary>
        /// Field initializers run before the constructor body, so ListType is already filled when
        /// the constructor reads it.
        /// </summary>
        private ObservableRangeCollection<KeyValue> _listType = LogicCommon.ListDeviceType();

        public ObservableRangeCollection<KeyValue> ListType
        {
            get => _listType;
            set => Set(ref _listType, value);
        }

        private ObservableRangeCollection<DeviceModel> _listDeviceModel = new ObservableRangeCollection<DeviceModel>();

        public ObservableRangeCollection<DeviceModel> ListDeviceModel
        {
            get => _listDeviceModel;
            set => Set(ref _listDeviceModel, value);
        }

        private ObservableRangeCollection<DeviceModel> _DevList = new ObservableRangeCollection<DeviceModel>();

        public ObservableRangeCollection<DeviceModel> DevList
        {
            get => _DevList;
            set => Set(ref _DevList, value);
        }

        private ObservableRangeCollection<DeviceModel> _MergeList = new ObservableRangeCollection<DeviceModel>();

        public ObservableRangeCollection<DeviceModel> MergeList
        {
            get => _MergeList;
            set => Set(ref _MergeList, value);
        }

        private ObservableRangeCollection<DeviceModel> _HouseList = new ObservableRangeCollection<DeviceModel>();

        public ObservableRangeCollection<DeviceModel> HouseList
        {
            get => _HouseList;
            set => Set(ref _HouseList, value);
        }

        /// <summary>
        /// Each source list is cleared and refilled only when its cache has entries; an empty or
        /// null cache leaves that list's earlier contents in place. Only id and name are copied.
        /// </summary>
        public void InitData()
        {
            if (BaseDB.devList.IsNotNullOrEmpty())
            {
                DevList.Clear();
                foreach (var item in BaseDB.devList)
                {
                    DevList.Add(new DeviceModel { Id = item.id, Name = item.name });
                }
            }
            if (BaseDB.mergeList.IsNotNullOrEmpty())
            {
                MergeList.Clear();
                foreach (var item in BaseDB.mergeList)
                {
                    MergeList.Add(new DeviceModel { Id = item.id, Name = item.name });
                }
            }
            if (BaseDB.houseList.IsNotNullOrEmpty())
            {
                HouseList.Clear();
                foreach (var item in BaseDB.houseList)
                {
                    HouseList.Add(new DeviceModel { Id = item.id, Name = item.name });
                }
            }
        }

        /// <summary>
        /// Starts true and is set by the type setter: false when the chosen source list has no
        /// entries, true otherwise; a key outside 0 to 2 leaves it unchanged.
        /// </summary>
        private bool _IsEnabled = true;

        public bool IsEnabled
        {
            get => _IsEnabled;
            set => Set(ref _IsEnabled, value);
        }

        private KeyValue _selectedListType;

        public KeyValue SelectListType
        {
            get => _selectedListType;
            set
            {
                // Reselecting the same instance does nothing, so the device list and its selection
                // are not rebuilt.
                if (_selectedListType == value)
                {
                    return;
                }
                // When Set returns true and the new value is null, the setter stops here and the
                // previous device list, selection and IsEnabled stay as they were.
                if (Set(ref _selectedListType, value) && _selectedListType == null)
                {
                    return;
                }
                if (_selectedListType.IsNotNullOrEmpty())
                {
                    _selectedListType = value;
                    // The list is emptied item by item from the end rather than replaced, so bound
                    // views keep the same collection instance.
                    while (ListDeviceModel.Any())
                    {
                        ListDeviceModel.RemoveAt(ListDeviceModel.Count - 1);
                    }
                    //“0”代表设备，“1”代表merge，“2”代表home
                    if (_selectedListType.Key.ObjToInt() == 0)
                    {
                        if (DevList.Count == 0)
                        {
                            IsEnabled = false;
                        }
                        else
                        {
                            IsEnabled = true;
                        }
                        // Example: key "0" with three cached devices gives IsEnabled true and
                        // ListDeviceModel holding those three in cache order; a key outside 0 to 2
                        // leaves the list empty.
                        ListDeviceModel.AddRange(DevList, NotifyCollectionChangedAction.Add);
                    }
                    else if (_selectedListType.Key.ObjToInt() == 1)
                    {
                        if (MergeList.Count == 0)
                        {
                            IsEnabled = false;
                        }
                        else
                        {
                            IsEnabled = true;
                        }
                        ListDeviceModel.AddRange(MergeList, NotifyCollectionChangedAction.Add);
                    }
                    else if (_selectedListType.Key.ObjToInt() == 2)
                    {
                        if (HouseList.Count == 0)
                        {
                            IsEnabled = false;
                        }
                        else
                        {
                            IsEnabled = true;
                        }
                        ListDeviceModel.AddRange(HouseList, NotifyCollectionChangedAction.Add);
                    }
                    // Null when the list is empty, so no device is preselected.
                    SelectedListDeviceModel = ListDeviceModel.FirstOrDefault();
                }
            }
        }

        private DeviceModel _selectedListDeviceModel;

        public DeviceModel SelectedListDeviceModel
        {
            get => _selectedListDeviceModel;
            set
            {
                Set(ref _selectedListDeviceModel, value);
            }
        }
    }

    /// <summary>
    /// Id and name pair that InitData copies from the BaseDB caches; all other cached fields are
    /// dropped.
    /// </summary>
    public class DeviceModel
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }
}
