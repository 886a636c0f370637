/*
 * Builds a bottom tab bar from a list of models, with one image button and one caption label per
 * entry in a RelativeLayout and a thin line along the top. The constructor sizes the bar and calls
 * InitViews, which calls InitItems for each index. Each item adds its button to ListBtn and its
 * label to ListName at the same index, and later lookups rely on that. selectedIndex and
 * selectedButton hold the current tab. Button clicks, label taps and TurnToIndex all swap images
 * and colours on the main thread and report the chosen index through ButtonClick.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using ZendeTix.Core;
using ZendeTix.Core.Config;

namespace ZendeTix.Core.Control
{
    /// <summary>
    /// 默认底部导航栏
    /// </summary>
    public class DefaultBottomBarView : ContentView
    {
        RelativeLayout relative = new RelativeLayout();

        List<DefaultBottomBarModel> list;
        List<Label> ListName = new List<Label>();
        List<DefaultButton> ListBtn = new List<DefaultButton>();

        /// <summary>
        /// ImgWidth is both the button's side and the caption's width; defaultheight minus it gives
        /// the caption height, 48 - 34 = 14.
        /// </summary>
        double ImgWidth = 34;
        double defaultheight = 48;
        /// <summary>
        /// Starts at 0, so the first item is drawn selected.
        /// </summary>
        int selectedIndex;
        DefaultBottomColor labColor;

        /// <summary>
        /// Extra height added on iPhone X devices, making the bar 48 + 20 = 68.
        /// </summary>
        double margin_iPhoneX = 20;
        public EventHandler ButtonClick;

        DefaultButton selectedButton;

        public DefaultBottomBarView(List<DefaultBottomBarModel> list, DefaultBottomColor color)
        {
            this.labColor = color;
            this.list = list;
            this.WidthRequest = DefaultConfig.ScreenWidth;
            this.HeightRequest = defaultheight;
            this.BackgroundColor = Color.White;

            if (DefaultConfig.IsIphoneXDevice)
            {
                this.HeightRequest = defaultheight + (margin_iPhoneX);
            }
            this.Content = relative;
            InitViews();
        }


        private void InitViews()
        {
            // An exception while building items is caught here, which leaves only the items added
            // before it.
            try
            {
                for (int i = 0; i < list.Count; i++)
                {
                    var model = list[i];
                    InitItems(model, i);
                }
                var line = new Label()
                {
                    BackgroundColor = Color.Silver,
                    WidthRequest = this.WidthRequest,
                    HeightRequest = 0.5,
                };
                // Added after the items, so the line lies over them along the top edge.
                this.relative.Children.Add(line, Constraint.Constant(0), Constraint.Constant(0));
            }
            catch (Exception ex)
            {
            }
        }
        private void InitItems(DefaultBottomBarModel model, int i)
        {
            // Spreads the leftover width over count + 1 equal gaps; with a 375-wide screen and 4
            // items, (375 - 136) / 5 = 47.8, so item 1 sits at x = 34 + 2 * 47.8 = 129.6.
            double gap = (DefaultConfig.ScreenWidth - ImgWidth * list.Count) / ((double)(list.Count + 1));
            var lab = new Label()
            {
                Text = model.Name,
                TextColor = labColor.UnSelectColor,
                BackgroundColor = Color.Transparent,
                WidthRequest = ImgWidth,
                HeightRequest = defaultheight - ImgWidth,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                FontSize = 12
            };

            // The caption starts at y = 29, overlapping the last 5 units of the 34-high button,
            // and ends at 43.
            this.relative.Children.Add(lab,
                               Constraint.Constant(ImgWidth * i + gap * (i + 1)),
                               Constraint.Constant(ImgWidth - 5)
                             );
            var btn = new DefaultButton()
            {
                WidthRequest = ImgWidth,
                HeightRequest = ImgWidth,
                BackgroundColor = Color.Transparent,
                TagT = i
            };
            this.relative.Children.Add(btn,
                               Constraint.Constant((ImgWidth) * i + gap * (i + 1)),
                               Constraint.Constant(0)
                             );
            ListBtn.Add(btn);

            if (Device.RuntimePlatform == Device.Android)
            {
                btn.Scale = 1.3;
            }
            ListName.Add(lab);
            // The item whose index matches selectedIndex gets the selected image and colour and
            // becomes selectedButton, which the handlers need in order to reset it later.
            if (selectedIndex == i)
            {
                selectedButton = btn;
                btn.Image = model.ImgSelect;
                lab.TextColor = labColor.SelectColor;
            }
            else
            {
                btn.Image = model.ImgUnSelect;
            }

            TapGestureRecognizer tapGestureRecognize = new TapGestureRecognizer();
            lab.GestureRecognizers.Add(tapGestureRecognize);
            // Clicking the current tab does nothing. Otherwise ButtonClick is raised at once with
            // the index as sender, before the queued swap has run, so a handler that reads the
            // selection still sees the old tab.
            btn.Clicked += delegate
            {
                if (selectedIndex == (btn.TagT))
                {
                    return;
                }
                // The visual swap is queued to the main thread, and selectedIndex only changes when
                // it runs.
                Device.BeginInvokeOnMainThread(() =>
                {
                    try
                    {
                        selectedButton.Image = list[selectedIndex].ImgUnSelect;
                        btn.Image = list[btn.TagT].ImgSelect;
                    }
                    catch (Exception ex)
                    {

                    }
                    // This is outside the try, so a failure here is not caught.
                    ListName[selectedIndex].TextColor = labColor.UnSelectColor;
                    ListName[btn.TagT].TextColor = labColor.SelectColor;
                    selectedIndex = btn.TagT;
                    selectedButton = btn;
                });
                ButtonClick?.Invoke(btn.TagT, new EventArgs());
            };
            // A tap on the caption mirrors the button click. It resets the old caption to Silver
            // rather than UnSelectColor and puts no try around the image swap.
            tapGestureRecognize.Tapped += delegate 
            {
                if (selectedIndex == (btn.TagT))
                {
                    return;
                }
                Device.BeginInvokeOnMainThread(() =>
                {
                    selectedButton.Image = list[selectedIndex].ImgUnSelect;
                    btn.Image = list[btn.TagT].ImgSelect;

                    ListName[selectedIndex].TextColor = Color.Silver;
                    ListName[btn.TagT].TextColor = labColor.SelectColor;
                    selectedIndex = btn.TagT;
                    selectedButton = btn;
                });
                ButtonClick?.Invoke(btn.TagT, new EventArgs());
            };
        }

        /// <summary>
        /// 设置默认位置
        /// </summary>
        /// <param name="index"></param>
        public void TurnToIndex(int index)
        {
            // Indices that are out of range or already selected are ignored. Otherwise this does
            // the same queued swap as a caption tap and raises ButtonClick as if the user had
            // chosen that tab.
            if (index < 0 || index >= ListBtn.Count)
            {
                return;
            }
            if (selectedIndex == index)
            {
                return;
            }
            Device.BeginInvokeOnMainThread(() =>
            {
                selectedButton.Image = list[selectedIndex].ImgUnSelect;
                // ListBtn[index].TagT equals index, since InitItems adds buttons in index order
                // with TagT = i.
                ListBtn[index].Image = list[ListBtn[index].TagT].ImgSelect;

                ListName[selectedIndex].TextColor = Color.Silver;
                ListName[ListBtn[index].TagT].TextColor = labColor.SelectColor;
                selectedIndex = ListBtn[index].TagT;
                selectedButton = ListBtn[index];
            });
            ButtonClick?.Invoke(ListBtn[index].TagT, new EventArgs());
        }
    }
}
