/*
 * Edits a spliced-screen layout. The page loads a merge record through the view model, draws one
 * square button for each cell of the device grid, and marks occupied cells green. GetSplicing
 * turns the record's width and height into column and row counts, and CreateSplicing rebuilds the
 * whole grid on every reload. Tapping a free cell opens a device picker that is handed
 * SelectDevice, which saves the assignment and reloads. Tapping an occupied cell opens an edit
 * page that is handed DeleteDevice. All of these read and replace the shared mergeModel field and
 * the single Grid inside gridLayout.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AsNum.XFControls;
using ZendeTix.Core;
using ZendeTix.Core.Control;
using ZendeTix.Core.Util;
using ZendeTix.Core.Views;
using ZendeTix.Shared.Model;
using ZendeTix.Shared.Resx;
using ZendeTix.Shared.Services;
using ZendeTix.Shared.ViewModel;
using Microsoft.AppCenter.Crashes;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using Acr.UserDialogs;
using ZendeTix.Core.Config;

namespace ZendeTix.Shared.Page
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MergeDetailsPage : ContentPage
    {
        MergeEditViewModel vm = null;
        /// <summary>
        /// Casts BindingContext once and caches the result. If it is read before a
        /// MergeEditViewModel is bound, it returns null and tries the cast again on the next read.
        /// </summary>
        MergeEditViewModel ViewModel {
            get {
                if (vm == null) {
                    vm = BindingContext as MergeEditViewModel;
                }
                return vm;
            }
        }
        reMergeApiModel mergeModel;
        public MergeDetailsPage(reMergeApiModel model)
        {
            InitializeComponent();
            this.mergeModel = model;
            BindingContext = new ZendeTix.Shared.ViewModel.MergeEditViewModel();
            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(this, true);
        }

        /// <summary>
        /// Makes the load run only on the first appearance, so returning from the picker or edit
        /// page does not reload or rebuild the grid.
        /// </summary>
        bool isInitialization;
        protected override void OnAppearing()
        {
            base.OnAppearing();

            if (!isInitialization) {
                InitData();
                isInitialization = true;
            }
        }
        private async void InitData() {
            if (mergeModel != null) {
                try {
                    // Fills the fields from the passed model first, so they show something before
                    // the server copy replaces them.
                    Name.Text = mergeModel.name;
                    kuan.Text = mergeModel.width.ToString();
                    gao.Text = mergeModel.height.ToString();
                    UserDialogs.Instance.ShowLoading();
                    await System.Threading.Tasks.Task.Delay(225);
                    // GetMergeDevList is async void and is not awaited, so this catch covers only
                    // the steps above it. Hiding the loader is left to the reload's continuation.
                    GetMergeDevList();
                } catch (Exception) {
                    UserDialogs.Instance.HideLoading();
                }
            }
        }

        public async void GetMergeDevList() {
            await ViewModel.GetMergeDevList(this.mergeModel.id, 1, 99999).ContinueWith(result => {
                reMergeApiModel list = result.Result;
                // The ContinueWith continuation may run off the UI thread, so every control update
                // is marshalled back to the main thread.
                Device.BeginInvokeOnMainThread(() => {
                    if (list.IsNotNullOrEmpty()) {
                        // The server copy replaces mergeModel, so later taps and callbacks see the
                        // fresh mergeanddev list.
                        mergeModel = list;
                        Name.Text = mergeModel.name;
                        kuan.Text = mergeModel.width.ToString();
                        gao.Text = mergeModel.height.ToString();

                        // The grid is rebuilt even with no device assigned, so the first one
                        // can be added.
                        CreateSplicing(mergeModel.width, mergeModel.height);
                        if (mergeModel.mergeanddev.IsNotNullOrEmpty()) {
                            if (mergeModel.mergeanddev.Count > 0 && gridLayout.Children.Count > 0) {
                                // CreateSplicing leaves exactly one Grid in gridLayout, so child 0
                                // is that grid.
                                var grid = gridLayout.Children[0] as Grid;
                                if (grid.IsNotNullOrEmpty() && grid.Children.Count > 0) {
                                    foreach (var item in grid.Children) {
                                        var mergeButton = item as MergeButton;
                                        // Cells are matched on the 1-based row and column that
                                        // CreateSplicing stored on each button.
                                        if (mergeModel.mergeanddev.FirstOrDefault(m => m.row == mergeButton.Row && m.column == mergeButton.Column).IsNotNullOrEmpty()) {
                                            mergeButton.BackgroundColor = Color.Green;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // Runs whether or not a record came back, which closes the loader shown by
                    // InitData or SelectDevice.
                    UserDialogs.Instance.HideLoading();
                });
            });
        }

        /// <summary>
        /// The properties dictionary gathers breadcrumbs that are sent with any tracked error,
        /// recording how far the method got.
        /// </summary>
        public void SelectDevice(int row, int column, reDevsApiModel m) {
            Dictionary<string, string> properties = new Dictionary<string, string>()
            {
               { "Class", "MergeDetailsPage" },{ "Command", "SelectDevice" }
            };
            try {
                if (gridLayout.Children.IsNotNullOrEmpty() && gridLayout.Children.Count > 0 && m.IsNotNullOrEmpty()) {
                    properties.Add("gridLayout", "ok");
                    var grid = gridLayout.Children[0] as Grid;
                    if (grid.IsNotNullOrEmpty() && grid.Children.IsNotNullOrEmpty() && grid.Children.Count > 0) {
                        properties.Add("grid", "ok");
                        // ForEach does not wait for the async lambda, so SelectDevice returns as
                        // soon as the save starts. Errors raised after the first await are caught
                        // by the inner try, not the outer one.
                        grid.Children.ForEach(async (Xamarin.Forms.View item) => {
                            MergeButton mergeButton = item as MergeButton;
                            if (mergeButton.IsNotNullOrEmpty() && mergeButton.Row == row && mergeButton.Column == column) {
                                properties.Add("mergeButton", "ok");
                                // Turns the cell green before the save is confirmed. A successful
                                // reload then rebuilds the grid from server data.
                                mergeButton.BackgroundColor = Color.Green;
                                // devid and devudid repeat the picked device's id and udid. The
                                // position fields below come from the tapped button.
                                reMergeAndDevApiModel d = new reMergeAndDevApiModel {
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
                                    userid = m.userid,
                                    devid = m.id,
                                    devudid = m.udid,
                                };
                                d.main = mergeButton.IsMain;
                                d.row = mergeButton.Row;
                                d.column = mergeButton.Column;
                                d.x = mergeButton.X;
                                d.y = mergeButton.Y;
                                // Links the new entry to the merge being edited.
                                d.mergeid = mergeModel.id;
                                properties.Add("model", "ok");
                                try {
                                    UserDialogs.Instance.ShowLoading(AppResources.Language_InTheSave);
                                    await System.Threading.Tasks.Task.Delay(225);
                                    await ViewModel.AddDevToMerge(d).ContinueWith(result => {
                                        properties.Add("AddDevToMerge", "ok");
                                        // On success, the reload redraws the grid and hides the
                                        // loader. On false, only the loader is hidden and the
                                        // button stays green.
                                        if (result.Result) {
                                            try {
                                                GetMergeDevList();
                                            } catch (Exception) {
                                                UserDialogs.Instance.HideLoading();
                                            }
                                        } else {
                                            UserDialogs.Instance.HideLoading();
                                        }
                                    });
                                } catch (Exception e) {
                                    Crashes.TrackError(e, properties);
                                    UserDialogs.Instance.HideLoading();
                                }
                            }
                        });
                    }
                }
            } catch (Exception e) {
                Crashes.TrackError(e, properties);
            }
        }

        /// <summary>
        /// Resets the matching cell to the default dark colour and drops its entry from the
        /// in-memory list. The next tap on that cell then opens the device picker instead of the
        /// edit page.
        /// </summary>
        public void DeleteDevice(reMergeAndDevApiModel m) {
            if (gridLayout.Children.Count > 0) {
                var grid = gridLayout.Children[0] as Grid;
                if (grid.IsNotNullOrEmpty() && grid.Children.Count > 0) {
                    grid.Children.ForEach((Xamarin.Forms.View item) => {
                        MergeButton mergeButton = item as MergeButton;
                        if (mergeButton.Row == m.row && mergeButton.Column == m.column) {
                            mergeButton.BackgroundColor = Color.FromHex("#030303");
                            var mod = mergeModel?.mergeanddev?.FirstOrDefault(d => {
                                return d.row == m.row && d.column == m.column;
                            });
                            mergeModel?.mergeanddev?.Remove(mod);
                        }
                    });

                }
            }
        }

        /// <summary>
        /// 创建拼接屏网格
        /// </summary>
        /// <param name="width"></param>
        /// <param name="height"></param>
        public void CreateSplicing(double width = 1, double height = 1) {
            var attributeArray = GetSplicing(width, height);
            var iwcount = attributeArray.iwCount;
            var ihcount = attributeArray.ihCount;

            // If either count is zero or less, it returns and leaves any existing grid in
            // gridLayout unchanged. For example, a width of 0.1 gives zero columns (see
            // GetSplicing).
            if (iwcount <= 0 || ihcount <= 0) {
                return;
            }
            var grid = new Grid {
                RowSpacing = 1,
                ColumnSpacing = 1,
            };

            var style = new Style(typeof(Button)) {
                Setters = {
                    new Setter { Property = Button.BackgroundColorProperty, Value = Color.FromHex("#030303") },
                    new Setter { Property = Button.TextColorProperty, Value = Color.White },
                    new Setter { Property = Button.CornerRadiusProperty, Value = 0 },
                    new Setter { Property = Button.FontSizeProperty, Value = 14 },
                }
            };

            // Cells are square and sized by the larger count, so the longer side fits ScreenWidth;
            // subtracting 1 allows for the 1-unit spacing. With ScreenWidth 375 and 3 columns by 2
            // rows, h is 375/3 - 1 = 124.
            var h = DefaultConfig.ScreenWidth / (iwcount < ihcount ? ihcount : iwcount) - 1;
            for (int i = 1; i <= iwcount; i++) {
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(h) });
                for (int k = 1; k <= ihcount; k++) {
                    try {
                        if (i == 1) {
                            // Rows are defined only during the first column's pass, so each row is
                            // added once.
                            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(h) });
                        }
                        // The label is the row letter followed by the column number, so row 2,
                        // column 3 reads "B3". Past 26 rows GetABC throws, and the catch below
                        // skips that cell.
                        var btn = new MergeButton { Text = GetABC(k - 1).ToString() + i, Style = style };
                        btn.ClassId = btn.Text;
                        btn.Row = k;
                        btn.Column = i;
                        // X counts from the left column and Y from the bottom row, in steps of 345
                        // plus an offset of 244. In a 3×2 grid, row 1 column 2 gives X = 589 and Y
                        // = 589, and row 2 column 1 gives X = 244 and Y = 244.
                        btn.X = (btn.Column - 1) * attributeArray.endcut + attributeArray.radius;
                        btn.Y = (ihcount - btn.Row) * attributeArray.endcut + attributeArray.radius;
                        // The cell at row 1, column 1 is the main one. SelectDevice copies its
                        // IsMain flag into the saved entry's main field.
                        if (i == 1 && k == 1) {
                            btn.IsMain = true;
                        }
                        // The lookup happens at tap time, so it sees the latest mergeModel. An
                        // assigned cell opens the edit page with DeleteDevice. A free cell opens
                        // the picker with its row, column, the current list and SelectDevice.
                        btn.Clicked += async (sender, e) => {
                            MergeButton mergeButton = sender as MergeButton;
                            var d = mergeModel?.mergeanddev?.FirstOrDefault(dev => {
                                return dev.row == mergeButton.Row && dev.column == mergeButton.Column;
                            });
                            if (d.IsNotNullOrEmpty()) {
                                await Navigation.PushAsync(new MergeDeviceEditPage(d, DeleteDevice));
                            } else {
                                await Navigation.PushAsync(new SelectMergeDevicePage(mergeButton.Row, mergeButton.Column, mergeModel?.mergeanddev, SelectDevice));
                            }
                        };
                        // Grid.Children.Add takes the column and then the row, both zero-based,
                        // hence i - 1 and k - 1.
                        grid.Children.Add(btn, i - 1, k - 1);
                    } catch (Exception e) {
                    }
                }
            }

            // Clearing first keeps exactly one grid in gridLayout, which the index-0 lookups
            // elsewhere rely on.
            gridLayout.Children.Clear();
            gridLayout.Children.Add(grid);
        }

        /// <summary>
        /// 获取拼接属性
        /// </summary>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <returns>匿名对象，bg大图宽，传入的宽，传入的高，大图一半宽，设备的实际宽高，孔距，横纵孔距数量，总共格数，</returns>
        public static dynamic GetSplicing(double width = 1, double height = 1) {
            // bg is 488 and the device size is 345, so the edge gap is (488 - 345) / 2 = 71.5 on
            // each side.
            var bg = 488.0;//大图宽
            width *= 1000;
            height *= 1000;

            var middle = bg / 2;
            var aperture = 345.0; //设备的实际宽高
            var holedistance = (bg - aperture) / 2; //孔距
            // Each count is (scaled size - 143) / 345.
            var widthNumber = (width - holedistance * 2) / aperture;
            var heightNumber = (height - holedistance * 2) / aperture;
            var iwCount = (int)widthNumber;
            var ihCount = (int)heightNumber;
            // A fractional part above 0.1 rounds the count up. Width 1 gives (1000 - 143) / 345 ≈
            // 2.48, so 3 columns. Width 0.5 gives ≈ 1.03, so 1 column. Width 0.1 gives ≈ -0.12,
            // which truncates to 0 with a negative remainder, so it stays 0.
            if (widthNumber % 1 > 0.1) iwCount += 1;
            if (heightNumber % 1 > 0.1) ihCount += 1;
            var countseam = iwCount * ihCount;
            // startseam and startcut are the full spans including both gaps; 3 columns give 3 ×
            // 345 + 143 = 1178.
            var startseam = iwCount * aperture + holedistance * 2;
            var startcut = ihCount * aperture + holedistance * 2;
            // The result is a dynamic anonymous object, so callers read its members by name at run
            // time. A misspelled member fails only when that line runs.
            return new {
                bg,
                //传入的宽
                iWidth = width,
                //传入的高
                iHeight = height,
                //大图一半宽
                radius = middle,
                //设备的实际宽高
                endcut = aperture,
                holedistance = holedistance,
                //横向的设备数量
                iwCount = iwCount,
                //纵向的设备数量
                ihCount = ihCount,
                //总共格数
                countseam = countseam,
                startseam = startseam,
                startcut = startcut,
            };
        }

        /// <summary>
        /// Maps index 0 to 'A' through 25 to 'Z'. Any other index throws IndexOutOfRangeException.
        /// </summary>
        private char GetABC(int index) {
            var chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZ".ToCharArray();
            return chars[index];
        }

        /// <summary>
        /// Opens the websocket with ConnectionWS(false), then sends a position test for each
        /// assigned device in turn, awaiting each one. A toast shows the device id, its cell label
        /// such as "B3", and whether sending succeeded. Nothing is sent when no devices are
        /// assigned.
        /// </summary>
        async void Test_Clicked(System.Object sender, System.EventArgs e) {
            if (mergeModel.IsNotNullOrEmpty() && mergeModel.mergeanddev.IsNotNullOrEmpty()) {
                wsConnect.Instance.ConnectionWS(false);
                foreach (var item in mergeModel.mergeanddev) {
                    var ms = GetABC(item.row - 1).ToString() + item.column;
                    if (await wsOperation.Ws_MergePositionTest(UserSession.id.ObjToInt(), 0, item.devid, item.row, item.column)) {
                        ViewModel.Toast(item.devid + " " + ms + "发送成功");
                    } else {
                        ViewModel.Toast(item.devid + " " + ms + "发送失败");
                    }
                }
            }
        }
    }
}
