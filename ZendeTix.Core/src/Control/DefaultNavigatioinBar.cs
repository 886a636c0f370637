/*
 * Draws a top navigation bar with a left control, a centred title and a bottom divider, each
 * placed at fixed positions in a RelativeLayout. Both constructors size it the same way: iOS
 * reserves a top inset of 20, or 30 on iPhone X, and the bar is 44 plus that inset. The first
 * constructor builds left and right slots through InitViews, using DefaultButton on iOS and a
 * half-scaled Image on Android; SetLeftBtn and SetRightBtn later give these an image and forward
 * touches to LeftButtonClick and RightButtonClick. The string constructor builds only the left
 * slot plus a tappable white text label on the right, through InitViewsTwo, and then SetRightBtn
 * does nothing.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using ZendeTix.Core;
using ZendeTix.Core.Config;

namespace ZendeTix.Core.Control
{
    /// <summary>
    /// 默认导航栏
    /// </summary>
    public class DefaultNavigatioinBar : ContentView
    {
        /// <summary>
        /// Gap from each screen edge, and between a side control and the title.
        /// </summary>
        private double padding = 10;
        /// <summary>
        /// Side length of each side control and height of the title; both constructors overwrite it
        /// with btnWidth.
        /// </summary>
        private double BWidth = 40;
        private int titleFontSize = 16;
        RelativeLayout relative = new RelativeLayout();
        /// <summary>
        /// Status-bar inset above the 44-unit bar; it stays 0 on Android and on any platform the
        /// switch does not match.
        /// </summary>
        private double iosTop = 0;
        /// <summary>
        /// Vertical offset that centres a BWidth-high control within 44 units; both constructors
        /// recompute it.
        /// </summary>
        private double buttonTop = 2;
        /// <summary>
        /// 左边按钮
        /// </summary>
        DefaultButton LeftBtn;
        /// <summary>
        /// 右边按钮
        /// </summary>
        DefaultButton RightBtn;
        /// <summary>
        /// 左边图片按钮
        /// </summary>
        Image LeftImg;
        /// <summary>
        /// 右边图片按钮
        /// </summary>
        Image RightImg;
        /// <summary>
        /// 标题
        /// </summary>
        public Label TitleLab;

        /// <summary>
        /// 回调右边的点击
        /// </summary>
        public EventHandler RightButtonClick;
        /// <summary>
        /// 回调左边的点击
        /// </summary>
        public EventHandler LeftButtonClick;

        /// <summary>
        /// 默认导航栏
        /// </summary>
        /// <param name="btnWidth"></param>
        public DefaultNavigatioinBar(double btnWidth = 40)
        {
            // The inset must be known before HeightRequest and InitViews, since every child's y
            // uses buttonTop + iosTop.
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:

                    iosTop = 20;
                    if (DefaultConfig.IsIphoneXDevice)
                    {
                        iosTop += 10;
                    }
                    break;
                case Device.Android:
                    iosTop = 0;
                    break;
            }
            // For example 64 on iOS, 74 on iPhone X and 44 on Android.
            this.HeightRequest = 44 + iosTop;
            this.WidthRequest = DefaultConfig.ScreenWidth;
            this.Content = relative;
            BWidth = btnWidth;
            // With the default 40 this is 2; any width above 44 gives a negative top, which pushes
            // controls up into the inset.
            buttonTop = (44 - BWidth) / 2;
            InitViews();
        }

        /// <summary>
        /// 初始化
        /// </summary>
        private void InitViews()
        {
            // Only iOS and Android get side controls; elsewhere all four stay null, and the Set
            // methods skip them through the same platform checks.
            if (Device.RuntimePlatform == Device.iOS)
            {
                LeftBtn = new DefaultButton()
                {
                    WidthRequest = BWidth,
                    HeightRequest = BWidth,
                    BackgroundColor = Color.Transparent,
                };
                this.relative.Children.Add(LeftBtn,
                               Constraint.Constant(padding),
                               Constraint.Constant(buttonTop + iosTop),null,null);

                RightBtn = new DefaultButton()
                {
                    WidthRequest = BWidth,
                    HeightRequest = BWidth,
                    BackgroundColor = Color.Transparent,
                };
                // Right edge: x = width - padding - BWidth, for example 375 - 10 - 40 = 325.
                this.relative.Children.Add(RightBtn,
                               Constraint.Constant(this.WidthRequest - padding - BWidth),
                               Constraint.Constant(buttonTop + iosTop),null,null);
            }
            else if (Device.RuntimePlatform == Device.Android)
            {
                // Android side slots are plain Images drawn at half size; SetLeftBtn or
                // SetRightBtn makes them tappable later.
                LeftImg = new Image()
                {
                    WidthRequest = BWidth,
                    HeightRequest = BWidth,
                    BackgroundColor = Color.Transparent,
                    Aspect = Aspect.AspectFit,
                    Scale = 0.5
                };
                this.relative.Children.Add(LeftImg,
                               Constraint.Constant(padding),
                               Constraint.Constant(buttonTop + iosTop),null,null);

                RightImg = new Image()
                {
                    WidthRequest = BWidth,
                    HeightRequest = BWidth,
                    BackgroundColor = Color.Transparent,
                    Aspect = Aspect.AspectFit,
                    Scale = 0.5
                };
                this.relative.Children.Add(RightImg,
                               Constraint.Constant(this.WidthRequest - padding - BWidth),
                               Constraint.Constant(buttonTop + iosTop),null,null);
            }

            // The title fills the space between the side controls with one padding on each side;
            // at 375 wide it is 375 - 40 - 80 = 255 wide from x = 60, so it ends at 315, 10 before
            // the right control.
            TitleLab = new Label()
            {
                WidthRequest = this.WidthRequest - padding*4 - BWidth * 2,
                HeightRequest = BWidth,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                FontSize = titleFontSize
            };
            this.relative.Children.Add(TitleLab,
                               Constraint.Constant(2*padding+BWidth),
                               Constraint.Constant(buttonTop + iosTop),null,null);

            var divider = new Label()
            {
                WidthRequest = this.WidthRequest,
                HeightRequest = 0.5,
                BackgroundColor = Color.Silver,
            };
            // The divider sits on the bottom edge, since its y is the bar height minus its 0.5
            // height.
            this.relative.Children.Add(divider,
                               Constraint.Constant(0),
                               Constraint.Constant(this.HeightRequest - divider.HeightRequest), null, null);

        }

        /// <summary>
        /// 加载文本
        /// </summary>
        /// <param name="text"></param>
        public void SetTitle(string text)
        {
            // Both constructors create TitleLab, so this works with either layout.
            TitleLab.Text = text;
        }

        /// <summary>
        /// 加载左边Image
        /// </summary>
        /// <param name="imgSource"></param>
        public void SetLeftBtn(string imgSource)
        {
            // On iOS the click goes through the button's Command, and the sender given to
            // LeftButtonClick is the command parameter, not the button.
            if (Device.RuntimePlatform == Device.iOS)
            {
                LeftBtn.Image = imgSource;
                LeftBtn.Command = new Command((obj) =>
                {
                    LeftButtonClick?.Invoke(obj, new EventArgs());
                });
            }
            else if (Device.RuntimePlatform == Device.Android)
            {
                LeftImg.Source = imgSource;
                // Each call adds a new recognizer and keeps the earlier ones, so after n calls one
                // tap raises LeftButtonClick n times; the sender is the image.
                TapGestureRecognizer tapGestureRecognize = new TapGestureRecognizer();
                LeftImg.GestureRecognizers.Add(tapGestureRecognize);
                tapGestureRecognize.Tapped += delegate
                {
                    LeftButtonClick?.Invoke(LeftImg, new EventArgs());
                };
            }
        }

        /// <summary>
        /// 加载右边Image
        /// </summary>
        /// <param name="imgSource"></param>
        public void SetRightBtn(string imgSource)
        {
            // Only the string constructor sets rightLabel, and that constructor creates neither
            // RightBtn nor RightImg, so this return keeps them from being used while null.
            if (rightLabel != null)
            {
                return;
            }
            if (Device.RuntimePlatform == Device.iOS)
            {
                RightBtn.Image = imgSource;
                RightBtn.Command = new Command((obj) =>
                {
                    RightButtonClick?.Invoke(obj, new EventArgs());
                });
            }
            else if (Device.RuntimePlatform == Device.Android)
            {
                RightImg.Source = imgSource;
                TapGestureRecognizer tapGestureRecognize = new TapGestureRecognizer();
                RightImg.GestureRecognizers.Add(tapGestureRecognize);
                tapGestureRecognize.Tapped += delegate
                {
                    RightButtonClick?.Invoke(RightImg, new EventArgs());
                };
            }
        }

        /// <summary>
        /// The string constructor sets this, and InitViewsTwo uses it as the right label's text.
        /// </summary>
        string rightTitle = "";

        /// <summary>
        /// 默认导航栏
        /// </summary>
        /// <param name="leftTitle">右侧显示的文字</param>
        /// <param name="btnWidth"></param>
        public DefaultNavigatioinBar(string rightTitle, double btnWidth = 40)
        {
            this.rightTitle = rightTitle;
            // Same inset and height logic as the first constructor; rightTitle is stored first so
            // it is ready when InitViewsTwo runs.
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:

                    iosTop = 20;
                    if (DefaultConfig.IsIphoneXDevice)
                    {
                        iosTop += 10;
                    }
                    break;
                case Device.Android:
                    iosTop = 0;
                    break;
            }
            this.HeightRequest = 44 + iosTop;
            this.WidthRequest = DefaultConfig.ScreenWidth;
            this.Content = relative;
            BWidth = btnWidth;
            buttonTop = (44 - BWidth) / 2;
            InitViewsTwo();
        }

        /// <summary>
        /// 初始化
        /// </summary>
        private void InitViewsTwo()
        {
            if (Device.RuntimePlatform == Device.iOS)
            {
                LeftBtn = new DefaultButton()
                {
                    WidthRequest = BWidth,
                    HeightRequest = BWidth,
                    BackgroundColor = Color.Transparent,
                };
                this.relative.Children.Add(LeftBtn,
                               Constraint.Constant(padding),
                               Constraint.Constant(buttonTop + iosTop),null,null);
            }
            else if (Device.RuntimePlatform == Device.Android)
            {
                LeftImg = new Image()
                {
                    WidthRequest = BWidth,
                    HeightRequest = BWidth,
                    BackgroundColor = Color.Transparent,
                    Aspect = Aspect.AspectFit,
                    Scale = 0.5
                };
                this.relative.Children.Add(LeftImg,
                               Constraint.Constant(padding),
                               Constraint.Constant(buttonTop + iosTop),null,null);
            }
            // Same placement as in InitViews but with no font size set, so the label keeps its
            // default size.
            TitleLab = new Label()
            {
                WidthRequest = this.WidthRequest - padding * 4 - BWidth * 2,
                HeightRequest = BWidth,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center
            };
            this.relative.Children.Add(TitleLab,
                               Constraint.Constant(2 * padding + BWidth),
                               Constraint.Constant(buttonTop + iosTop),null,null);



            // A fixed 120-wide row placed at ScreenWidth - 2 * padding - 120; at 375 wide it spans
            // 235 to 355, across the right part of the title's area.
            StackLayout rightView = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal,
                HeightRequest = BWidth,
                WidthRequest = 120,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalOptions = LayoutOptions.Center,
                Spacing = 0
            };


            this.relative.Children.Add(rightView,
                               Constraint.Constant(DefaultConfig.ScreenWidth - padding * 2-rightView.WidthRequest),
                               Constraint.Constant(buttonTop + iosTop), null, null);

            // Empty label that expands to take the spare width, which pushes rightLabel to the end of
            // the row.
            var spacer = new Label()
            {
                HorizontalOptions = LayoutOptions.StartAndExpand
            };
            rightView.Children.Add(spacer);

            rightLabel = new Label()
            {
                Text = rightTitle,
                TextColor = Color.White,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                HeightRequest = BWidth,
                FontSize = 14,
                HorizontalOptions = LayoutOptions.End
            };
            rightView.Children.Add(rightLabel);

            TapGestureRecognizer tapGestureRecognize = new TapGestureRecognizer();
            rightLabel.GestureRecognizers.Add(tapGestureRecognize);
            // The tap reports the bar itself as sender, where the image path passes the image.
            tapGestureRecognize.Tapped += delegate
            {
                RightButtonClick?.Invoke(this, new EventArgs());
            };

        }

        /// <summary>
        /// Non-null only when the string constructor ran; SetRightBtn uses it to tell the two
        /// layouts apart.
        /// </summary>
        Label rightLabel;

    }
}
