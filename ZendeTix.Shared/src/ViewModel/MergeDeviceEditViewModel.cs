/*
 * Asks the server to remove one device from a merge and reports the outcome with a toast,
 * returning true only when the server confirms.
 */
using System;
using System.Threading.Tasks;
using ZendeTix.Core;
using ZendeTix.Core.Configuration;
using ZendeTix.Core.Foundation;
using ZendeTix.Core.Service;
using ZendeTix.Shared.Business;
using ZendeTix.Shared.DB;
using ZendeTix.Shared.Model;
using ZendeTix.Shared.Resx;
using Xamarin.Forms;

namespace ZendeTix.Shared.ViewModel
{
    public class MergeDeviceEditViewModel : ViewModelBase
    {


        public async Task<bool> DeleteDev(reMergeAndDevApiModel devModel)
        {
            // The server field deviceid is filled from the model's devid, not its id.
            var data = new { mergeid = devModel.mergeid, deviceid = devModel.devid };
            var result = await BusinessService.Request("DelDevToMerge", data);
            // A request exception returns false without a toast; an ApiResult reply shows its
            // errmsg, and any other reply counts as success only if ObjToBool gives true.
            if (result.Exception == null)
            {
                var r = result.Message as ApiResult;
                if (r == null)
                {
                    if (result.Message.ObjToBool())
                    {
                        Toast(AppResources.Language_DeleteSuccess);
                        return true;
                    }
                    else
                    {
                        Toast(AppResources.Language_DeleteFailed);
                    }
                }
                else
                {
                    Toast(r.errmsg);
                }
            }
            return false;
        }

    }
}
