/*
 * Edits the user's nickname, starting from the value cached in UserSession. The clear command only
 * empties the field. Save rejects an empty name, sends "SetNickName", and on a true result stores
 * the name in UserSession and pops the page. On a false result or an ApiResult it shows a message
 * instead.
 */
using System;
using ZendeTix.Core;
using ZendeTix.Core.Foundation;
using ZendeTix.Core.Service;
using ZendeTix.Core.Util;
using ZendeTix.Shared.Business;
using ZendeTix.Shared.Model;
using ZendeTix.Shared.Resx;
using Xamarin.Forms;

namespace ZendeTix.Shared.ViewModel
{
    public class NickNameModel : ViewModelBase
    {
        #region 属性和字段
        string _Name;
        RelayCommand _deteleCommand;
        RelayCommand _saveCommand;

        public string Name
        {
            get { return _Name; }
            set { Set(ref _Name, value); }
        }
        #endregion

        public NickNameModel()
        {
            Name = UserSession.nickname;
        }

        /// <summary>
        /// Clears only the bound field. Nothing is sent until SaveCommand runs.
        /// </summary>
        public RelayCommand deteleCommand => _deteleCommand ?? (_deteleCommand = new RelayCommand(async () =>
        {
            Name = "";
        })); 

        /// <summary>
        /// 修改昵称
        /// </summary>

        public RelayCommand SaveCommand => _saveCommand ?? (_saveCommand = new RelayCommand(async () =>
        {
            // Rejected before Begin is called, so no matching End is needed on this path.
            if (StringHelper.IsNullOrEmpty(Name))
            {
                Toast(AppResources.Language_TheNameCannotBeEmpty);
                return;
            }
            Begin(AppResources.Language_InTheSave);
            var para = new { nickname = Name };
            var response = await BusinessService.Request("SetNickName", para);
            if (response.Exception == null)
            {
                ApiResult reult = response.Message as ApiResult;
                if (reult == null)
                {
                    // Updating UserSession lets MyViewInfoListModel.ExecuteRefreshCommandAsync
                    // show the new name from the session straight away.
                    if (response.Message.ObjToBool())
                    {
                        UserSession.nickname = Name;
                        Toast(AppResources.Language_EditSuccessful);
                        await App.Navigation.PopAsync();
                    }
                    else
                        Toast(AppResources.Language_EditFailure);
                }
                else
                    Toast(reult.errmsg);
            }
            // Runs on every path that reaches it, including a response carrying an Exception,
            // where no message is shown.
            End();
                })); 
    }
}
