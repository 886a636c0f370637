/*
 * Renames an existing device. The constructor copies the device's name, udid and matching
 * list-type entry into bindable properties. SaveCommand checks the trimmed name and sends it with
 * the device id through "UpdateDev1". On success it patches the cached entry in BaseDB.devList,
 * broadcasts "RefreshDevList" and pops the page. Without a device model, saving only reports
 * failure.
 */
using ZendeTix.Core;
using ZendeTix.Core.Foundation;
using ZendeTix.Core.Helper;
using ZendeTix.Core.Service;
using ZendeTix.Core.Util;
using ZendeTix.Shared.Business;
using ZendeTix.Shared.DB;
using ZendeTix.Shared.Model;
using ZendeTix.Shared.Resx;
using FormsToolkit;
using System.Linq;


namespace ZendeTix.Shared.ViewModel
{
    public class DeviceEditViewModel : ViewModelBase
    {
        DeviceListViewModel listVM;
        public reDevsApiModel Model { get; set; }
        /// <summary>
        /// Filled from LogicCommon.ListType by the field initializer, which runs before the
        /// constructor body, so the constructor can already search it for the selected entry.
        /// </summary>
        private ObservableRangeCollection<KeyValue> _listType = LogicCommon.ListType();
        public ObservableRangeCollection<KeyValue> ListType
        {
            get
            {
                return _listType;
            }
            set
            {
                Set(ref _listType, value);
            }
        }

        private KeyValue _selectedListType;
        public KeyValue SelectListType
        {
            get
            {
                return _selectedListType;
            }
            set
            {

                Set(ref _selectedListType, value);
            }
        }
        private string _name = "";
        public string Name
        {
            // Returned trimmed, so validation and the update request never see surrounding spaces;
            // a typed value of "  Hub " is saved as "Hub".
            get { return _name.Trim(); }
            set { Set(ref _name, value); }
        }
        private string _radius = "";
        public string Radius
        {
            get { return _radius.Trim(); }
            set { Set(ref _radius, value); }
        }
        private string _sn;
        public string SN
        {
            get { return _sn; }
            set { Set(ref _sn, value); }
        }

        public DeviceEditViewModel() { }

        public DeviceEditViewModel(reDevsApiModel model, DeviceListViewModel vm)
        {
            listVM = vm;
            if (model.IsNotNullOrEmpty())        //编辑
            {
                Model = model;
                // The ?? fallback keeps _name non-null, so the trimming getter cannot throw for a
                // device with no name.
                Name = model.name ?? "";
                SN = model.udid;
                // Compares each entry's Key with the string form of the device type; if nothing
                // matches, the selection stays null.
                SelectListType = ListType.FirstOrDefault(x => x.Key == Model.type.ObjToStr());
            }
            else
            {
                SelectListType = ListType.FirstOrDefault();
            }
        }

        private RelayCommand _saveCommand;

        public RelayCommand SaveCommand
        {
            get
            {

                return _saveCommand ?? (_saveCommand = new RelayCommand(async () =>
                {
                    // Only the edit path exists: with no device model the command just shows the
                    // save-failed toast.
                    if (Model.IsNotNullOrEmpty())
                    {
                        if (StringHelper.IsNullOrEmpty(Name))
                        {
                            Toast(AppResources.Language_DeviceNameNotNull);
                        }
                        else
                        {

                            Begin(AppResources.Language_InTheSave, 15);
                            // Only the id and the trimmed name are sent; the selected list type
                            // and SN take no part in this request.
                            var opt = new { id = Model.id, name = Name };
                            ServiceResponse Result = await BusinessService.Request("UpdateDev1", opt);
                            if (Result.Exception == null)
                            {
                                // Success depends on the iserr flag of the deserialized reply, not
                                // just on the absence of a transport exception. On failure, errmsg
                                // is appended to the toast.
                                var resultModel = JsonHelper.Deserialize<reApiRespModel<string>>(Result.Message.ObjToStr());
                                if (!resultModel.iserr)
                                {
                                    // Patches the cached device in place instead of reloading,
                                    // then broadcasts so listeners can redraw before the page is
                                    // popped.
                                    var entity = BaseDB.devList.Where(d => d.id == Model.id).FirstOrDefault();
                                    entity.name = Name;
                                    MessagingService.Current.SendMessage("RefreshDevList");
                                    Toast(AppResources.Language_SaveSuccess);
                                    await App.Navigation.PopAsync();


                                }
                                else
                                {
                                    Toast(AppResources.Language_SaveFailed + resultModel.errmsg);
                                }
                            }
                            End();
                        }
                    }
                    else
                    {
                        Toast(AppResources.Language_SaveFailed);

                    }
                }));
            }
        }
    }
}
