/*
 * Draws a row of equal-width title buttons in a 50-high RelativeLayout, with vertical separators
 * and a short underline per title, and tracks the selected one. InitViews rebuilds all children
 * from Titles, both in the constructor and when a new list is assigned. The first title starts
 * selected; a tap moves the colour and underline through the shared selectedButton and
 * selectedUnderline fields and reports the index through SelectedEvent.
 */
using System;
using System.Collections.Generic;
using ZendeTix.Core.Config;
using ZendeTix.Core.Control;
using Xamarin.Forms;

namespace ZendeTix.Core.Views
{
    /// <summary>
    /// 监管资料 中间 排行筛选 择view
    /// </summary>
    public class RecordTopSelectedView : ContentView
    {
        DefaultButton selectedButton;
        Label selectedUnderline;
        /// <summary>
        /// Raised on a selection change with the tapped index, boxed as an int, as sender; not
        /// raised for the initial selection or a repeated tap.
        /// </summary>
        public EventHandler SelectedEvent;

        Color SelectedColor = ColorConfig.LoginColor;
        Color UnSelectedColor = Color.Gray;
        double margin = 10;

        private List<string> types = new List<string>();

        RelativeLayout relative = new RelativeLayout();

        /// <summary>
        /// Underlines in title order, so a button's TagT index finds its own underline.
        /// </summary>
        List<Label> listLabLine = new List<Label>();
        #region bindable Titles

        /// <summary>
        /// Only assigning a different list rebuilds the row; adding items to the list already set
        /// does not.
        /// </summary>
        public static readonly BindableProperty TitlesProperty = BindableProperty.Create(
            "Titles", typeof(List<string>), typeof(RecordTopSelectedView), new List<string>(), BindingMode.TwoWay, null,
            (bindable, oldValue, newValue) =>
            {
                (bindable as RecordTopSelectedView).InitViews((bindable as RecordTopSelectedView).Titles);
            });

        public List<string> Titles
        {
            get { return (List<string>)GetValue(TitlesProperty); }
            set { SetValue(TitlesProperty, value); }
        }
        #endregion

        public RecordTopSelectedView()
        {
            relative.HeightRequest = 50;
            relative.WidthRequest = DefaultConfig.ScreenWidth;
            relative.BackgroundColor = Color.White;

            Content = relative;

            InitViews(Titles);
        }
        void InitViews(List<string> types)
        {
            relative.Children.Clear();
            listLabLine.Clear();
            if (types == null || types.Count == 0)
            {
                return;
            }
            // One point per gap is kept for separators: with a 360-wide screen and three titles,
            // itemW is (360 - 2) / 3, about 119.33.
            var itemW = (DefaultConfig.ScreenWidth - (types.Count - 1)) / types.Count;
            for (int i = 0; i < types.Count; i++)
            {
                var type = types[i];
                DefaultButton button = new DefaultButton()
                {
                    Text = type,
                    TextColor = UnSelectedColor,
                    WidthRequest = itemW,
                    HeightRequest = 30,
                    BackgroundColor = Color.Transparent,
                    TagT = i
                };
                // Items are spaced one point apart, so the second starts near 120.33 and the third
                // near 240.67.
                var offx = (itemW + 1) * i;
                // On iOS the 30-high button sits 10 down; elsewhere it fills the full 50-high row.
                if (Device.RuntimePlatform == "iOS")
                {
                    relative.Children.Add(button, Constraint.Constant(offx), Constraint.Constant(margin));
                }
                else
                {
                    button.HeightRequest = relative.HeightRequest;
                    relative.Children.Add(button, Constraint.Constant(offx), Constraint.Constant(0));
                }

                Label line = new Label()
                {
                    BackgroundColor = Color.Silver,
                    HeightRequest = 20,
                    WidthRequest = 1
                };
                // The 20-high separator is centred vertically at (50 - 20) / 2 = 15.
                relative.Children.Add(line, Constraint.Constant(offx + 1),
                                      Constraint.Constant((relative.HeightRequest - line.HeightRequest) / 2)
                                     );

                Label linHor = new Label()
                {
                    WidthRequest = 35,
                    HeightRequest = 2,
                    BackgroundColor = Color.White
                };
                // Centres the 35-wide underline in its item: for the first item at (119.33 - 35) /
                // 2, about 42.17.
                double underlineX = (itemW - linHor.WidthRequest) / 2 + offx;
                relative.Children.Add(linHor, Constraint.Constant(underlineX), Constraint.Constant((relative.HeightRequest - margin)));

                // The first item starts selected and has no separator before it.
                if (i == 0)
                {
                    relative.Children.Remove(line);
                    button.TextColor = SelectedColor;
                    linHor.BackgroundColor = SelectedColor;

                    selectedButton = button;
                    selectedUnderline = linHor;
                }

                listLabLine.Add(linHor);

                button.Clicked += (sender, e) =>
                {
                    // Repeated taps on the current item do nothing.
                    if (sender == selectedButton)
                    {
                        return;
                    }
                    DefaultButton tappedButton = sender as DefaultButton;
                    selectedButton.TextColor = UnSelectedColor;

                    tappedButton.TextColor = SelectedColor;
                    selectedButton = tappedButton;

                    listLabLine[tappedButton.TagT].BackgroundColor = SelectedColor;
                    selectedUnderline.BackgroundColor = Color.Transparent;

                    selectedUnderline = listLabLine[tappedButton.TagT];

                    SelectedEvent?.Invoke(tappedButton.TagT, new EventArgs());
                };
            }
        }
    }
}
