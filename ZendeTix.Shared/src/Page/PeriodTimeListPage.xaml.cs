/*
 * Shows a device's period times and lets the user add, open or delete them. Opening an entry or
 * adding a new one pushes a details page with UpdateList as its callback, so the details page can
 * reload this list. A delete is confirmed in a dialog and then passed to the view model. On each
 * appearance the list reloads only once the view model's next refresh time has passed.
 */
using System;
using Xamarin.Forms;
using ZendeTix.Shared.Model;
using ZendeTix.Core.Service;
using Xamarin.Forms.Xaml;
using ZendeTix.Core.Util;
using Acr.UserDialogs;
using ZendeTix.Shared.Resx;
using ZendeTix.Shared.ViewModel;
using ZendeTix.Core.Helper;

namespace ZendeTix.Shared.Page
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PeriodTimeListPage : ContentPage
    {
        #region View属性
        PeriodTimeListViewModel vm;
        /// <summary>
        /// The BindingContext is cast once and cached. If it is not a PeriodTimeListViewModel, the
        /// field stays null and the cast is tried again on the next access.
        /// </summary>
        PeriodTimeListViewModel ViewModel => vm ?? (vm = BindingContext as PeriodTimeListViewModel);
        #endregion
        #region 构造函数
        public PeriodTimeListPage(reDevsApiModel model)
        {
            InitializeComponent();
            dataModel = model;
            // The view model is built here, so the lazy ViewModel getter caches this instance; a
            // null model gives a null devid rather than throwing.
            this.BindingContext = new PeriodTimeListViewModel(new reFileAndDevsApiModel() { devid = dataModel?.id });
            InitViews();
        }
        public PeriodTimeListPage(PeriodTimeListViewModel viewModel)
        {
            InitializeComponent();
            BindingContext = viewModel;
            InitViews();
        }
        /// <summary>
        /// Only the model constructor sets this field; the view-model constructor leaves it null.
        /// </summary>
        private reDevsApiModel dataModel;
        #endregion
        #region 页面
        private void InitViews()
        {
            global::Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(this, true);

            listPeriodTime.ItemSelected += async (sender, e) =>
            {
                var stime = listPeriodTime.SelectedItem as reDevsAndTimeApiModel;
                // Clearing the selection lets the same row be tapped again. It also raises
                // ItemSelected again with a null item, which the check below ignores.
                listPeriodTime.SelectedItem = null;
                if (stime == null)
                    return;
                var page = new PeriodTimeDetailsPage(stime, UpdateList);
                await NavigationHelper.PushAsync(Navigation, page, false);
            };
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            RefreshPage();
        }
        private void RefreshPage()
        {
            // The left DateTime.Now is read first, so a null view model makes the fallback equal
            // or later and skips the refresh. With NextRefreshTime at 10:00 and the clock at
            // 10:05, the refresh runs.
            if (DateTime.Now > (ViewModel?.NextRefreshTime ?? DateTime.Now))
            {
                // 下次刷新时间
                ViewModel.RefreshCommand.Execute(null);
            }
        }
        /// <summary>
        /// 添加
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void ToolbarItemClicked(object sender, EventArgs e)
        {
            // Unlike the constructor, this dereferences dataModel directly, so a page built with a
            // null model throws here.
            var page = new PeriodTimeDetailsPage(new reDevsAndTimeApiModel { devid = dataModel.id }, UpdateList);
            await NavigationHelper.PushAsync(Navigation, page, false);
        }
        /// <summary>
        /// 删除按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void Delete_Clicked(object sender, EventArgs e)
        {
            var mi = sender as MenuItem;
            var stime = mi.CommandParameter as reDevsAndTimeApiModel;
            if (stime.IsNullOrEmpty())
                return;
            var confg = new ConfirmConfig()
            {
                Message = AppResources.Language_DetermineDeleteTime,
                Title = AppResources.Language_AppName,
                OkText = AppResources.Language_Confirm,
                CancelText = AppResources.Language_Cancel,
                OnAction = (c) =>
                {
                    // Only a confirmed dialog deletes, and the delete is queued onto the main
                    // thread.
                    if (c)
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            await ViewModel.DeleteCommand(stime.id);
                        });
                }
            };
            UserDialogs.Instance.Confirm(confg);
        }
        /// <summary>
        /// The details pages call this as their callback. It refreshes without checking
        /// NextRefreshTime.
        /// </summary>
        public void UpdateList()
        {
            ViewModel.RefreshCommand.Execute(null);
        }
        #endregion
    }
}
