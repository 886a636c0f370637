/*
 * Wraps the merge requests behind one view model: GetMergeDevList fetches one merge with its
 * devices, SaveMerge either updates an existing merge or creates one and then attaches its
 * devices, and AddDevToMerge attaches a single device. Every call goes through
 * BusinessService.Request with an anonymous parameter object and reads the reply the same way. A
 * set Exception means no action, an ApiResult message is treated as a server error whose errmsg is
 * toasted, and any other message is converted to text and deserialized into the expected model.
 * SaveMerge notifies RefreshMergeList subscribers before leaving the page.
 */
using ZendeTix.Core;
using ZendeTix.Core.Foundation;
using ZendeTix.Core.Helper;
using ZendeTix.Core.Service;
using ZendeTix.Core.Util;
using ZendeTix.Shared.Business;
using ZendeTix.Shared.Model;
using ZendeTix.Shared.Resx;
using FormsToolkit;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ZendeTix.Shared.ViewModel
{
    public class MergeEditViewModel : ViewModelBase
    {
        #region CtorUrlss
        private ObservableRangeCollection<reMergeAndDevApiModel> _dataList;
        public ObservableRangeCollection<reMergeAndDevApiModel> DataList
        {
            get { return _dataList; }
            set { Set(ref _dataList, value); }
        }
        private int _id;

        public MergeEditViewModel()
        {
        }

        public int ID { get => _id; set => Set(ref _id, value); }
        #endregion CtorUrlss
        /// <summary>
        /// Returns the merge for id with its devices, or null in three cases: the request reports
        /// an exception, the server answers with an ApiResult (its errmsg is toasted first), or the
        /// deserialized model fails IsNotNullOrEmpty. The defaults ask for page 1 with a size of
        /// 99999, so one call requests up to 99999 devices in a single page.
        /// </summary>
        public async Task<reMergeApiModel> GetMergeDevList(int id, int pageIndex = 1, int pageSize = 99999)
        {
            var par = new
            {
                id = id,
                pageIndex = pageIndex,
                pageSize = pageSize,
            };
            var result = await BusinessService.Request("GetMerge_DevList", par);
            if (result.Exception == null)
            {
                // An ApiResult message is the error shape; any other message is the payload and
                // goes through ObjToStr and JsonHelper to become a typed model.
                var apiResult = result.Message as ApiResult;
                if (apiResult == null)
                {
                    var model = JsonHelper.Deserialize<reMergeApiModel>(ConvertHelper.ObjToStr(result.Message));
                    if (model.IsNotNullOrEmpty())
                    {
                        return model;
                    }
                }
                else
                {
                    Toast(apiResult.errmsg);
                }
            }
            return null;
        }

        /// <summary>
        /// A positive id updates the existing merge; zero or a negative id creates a new one. Begin
        /// is paired with the End after the try/catch, so End is still reached when a request
        /// throws. On success the page is popped; on failure a toast is shown and the page stays
        /// open.
        /// </summary>
        public async void SaveMerge(reMergeApiModel mergeModel)
        {
            Begin(AppResources.Language_InTheSave, 15);
            try
            {
                // Example: a model loaded by GetMergeDevList with id 12 takes this update branch,
                // while a new model with id 0 takes the add branch.
                if (mergeModel.id > 0)
                {
                    // The update sends the userid carried on the model, whereas the add branch
                    // sends the logged-in UserSession.id instead.
                    var par = new
                    {
                        id = mergeModel.id,
                        name = mergeModel.name,
                        width = mergeModel.width,
                        height = mergeModel.height,
                        userid = mergeModel.userid,
                    };

                    var result = await BusinessService.Request("UpdateMerge", par);
                    if (result.Exception == null)
                    {
                        var apiResult = result.Message as ApiResult;
                        if (apiResult == null)
                        {
                            var mergeBaseModel = JsonHelper.Deserialize<reMergeBaseApiModel>(ConvertHelper.ObjToStr(result.Message));
                            // Success needs a reply model whose id is non-zero; an empty reply or
                            // an id of 0 counts as failure.
                            if (mergeBaseModel.IsNotNullOrEmpty() && mergeBaseModel.id != 0)
                            {
                                // Subscribers of RefreshMergeList are notified before the page is
                                // popped.
                                MessagingService.Current.SendMessage<bool>("RefreshMergeList", true);
                                Toast(AppResources.Language_AddSplicingSuccessful);
                                await App.Navigation.PopAsync();
                            }
                            else
                            {
                                Toast(AppResources.Language_AddSplicingFailure);
                            }
                        }
                        else
                        {
                            Toast(apiResult.errmsg);
                        }
                    }
                }
                else
                {
                    // Creation takes two requests: AddMerge creates the merge record with remarks
                    // fixed to 0, and then AddDevListToMerge attaches mergeModel.mergeanddev under
                    // the new id.
                    var par = new
                    {
                        name = mergeModel.name,
                        width = mergeModel.width,
                        height = mergeModel.height,
                        remarks = 0,
                        userid = UserSession.id,
                    };

                    var result = await BusinessService.Request("AddMerge", par);
                    if (result.Exception == null)
                    {
                        var apiResult = result.Message as ApiResult;
                        if (apiResult == null)
                        {
                            var mergeBaseModel = JsonHelper.Deserialize<reMergeBaseApiModel>(ConvertHelper.ObjToStr(result.Message));
                            if (mergeBaseModel.IsNotNullOrEmpty() && mergeBaseModel.id != 0)
                            {
                                // The new id is written back into mergeModel before the device
                                // request. If that request fails and the same model is saved
                                // again, id > 0 sends it down the update branch rather than
                                // creating a second merge.
                                mergeModel.id = mergeBaseModel.id;
                                var par1 = new
                                {
                                    mergeId = mergeBaseModel.id,
                                    data = mergeModel.mergeanddev
                                };
                                result = await BusinessService.Request("AddDevListToMerge", par1);
                                if (result.Exception == null && !(result.Message is ApiResult))
                                {
                                    // Success is only reported when the device request returns a
                                    // non-empty list; an empty list or an error shows the failure
                                    // toast and leaves the page open.
                                    var model = JsonHelper.Deserialize<List<reDevsApiModel>>(ConvertHelper.ObjToStr(result.Message));

                                    if (model.IsNotNullOrEmpty())
                                    {
                                        MessagingService.Current.SendMessage<bool>("RefreshMergeList", true);
                                        Toast(AppResources.Language_AddSplicingSuccessful);
                                        await App.Navigation.PopAsync();
                                    }
                                    else
                                    {
                                        Toast(AppResources.Language_AddSplicingFailure);
                                    }
                                }
                                else
                                {
                                    Toast(AppResources.Language_AddSplicingFailure);
                                }
                            }
                            else
                            {
                                Toast(AppResources.Language_AddSplicingFailure);
                            }
                        }
                        else
                        {
                            Toast(apiResult.errmsg);
                        }
                    }

                }



            }
            catch (Exception)
            {

            }
            End();
        }

        /// <summary>
        /// Sends the device's main, x, y, row and column values with its devid, devudid and
        /// mergeid. Returns true and toasts success only when the reply deserializes to a model
        /// that passes IsNotNullOrEmpty. An ApiResult error toasts its errmsg and returns false. A
        /// reported or thrown exception, or a failed check, returns false with no toast.
        /// </summary>
        public async Task<bool> AddDevToMerge(reMergeAndDevApiModel model)
        {
            try
            {
                var par = new
                {
                    main = model.main,
                    x = model.x,
                    y = model.y,
                    row = model.row,
                    column = model.column,
                    devid = model.devid,
                    devudid = model.devudid,
                    mergeid = model.mergeid,
                };
                var result = await BusinessService.Request("AddDevToMerge", par);
                if (result.Exception == null)
                {
                    var apiResult = result.Message as ApiResult;
                    if (apiResult == null)
                    {
                        var dev = JsonHelper.Deserialize<reDevsApiModel>(ConvertHelper.ObjToStr(result.Message));

                        if (dev.IsNotNullOrEmpty())
                        {
                            Toast(AppResources.Language_AddSuccess);
                            return true;
                        }
                    }
                    else
                    {
                        Toast(apiResult.errmsg);
                    }
                }
            }
            catch (Exception)
            {

            }
            return false;
        }
    }
}
