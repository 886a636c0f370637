/*
 * Lets the user lay out a merged screen as a grid of cells sized from the values typed into kuan
 * and gao, assign a device to each cell, test the positions and save the result.
 * CreateDevice_Clicked validates the sizes and calls CreateSplicing, which replaces the single
 * Grid inside gridLayout with one MergeButton per cell. Tapping a cell opens SelectMergeDevicePage
 * or MergeDeviceEditPage, which are handed SelectDevice or DeleteDevice as callbacks. Those
 * callbacks add or remove entries in the shared mergeModel and recolour the cell. The Save command
 * and Test_Clicked both read mergeModel, so neither gets past its checks until a device has been
 * assigned.
 */
using ZendeTix.Core;
using ZendeTix.Core.Config;
using ZendeTix.Core.Util;
using ZendeTix.Core.Views;
using ZendeTix.Shared.Model;
using ZendeTix.Shared.Resx;
using ZendeTix.Shared.Services;
using ZendeTix.Shared.ViewModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using VisualElement = Xamarin.Forms.VisualElement;
using Xamarin.Forms.Xaml;

namespace ZendeTix.Shared.Page
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MergeEditPage : ContentPage
	{
        /// <summary>
        /// Cached view model. It is filled from BindingContext on the first read of ViewModel and
        /// is not refreshed if BindingContext changes later.
        /// </summary>
        MergeEditViewModel vm;
        MergeEditViewModel ViewModel
        {
            get
            {
                return vm ?? (vm = this.BindingContext as MergeEditViewModel);
            }
        }
        /// <summary>
        /// Layout being edited. It stays null until SelectDevice first runs, and it is shared by
        /// the cell click handlers, the Save command and Test_Clicked.
        /// </summary>
        reMergeApiModel mergeModel;
        public MergeEditPage ()
		{
			InitializeComponent ();
            this.BindingContext = new MergeEditViewModel();
            On<Xamarin.Forms.PlatformConfiguration.iOS>().SetUseSafeArea(true);

            ToolbarItem toolbarItem = new ToolbarItem()
            {
                Text = AppResources.Language_Save,
                Command = new Xamarin.Forms.Command(() =>
                {
                    // Checks run in this order and stop at the first failure with a toast. The
                    // name must be non-empty and at most 20 characters.
                    if (Name.Text.IsNullOrEmpty())
                    {
                        this.ViewModel.Toast(AppResources.Language_DeviceNameNotNull);
                        return;
                    }
                    else if (Name.Text.Length > 20)
                    {
                        this.ViewModel.Toast("名称不能超过20字符");
                        return;
                    }
                    var name = Name.Text;
                    if (kuan.Text.IsNullOrEmpty())
                    {
                        this.ViewModel.Toast(AppResources.Language_WideNotNull);
                        return;
                    }
                    // If the text does not parse, TryParse leaves width at 0, which the range
                    // check rejects. The accepted range is strictly between 0 and 6, so 5.99
                    // passes and 6 fails.
                    Double.TryParse(kuan.Text, out var width);
                    if (width <= 0 || width >= 6)
                    {
                        this.ViewModel.Toast("宽度最大6米");
                        return;
                    }
                    if (gao.Text.IsNullOrEmpty())
                    {
                        this.ViewModel.Toast(AppResources.Language_HighNotNull);
                        return;
                    }
                    Double.TryParse(gao.Text, out var height);
                    if (height <= 0 || height >= 6)
                    {
                        this.ViewModel.Toast("高度最大6米");
                        return;
                    }
                    // mergeModel only gets entries through SelectDevice, so saving needs at least
                    // one cell with a device assigned.
                    if (mergeModel.IsNullOrEmpty() || mergeModel.mergeanddev.IsNullOrEmpty() || mergeModel.mergeanddev.Count == 0)
                    {
                        this.ViewModel.Toast(AppResources.Language_PleaseAddDevice);
                        return;
                    }

                    // Width and height are stored as entered, before CreateSplicing multiplies
                    // them by 1000.
                    mergeModel.name = name;
                    mergeModel.width = width;
                    mergeModel.height = height;
                    this.ViewModel.SaveMerge(mergeModel);
                })
            };
            this.ToolbarItems.Add(toolbarItem);
        }

        /// <summary>
        /// Callback for SelectMergeDevicePage: it turns the button at the given row and column
        /// green and appends a position entry copied from the chosen device, with devid and devudid
        /// taken from its id and udid. It does not check for an existing entry; the cell click
        /// handler only routes here when that cell has none.
        /// </summary>
        public void SelectDevice(int row,int column, reDevsApiModel m)
        { 
            if (gridLayout.Children.Count > 0)
            {
                // CreateSplicing leaves a single Grid as gridLayout's only child, so that first
                // child holds all cell buttons.
                if (gridLayout.Children[0] is Grid grid && grid.Children.Count > 0)
                {
                   grid.Children.ForEach(item => { 
                        if(item is MergeButton mergeButton)
                        {
                            if (mergeButton.Row == row && mergeButton.Column == column)
                            {
                                mergeButton.BackgroundColor = Color.Green;
                                reMergeAndDevApiModel rm = new reMergeAndDevApiModel()
                                {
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
                                    devudid = m.udid
                                };
                                // Position data comes from the button: IsMain, the 1-based Row and
                                // Column, and the X and Y offsets computed in CreateSplicing.
                                rm.main = mergeButton.IsMain;
                                
                                rm.row = mergeButton.Row;
                                rm.column = mergeButton.Column;
                                rm.x = mergeButton.X;
                                rm.y = mergeButton.Y;
                                // The model is created lazily, so the first selection after the
                                // page opens creates it.
                                if (mergeModel.IsNullOrEmpty())
                                {
                                    mergeModel = new reMergeApiModel();
                                }
                                if (mergeModel.mergeanddev.IsNullOrEmpty())
                                {
                                    mergeModel.mergeanddev = new List<reMergeAndDevApiModel>();
                                }
                                mergeModel.mergeanddev.Add(rm);
                            }
                        }
                    });
                }
            }
        }
        
        /// <summary>
        /// Callback for MergeDeviceEditPage: it resets the matching button to the default cell
        /// colour from CreateSplicing's style. It then removes the first entry at the same row and
        /// column; when none matches, Remove gets null and the list is unchanged.
        /// </summary>
        public void DeleteDevice(reMergeAndDevApiModel m)
        {
            if (gridLayout.Children.Count > 0)
            {
                if (gridLayout.Children[0] is Grid grid && grid.Children.Count > 0)
                {
                    grid.Children.ForEach(item =>
                    {
                        if (item is MergeButton mergeButton)
                        {
                            if (mergeButton.Row == m.row && mergeButton.Column == m.column)
                            {
                                mergeButton.BackgroundColor = Color.FromHex("#030303");
                                var rm = mergeModel?.mergeanddev?.FirstOrDefault(d => { return d.row == m.row && d.column == m.column; });
                                mergeModel?.mergeanddev?.Remove(rm);
                            }
                        }
                    });
                }
            }
        }

        /// <summary>
        /// Validates the entries the same way the Save command does, then rebuilds the grid behind
        /// a loading dialog.
        /// </summary>
        private async void CreateDevice_Clicked(Object sender, EventArgs e)
        {
            if (kuan.Text.IsNullOrEmpty())
            {
                this.ViewModel.Toast(AppResources.Language_WideNotNull);
                return;
            }
            Double.TryParse(kuan.Text, out var width);
            if (width <= 0 || width >= 6)
            {
                this.ViewModel.Toast("宽度最大6米");
                return;
            }
            if (gao.Text.IsNullOrEmpty())
            {
                this.ViewModel.Toast(AppResources.Language_HighNotNull);
                return;
            }
            Double.TryParse(gao.Text, out var height);
            if (height <= 0 || height >= 6)
            {
                this.ViewModel.Toast("高度最大6米");
                return;
            }
            if (Math.Abs(width - height) > 20)
            {
                this.ViewModel.Toast("宽度和高度相差不能超过20");
                return;
            }
            try
            {
                // Earlier assignments are cleared because the rebuilt grid may have different rows
                // and columns, so the old positions would not map to its buttons.
                if (!mergeModel.IsNullOrEmpty() && !mergeModel.mergeanddev.IsNullOrEmpty())
                {
                    mergeModel.mergeanddev.Clear();
                }
                Acr.UserDialogs.UserDialogs.Instance.ShowLoading();
                // The short await yields so the loading dialog can show before the grid is built
                // synchronously.
                await Task.Delay(225);
                CreateSplicing(width, height);
            }
            catch (Exception)
            {
                Acr.UserDialogs.UserDialogs.Instance.HideLoading();
                return;
            }
            finally
            {
                Acr.UserDialogs.UserDialogs.Instance.HideLoading();
            }
        }

        /// <summary>
        /// Turns metres into a cell count per axis. A screen is 488 units with a 345 part, so each
        /// outer edge takes a gap of 71.5 and the rest is divided by 345. For 1 m, (1000 - 143) /
        /// 345 = 2.48 gives 2, and because the fraction is over 0.1 it rounds up to 3. For 0.5 m,
        /// 357 / 345 = 1.03 stays 1. Just under 6 m gives 16.98, so 17, which keeps GetABC within
        /// its 26 letters.
        /// </summary>
        public void CreateSplicing(double width = 1, double height = 1)
        {
            double screenValue = 488;
            width = width * 1000;
            height = height * 1000;
            var h = screenValue / 2;

            double single = 345;
            var _jianxi = (screenValue - single) / 2;
            var tmpWidth = (width - _jianxi * 2) / single;

            var tmpHeight = (height - _jianxi * 2) / single;

            int col = (int)tmpWidth;
            int row = (int)tmpHeight;

            if (tmpWidth % 1 > 0.1)
            {
                col += 1;
            }
            if (tmpHeight % 1 > 0.1)
            {
                row += 1;
            }

            // Very small sizes give zero or negative counts; for example, 0.1 m gives -0.12. Then
            // no grid is built and the old one stays.
            if (col <= 0 || row <= 0)
            {
                return;
            }

            var grid = new Grid { RowSpacing = 1, ColumnSpacing = 1 };

            Style buttonStyle = new Style(typeof(Button)) {
                Setters = {
                    new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.FromHex("#030303")},
                    new Setter { Property = Button.TextColorProperty, Value = Color.White},
                    new Setter { Property = Button.CornerRadiusProperty, Value = 0},
                    new Setter { Property = Button.FontSizeProperty, Value = 14}
                }
            };
            // Cells are square: each side is the screen width divided by the larger count, minus
            // one, alongside the 1-unit spacing between cells.
            var 适配大小 = DefaultConfig.ScreenWidth / (col < row? row : col) - 1;
            for (int i = 1; i <= col; i++)
            {
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(适配大小) });
                
                for (int j = 1; j <= row; j++)
                {
                    try
                    {
                        // Rows are added only while filling the first column, so each row is
                        // defined once.
                        if (i == 1) grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(适配大小) });
                        // The label is the row letter plus the column number; for example, row 2,
                        // column 3 is B3. ClassId repeats it.
                        MergeButton button = new MergeButton {
                            Text = this.GetABC(j - 1) + i.ToString(),
                            Style = buttonStyle
                        };
                        button.ClassId = button.Text;
                        button.Row = j;
                        button.Column = i;
                        // X counts from the left column and Y from the bottom row, each in steps
                        // of 345 plus half a screen (244). In a 3-row grid, row 1, column 2 gets X
                        // 589 and Y 934.
                        button.X = (button.Column - 1) * single + h;
                        button.Y = (row - button.Row) * single + h;
                        // Only the top-left cell is marked as main.
                        if (i == 1 && j == 1)
                        {
                            button.IsMain = true;
                        }

                        button.Clicked += async (object sender, EventArgs e) => {
                            MergeButton mergeButton = sender as MergeButton;
                            // An occupied cell opens the edit page with DeleteDevice. An empty one
                            // opens device selection with SelectDevice and the current entries.
                            var rm = mergeModel?.mergeanddev?.FirstOrDefault(d => {
                                return d.row == mergeButton.Row && d.column == mergeButton.Column;
                            });
                            if (rm.IsNotNullOrEmpty())
                            {
                                await Navigation.PushAsync(new MergeDeviceEditPage(rm, DeleteDevice));
                            }
                            else
                            {
                                await Navigation.PushAsync(new SelectMergeDevicePage(mergeButton.Row, mergeButton.Column, mergeModel?.mergeanddev, SelectDevice));
                            }  
                        };
                        // Grid.Children.Add takes the column first, then the row, both 0-based,
                        // hence i - 1 and j - 1.
                        grid.Children.Add(button, i - 1, j - 1);
                    }
                    catch (Exception) { }
                }
            }
            // Replacing the children keeps the new Grid as gridLayout's only child, which
            // SelectDevice and DeleteDevice rely on.
            gridLayout.Children.Clear(); 
            gridLayout.Children.Add(grid);
        }

        /// <summary>
        /// Maps a 0-based index to a letter, from 0 as A to 25 as Z. A larger index is outside the
        /// array.
        /// </summary>
        char GetABC(int index)
        {
            return ("ABCDEFGHIJKLMNOPQRSTUVWXYZ").ToCharArray()[index];
        }

        /// <summary>
        /// Opens the WebSocket connection, then sends a position test for each assigned entry in
        /// turn. It awaits each result and shows a toast naming the cell with the same label as its
        /// button.
        /// </summary>
        private async void Test_Clicked(Object sender, EventArgs e)
        {
            if (mergeModel.IsNotNullOrEmpty() && mergeModel.mergeanddev.IsNotNullOrEmpty())
            {
                wsConnect.Instance.ConnectionWS(false);
                foreach (var item in mergeModel.mergeanddev)
                {
                    var name = GetABC(item.row - 1).ToString() + item.column;
                    // Arguments are the user id converted to int, 0, the device id, and the
                    // 1-based row and column.
                    if (await wsOperation.Ws_MergePositionTest(ConvertHelper.ObjToInt(UserSession.id), 0, item.devid, item.row, item.column))
                    {
                        this.ViewModel.Toast(name + "发送成功");
                    }
                    else
                    {
                        this.ViewModel.Toast(name + "发送失败");
                    }
                }
            }
        }
    }
}
