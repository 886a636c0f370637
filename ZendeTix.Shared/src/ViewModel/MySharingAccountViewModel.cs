/*
 * Loads the signed-in user's share list from the "GetShareUser" request into a bound collection,
 * opens a page for adding a share, and deletes a share after the user confirms. The constructor
 * starts a load. Refresh clears the list before reloading. Loading the next page reloads without
 * clearing and relies on the id check in InitData to skip rows already shown. A delete removes the
 * row locally and broadcasts "DeleteUserShares" through MessagingCenter. IsBusy guards both
 * commands against re-entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using ZendeTix.Core;
using ZendeTix.Core.Foundation;
using ZendeTix.Core.Service;
using ZendeTix.Core.Util;
using ZendeTix.Shared.Business;
using ZendeTix.Shared.Model;
using ZendeTix.Shared.Page;
using ZendeTix.Shared.Resx;
using Xamarin.Forms;

namespace ZendeTix.Shared.ViewModel
{
    /// <summary>
    /// 共享账户
    /// </summary>
    public class MySharingAccountViewModel: ViewModelBase
    {
        #region 属性字段
        RelayCommand _addCommand;
        /// <summary>
        /// Rows shown on the page. InitData only appends, and it skips any item whose id is already
        /// present, so repeated loads never duplicate a row.
        /// </summary>
        ObservableRangeCollection<reUserShares> _ListSharesModel = new ObservableRangeCollection<reUserShares>();
       
        RelayCommand<int> _deleteCommand;

        /// <summary>
        /// 当前显示页数
        /// </summary>
        public int _iPageIndex = 1;

        /// <summary>
        /// 总共显示多少条数
        /// </summary>
        public int _iPageSize = 5;
        #endregion
        /// <summary>
        /// InitData's task is started but not awaited, so the list fills in after the constructor
        /// has returned.
        /// </summary>
        public MySharingAccountViewModel()
        {
            InitData();

            LoadNextPageCommand = new RelayCommand(LoadNextPage);
            RefreshDataCommand = new RelayCommand(RefreshData);
        }

        /// <summary>
        /// 添加
        /// </summary>
        public RelayCommand AddCommand
        {
            get
            {
                // Created on first access and then reused. It does nothing while IsBusy is set,
                // and End() runs only after the navigation push completes.
                return _addCommand ?? (_addCommand = new RelayCommand(async () =>
                {
                    if (IsBusy)
                    {
                        return;
                    }
                    var page = new AddShareAccountPage();
                    await App.Navigation.PushAsync(page);
                    End();
                }
                    )); }
        }

        public ObservableRangeCollection<reUserShares> ListSharesModel
        {
            get { return _ListSharesModel; }
            set
            {
                Set(ref _ListSharesModel, value);
            }
        }
     
        #region 上拉加载
        /// <summary>
        /// 上拉加载
        /// </summary>
        public RelayCommand LoadNextPageCommand { get; set; }
        /// <summary>
        /// 下拉刷新
        /// </summary>
        public RelayCommand RefreshDataCommand { get; set; }

        /// <summary>
        /// 下拉刷新
        /// </summary>
        public void RefreshData()
        {
            // The list is cleared before reloading. Without the clear, the id check in InitData
            // would keep rows the server no longer returns.
            IsRefreshing = true;

            _iPageIndex = 1;
            _iPageSize = 5;
            ShowLoading(AppResources.Language_InTheLoad);

            ListSharesModel.Clear();
            InitData();
            HideLoading();

            IsRefreshing = false;
        }
        /// <summary>
        /// 加载下一页
        /// </summary>
        void LoadNextPage()
        {
            // No clear here, so fetched items are appended and those with ids already listed are
            // skipped.
            _iPageIndex = 1;
            _iPageSize = 999;
            ShowLoading(AppResources.Language_InTheLoad);
            InitData();
            HideLoading();
        }

        #endregion

        public async Task InitData()
        {
            var response = await BusinessService.Request("GetShareUser");

            // A message that is an ApiResult carries a server error. It is ignored here, leaving
            // the list unchanged.
            if (response.Exception == null && !(response.Message is ApiResult))
            {
                var reUserShares = response.Message as List<reUserShares>;
                if (StringHelper.IsNotNullOrEmpty(reUserShares))
                {
                    foreach (var item in reUserShares)
                    {
                        if (StringHelper.IsNullOrEmpty(ListSharesModel.FirstOrDefault(x => x.id == item.id)))
                        {
                            // Only a null phone number falls back to the email. An empty phone
                            // string is copied as is into phonenumber1.
                            if (item.phonenumber == null)
                                item.phonenumber1 = item.email;
                            else
                                item.phonenumber1 = item.phonenumber;
                            ListSharesModel.Add(item);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The command parameter is a shareuserid. Removal below matches on shareuserid, not on the
        /// id used for de-duplication.
        /// </summary>
        public RelayCommand<int> DeleteCommand => _deleteCommand ?? (_deleteCommand = new RelayCommand<int>(async (int shareuserid) =>
        {
            if (IsBusy)
            {
                return;
            }
            // IsBusy covers only the open dialog. It is cleared as soon as the user answers,
            // before the delete request runs.
            IsBusy = true;
            ConfirmConfig confirmconfig = new ConfirmConfig { Message = AppResources.Language_AreYouSureYouWantToDeleteMyShare, Title = AppResources.Language_AppName, OkText = AppResources.Language_Confirm, CancelText = AppResources.Language_Cancel, OnAction = async (confirm) =>
            {
                IsBusy = false;
                if (confirm)
                {
                    // The request and the list change run through BeginInvokeOnMainThread, so the
                    // bound collection is modified on the UI thread.
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        var para = new { shareuserid = shareuserid };
                        var response = await BusinessService.Request("DelUserShares", para);
                        if (response.Exception == null)
                        {
                            // A non-ApiResult message is read as a boolean success flag. An
                            // ApiResult's errmsg is shown instead.
                            ApiResult reult = response.Message as ApiResult;
                            if (reult == null)
                            {
                                if (response.Message.ObjToBool())
                                {
                                    // If no row has this shareuserid, FirstOrDefault gives null
                                    // and Remove(null) returns false without changing the list.
                                    ListSharesModel.Remove(ListSharesModel.FirstOrDefault(x => x.shareuserid == shareuserid));
                                    MessagingCenter.Send(this, "DeleteUserShares");
                                    Toast(AppResources.Language_DeleteSuccess);
                                }
                                else
                                    Toast(AppResources.Language_DeleteFailed);
                            }
                            else
                                Toast(reult.errmsg);
                        }
                    });
                }
            } };
            // Confirm shows the dialog and returns. The delete runs later inside OnAction.
            UserDialogs.Instance.Confirm(confirmconfig);
                })); 
    }
}
