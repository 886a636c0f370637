/*
 * Xamarin.Forms page for editing a controlled device: construction loads the XAML and styles a top
 * bar whose back button pops the page. Each slider change sends a brightness command over
 * wsOperation, with the target id picked by the view model's selected tab.
 */
using ZendeTix.Core;
using ZendeTix.Core.Control;
using ZendeTix.Core.Util;
using ZendeTix.Shared.Model;
using ZendeTix.Shared.Model.ws;
using ZendeTix.Shared.Resx;
using ZendeTix.Shared.Services;
using ZendeTix.Shared.ViewModel;
using PropertyChanged;
using System;
using Xamarin.Forms;

namespace ZendeTix.Shared.Page
{
    [DoNotNotify]
    public partial class ControlDeviceEditPage : ContentPage
    {
        DefaultNavigatioinBar topBar = new DefaultNavigatioinBar(40);

        public ControlDeviceEditPage()
        {
            InitializeComponent();

            //初始化界面相关
            InitViews();
        }

        /// <summary>
        /// Chains to the parameterless constructor, so the views are set up before the view model
        /// becomes the binding context.
        /// </summary>
        public ControlDeviceEditPage(ControlDeviceEditViewModel vm) : this()
        {
            BindingContext = vm;
        }

        /// <summary>
        /// 初始化界面/初始化页面相关
        /// </summary>
        private void InitViews()
        {
            rootGrid.BackgroundColor = Color.FromRgb(242, 242, 242);
            topBar.BackgroundColor = Color.White;
            topBar.SetLeftBtn("back");
            topBar.SetTitle(AppResources.Language_ControlDeviceEditing);
            topBar.TitleLab.TextColor = Color.Black;
            topBar.LeftButtonClick += (Sender, e) =>
            {
                // The returned task is not awaited.
                Navigation.PopAsync();
            };
        }

        private void Slider_ValueChanged(object sender, ValueChangedEventArgs e)
        {
            var val = e.NewValue;


            try
            {
                var vm = this.BindingContext as ControlDeviceEditViewModel;
                if (vm.IsNotNullOrEmpty())
                {
                    // The tab index picks which model's id is sent: 0 uses DataModel, 1 MergeModel
                    // and 2 HouseModel; any other index sends nothing. The index itself is also
                    // passed along.
                    switch (vm.SelectedTabIndex)
                    {
                        case 0:
                            // Each value-change event sends one command, with the raw slider value
                            // first converted by wsConvert.ValueToBrightness.
                            wsOperation.Ws_ControlDeviceBrightness(UserSession.id.ObjToInt(), vm.SelectedTabIndex, vm.DataModel.id, wsConvert.ValueToBrightness(val));
                            break;
                        case 1:
                            wsOperation.Ws_ControlDeviceBrightness(UserSession.id.ObjToInt(), vm.SelectedTabIndex, vm.MergeModel.id, wsConvert.ValueToBrightness(val));
                            break;
                        case 2:
                            wsOperation.Ws_ControlDeviceBrightness(UserSession.id.ObjToInt(), vm.SelectedTabIndex, vm.HouseModel.id, wsConvert.ValueToBrightness(val));
                            break;
                    }
                }
            }
            catch (Exception)
            {

            }
        }
    }
}
