/*
 * Lists the current user's devices from BaseDB.devList and handles picking one. The constructor
 * used sets the context: a merge edit view model, a house edit view model, or only an id passed on
 * to Action. Each constructor loads DataList through InitData and copies it into SelectDevList,
 * which Search later filters. A picked device not already in the parent's list is added straight
 * to a house, or, for a merge, handed to Action or opened in SelectDeviceEditPage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZendeTix.Core;
using ZendeTix.Core.Configuration;
using ZendeTix.Core.Foundation;
using ZendeTix.Core.Helper;
using ZendeTix.Core.Service;
using ZendeTix.Core.Util;
using ZendeTix.Shared.Business;
using ZendeTix.Shared.DB;
using ZendeTix.Shared.Model;
using ZendeTix.Shared.Page;
using ZendeTix.Shared.Resx;
using Xamarin.Forms;

namespace ZendeTix.Shared.ViewModel
{
    public class SelectDeviceViewModel : ViewModelBase
    {
        /// <summary>
        /// Receives the id field, set only by the string constructor, and the new device model;
        /// when set, it replaces opening the edit page.
        /// </summary>
        public Action<string, reMergeAndDevApiModel> Action { get; set; }

        public MergeEditViewModel parentVM;

        public HouseEditViewModel houseParentVM;

        public RelayCommand LoadNextPageCommand { get; set; }
        //刷新
        public RelayCommand RefreshDataCommand { get; set; }

        string id;
        public int _iPageIndex = 1;
        public int _iPageSize = 5;

        ObservableRangeCollection<reDevsApiModel> _dataList;

        public ObservableRangeCollection<reDevsApiModel> DataList
        {
            get => _dataList;
            set => Set(ref _dataList, value);
        }
        public SelectDeviceViewModel(string id)
        {
            this.id = id;
            InitData();
            SelectDevList.AddRange(DataList);
        }

        public List<reDevsApiModel> SelectDevList = new List<reDevsApiModel>();
        public SelectDeviceViewModel(MergeEditViewModel vm)
        {
            parentVM = vm;
            InitData();
            SelectDevList.AddRange(DataList);
        }
        public SelectDeviceViewModel(HouseEditViewModel vm)
        {
            houseParentVM = vm;
            InitData();
            // Search filters SelectDevList, so a snapshot of the loaded devices is kept here, as in
            // the other constructors.
            SelectDevList.AddRange(DataList);
        }

        public void InitData()
        {
            // A new collection is assigned each time, replacing DataList rather than emptying it.
            DataList = new ObservableRangeCollection<reDevsApiModel>();
            if (BaseDB.devList.IsNotNullOrEmpty())
            {
                DataList.Clear();
                foreach (var item in BaseDB.devList)
                {
                    // Keeps only devices whose userid equals the session id as an int; for example
                    // a session id of "42" keeps devices with userid 42.
                    if (item.userid == UserSession.id.ObjToInt())
                    {
                        DataList.Add(item);
                    }
                }
            }
        }

        public async void SelectDeviceCommand(reDevsApiModel m)
        {

            reDevsBaseApiModel model = null;
            if (parentVM.IsNotNullOrEmpty())
            {
                model = parentVM.DataList.FirstOrDefault(x => x.id == m.id);
            }
            // If both parents are set, the house lookup overwrites the merge result.
            if (houseParentVM.IsNotNullOrEmpty())
            {
                model = houseParentVM.DataList.FirstOrDefault(x => x.id == m.id);
            }

            //如果设备不存在就添加
            if (model.IsNullOrEmpty())
            {
                reMergeAndDevApiModel devModel = new reMergeAndDevApiModel
                {
                    udid = m.udid,
                    name = m.name,
                    addtime = m.addtime,
                    createtime = m.createtime,
                    enable = m.enable,
                    houseid = m.houseid,
                    housename = m.housename,
                    id = m.id,
                    ops = m.ops,
                    type = m.type,
                    userid = m.userid
                };
                // The house path runs only when there is no merge parent; all other cases,
                // including the string constructor, take the Action or edit-page path.
                if (parentVM.IsNullOrEmpty() && houseParentVM.IsNotNullOrEmpty())
                {
                    if (houseParentVM.ID > 0)
                    {
                        //网络请求
                        var data = new { udid = m.udid, houseid = houseParentVM.ID };
                        var result = await BusinessService.Request("AddDevToHouse", data);
                        if (result.Exception == null)
                        {
                            var r = result.Message as ApiResult;
                            if (r == null)
                            {
                                // The device is added and the page popped only when the reply
                                // deserializes to a non-empty reDevsApiModel; a request exception
                                // does nothing.
                                if (JsonHelper.Deserialize<reDevsApiModel>(ConvertHelper.ObjToStr(result.Message)).IsNotNullOrEmpty())
                                {
                                    houseParentVM.DataList.Add(devModel);
                                    await App.Navigation.PopAsync();
                                }
                            }
                            else
                            {
                                Toast(r.errmsg);
                            }
                        }
                    }
                    else
                    {
                        // A house without a positive ID gets the device locally, without a
                        // request.
                        houseParentVM.DataList.Add(devModel);
                        houseParentVM.grid1 = false;
                        await App.Navigation.PopAsync();
                    }
                }
                else
                {
                    if (Action != null)
                    {
                        Action(id, devModel);
                        await App.Navigation.PopAsync();
                        return;
                    }
                    // Without Action, placement continues in the edit page, whose view model also
                    // replaces the static SelectDeviceEditViewModel.parentVM.
                    SelectDeviceEditPage page = new SelectDeviceEditPage(new SelectDeviceEditViewModel(parentVM, devModel));
                    await App.Navigation.PushAsync(page);
                }
            }
            else
            {
                // A device whose id is already in the parent list is not added again; matching is
                // by id only.
                Toast(AppResources.Language_AlreadyInTheList);
            }
        }

        public void Search(string searchText)
        {
            // A non-null query filters the construction-time snapshot, so devices cached later are
            // not searched; matching is a lowercase substring test, so "lamp" finds "Desk Lamp",
            // and an empty string shows the whole snapshot.
            if (searchText != null)
            {
                DataList.Clear();
                DataList.AddRange(SelectDevList.Where(x => x.name.ToLower().Contains(searchText.ToLower())).ToList());
            }
            else
            {
                // Null reloads from BaseDB; InitData then assigns a new collection, so this Clear
                // acts on the old one.
                DataList.Clear();
                InitData();
            }
        }
    }
}
