/*
 * Shows the user's shared accounts. Construction starts a "GetShareUser" request, then shows
 * either the list or the grid2 empty-state view depending on how many entries come back, or shows
 * toolbarShopList if the request failed. Only after that does it attach the top bar's back and
 * add-account handlers.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZendeTix.Core.Control;
using ZendeTix.Core.Util;
using ZendeTix.Shared.Business;
using ZendeTix.Shared.ViewModel;
using ZendeTix.Core.Service;
using ZendeTix.Core.Behavior;
using ZendeTix.Shared.Model;

namespace ZendeTix.Shared.Page
{
    /// <summary>
    /// 共享账户界面
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class MySharingAccountPage : ContentPage
	{
        DefaultNavigatioinBar topBar = new DefaultNavigatioinBar(40d);

        public MySharingAccountPage()
        {
            InitializeComponent();
            // Called after InitializeComponent so the named controls exist; the constructor
            // returns at the first await.
            InitViewsAsync();
        }

        /// <summary>
        /// 属性绑定
        /// </summary>
        /// <param name="vm"></param>
        public MySharingAccountPage(MySharingAccountViewModel  vm)
            : this()
        {
            // Runs after this(), so the view model is assigned once the request is already under
            // way.
            this.BindingContext = vm;
        }
        /// <summary>
        /// 初始化控件
        /// </summary>
        /// <returns></returns>
        async Task InitViewsAsync()
        {
            var response = await BusinessService.Request("GetShareUser");
            if (response.Exception == null)
            {
                // An ApiResult message, or one that is not a List<reUserShares>, changes no
                // visibility.
                if (!(response.Message is ApiResult))
                {
                    List<reUserShares> ListSharesModel = response.Message as List<reUserShares>;
                    if (ListSharesModel != null)
                    {
                        // An empty list hides the list and shows grid2; three entries would do the
                        // reverse.
                        if (ListSharesModel.Count == 0)
                        {
                            this.listPeriodTime.IsVisible = false;
                            this.grid2.IsVisible = true;
                        }
                        else
                        {
                            this.listPeriodTime.IsVisible = true;
                            this.grid2.IsVisible = false;
                        }
                    }
                }
            }
            else
            {
                toolbarShopList.IsVisible = true;
            }
            
            // Both handlers are attached only after the request finishes, whether it succeeded or
            // not.
            topBar.LeftButtonClick += (Sender, e) =>
            {
               this.Navigation.PopAsync();
            };
            //添加共享账户
            topBar.RightButtonClick += (sender, e) =>
            {
                MySharingAccountViewModel vm = new MySharingAccountViewModel();
                if (StringHelper.IsNotNullOrEmpty(vm))
                {
                    vm.AddCommand.Execute(null);
                }
            };
        }

        public void OnDelete(object sender, EventArgs e)
        {          
        }
    }
}
