/*
 * Holds the list of users who share with the current account and lets the user delete one of them
 * after confirming. InitData requests GetBeShareUser and appends each returned entry whose id is
 * not already listed. RefreshData clears the list before calling InitData, while LoadNextPage
 * calls it without clearing, so only ids not yet listed are added. DeleteCommand asks for
 * confirmation through UserDialogs and sends DelUserSharesToMe. On success it removes the entry by
 * userid and sends a DeleteUserShares message.
 */
using Acr.UserDialogs;
using ZendeTix.Core;
using ZendeTix.Core.Foundation;
using ZendeTix.Core.Service;
using ZendeTix.Core.Util;
using ZendeTix.Shared.Business;
using ZendeTix.Shared.Model;
using ZendeTix.Shared.Resx;
using Microsoft.AppCenter.Crashes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace ZendeTix.Shared.ViewModel
{
    public class SharedAccountViewModel : ViewModelBase
    {
        public int _iPageIndex = 1;
        public int _iPageSize = 5;

        private RelayCommand<int> _deleteCommand;

        private ObservableRangeCollection<reUserShares> _ListSharesModel = new ObservableRangeCollection<reUserShares>();
        /// <summary>
        /// InitData is not awaited, so the constructor returns at once and entries are added when
        /// the request completes.
        /// </summary>
        public SharedAccountViewModel()
        {
            //初始化数据
            InitData();
            LoadNextPageCommand = new RelayCommand(LoadNextPage);
            RefreshDataCommand = new RelayCommand(RefreshData);
        }

        public ObservableRangeCollection<reUserShares> ListSharesModel
        {
            get => _ListSharesModel;
            set => Set(ref _ListSharesModel, value);
        }

        /// <summary>
        /// Nothing changes on an exception reply, an ApiResult reply or an empty list. Entries
        /// already present by id are left untouched, so repeated calls only append.
        /// </summary>
        public async Task InitData()
        {
            //获取数据
            var Result = await BusinessService.Request("GetBeShareUser");
            if (Result.Exception == null)
            {
                if (!(Result.Message is ApiResult))
                {
                    var data = Result.Message as List<reUserShares>;
                    if (StringHelper.IsNotNullOrEmpty(data))
                    {
                        foreach (var item in data)
                        {
                            if (StringHelper.IsNullOrEmpty(ListSharesModel.FirstOrDefault(x => x.id == item.id)))
                            {
                                // phonenumber1 is the contact kept for the entry: phonenumber when
                                // it is set, otherwise email. For example, a null phonenumber with
                                // an email set gives the email.
                                if (item.phonenumber == null)
                                {
                                    item.phonenumber1 = item.email;
                                }
                                else
                                {
                                    item.phonenumber1 = item.phonenumber;
                                }


                                ListSharesModel.Add(item);
                            }
                        }
                    }
                }
            }
        }


        public RelayCommand LoadNextPageCommand
        {
            get;
            set;
        }


        public RelayCommand RefreshDataCommand
        {
            get;
            set;
        }


        /// <summary>
        /// The list is cleared before InitData starts, so the reply refills it from empty.
        /// InitData's task is not awaited here.
        /// </summary>
        public void RefreshData()
        {
            IsRefreshing = true;
            _iPageIndex = 1;
            _iPageSize = 5;

            //当前页面先加载显示为“加载中。。。”
            ShowLoading(AppResources.Language_InTheLoad, 15);
            ListSharesModel.Clear();

            //加载数据
            InitData();

            //当前页面隐藏“加载中。。。”
            HideLoading();
            IsRefreshing = false;
        }

        /// <summary>
        /// Unlike RefreshData, this keeps the current entries and relies on InitData's id check to
        /// skip duplicates.
        /// </summary>
        private void LoadNextPage()
        {
            _iPageIndex = 1;
            _iPageSize = 999;

            //当前页面先加载显示为“加载中。。。”
            ShowLoading(AppResources.Language_InTheLoad, 15);
            //加载数据
            InitData();

            //当前页面隐藏“加载中。。。”
            HideLoading();
        }

        #region 命令

        public RelayCommand<int> DeleteCommand =>
            _deleteCommand ?? (_deleteCommand = new RelayCommand<int>(
                async (userid) =>
                {

                    // IsBusy stops a second tap from opening another confirmation while one is
                    // showing. It is cleared as soon as the user answers, before the delete
                    // request runs.
                    if (IsBusy)
                    {
                        return;
                    }

                    IsBusy = true;
                    ConfirmConfig confirmConfig = new ConfirmConfig
                    {
                        Message = AppResources.Language_AreYouSureYouWantToDeleteMyShare,
                        Title = AppResources.Language_AppName,
                        OkText = AppResources.Language_Confirm,
                        CancelText = AppResources.Language_Cancel,
                        OnAction = (arg) =>
                        {
                            IsBusy = false;
                            if (arg)
                            {
                                Device.BeginInvokeOnMainThread(async () =>
                                {
                                    ShareParameter<int> request = new ShareParameter<int>(userid);
                                    var Result = await BusinessService.Request("DelUserSharesToMe", request);
                                    if (Result.Exception == null)
                                    {
                                        ApiResult apiResult = Result.Message as ApiResult;
                                        if (apiResult == null)
                                        {
                                            // Only a reply that is not an ApiResult and that
                                            // ObjToBool reads as true removes the entry, matched
                                            // by userid, and notifies DeleteUserShares
                                            // subscribers. A false reply toasts the failure, an
                                            // ApiResult toasts its errmsg, and an exception reply
                                            // shows nothing.
                                            if (ConvertHelper.ObjToBool(Result.Message))
                                            {
                                                ListSharesModel.Remove(ListSharesModel.FirstOrDefault(x => x.userid == userid));
                                                MessagingCenter.Send(this, "DeleteUserShares");
                                                Toast(AppResources.Language_DeleteSuccess);
                                            }
                                            else
                                            {
                                                Toast(AppResources.Language_DeleteFailed);
                                            }
                                        }
                                        else
                                        {
                                            Toast(apiResult.errmsg);
                                        }
                                    }
                                });
                            }
                        }
                    };
                    // Confirm returns without waiting for the answer; the choice is handled in
                    // OnAction above.
                    UserDialogs.Instance.Confirm(confirmConfig);
                }));
        #endregion
    }
}
