/*
 * Builds a white tab strip, 50 units high, with one button per entry in Titles spread across the
 * configured screen width, silver separators between tabs and a short underline below each.
 * Assigning Titles rebuilds everything through InitViews, and the first tab starts selected.
 * Clicking another tab moves the selected colour from the old button and underline to the new
 * ones, then raises SelectedEvent. InitViews and the click handlers share selectedButton,
 * selectedUnderline and listLabLine.
 */
using ZendeTix.Core.Config;
using ZendeTix.Core.Configuration;
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace ZendeTix.Core.Control
{
    public class RecordTopSelectedView : ContentView
    {
        /// <summary>
        /// The default is an empty list, so the constructor builds no tabs until Titles is
        /// assigned. Only assigning a different list runs the rebuild; adding items to the current
        /// list does not.
        /// </summary>
        public static readonly BindableProperty TitlesProperty =
                       BindableProperty.Create("Titles", typeof(List<string>), typeof(RecordTopSelectedView), new List<string>(), BindingMode.TwoWay, propertyChanged: (bindable, oldValue, newValue) =>
                       {
                           var _title = bindable as RecordTopSelectedView;
                           _title.InitViews(_title.Titles);
                       });

        Color SelectedColor = Constants.LOGIN_COLOR;
        Color UnSelectedColor = Color.FromHex("#333333");
        double margin = 10;
        List<string> types = new List<string>();
        DefaultButton selectedButton;
        RelativeLayout relative = new RelativeLayout();
        Label selectedUnderline;
        List<Label> listLabLine = new List<Label>();

        /// <summary>
        /// A plain delegate field, not an event; handlers get the tapped tab's zero-based index as
        /// the sender, with empty EventArgs.
        /// </summary>
        public EventHandler SelectedEvent;
        public RecordTopSelectedView()
        {
            relative.HeightRequest = 50;
            relative.WidthRequest = DefaultConfig.ScreenWidth;
            relative.BackgroundColor = Color.White;
            Content = relative;
            InitViews(Titles);
        }

        public List<string> Titles
        {
            set
            {
                SetValue(TitlesProperty, value);
            }
            get
            {
                return (List<string>)GetValue(TitlesProperty);
            }
        }

        void InitViews(List<string> types)
        {
            relative.Children.Clear();
            listLabLine.Clear();
            // Null or empty titles leave the strip blank.
            if (types == null || types.Count == 0)
            {
                return;
            }
            // One unit per gap is reserved for separators: with a screen width of 375 and three
            // titles, each tab is (375 - 2) / 3, about 124.33 wide.
            double tabWidth = (DefaultConfig.ScreenWidth - (types.Count - 1)) / types.Count;
            for (var i = 0; i < types.Count; i++)
            {
                var btn = new DefaultButton
                {
                    Text = types[i],
                    TextColor = UnSelectedColor,
                    WidthRequest = tabWidth,
                    HeightRequest = 30,
                    BackgroundColor = Color.Transparent,
                    TagT = i
                };
                // In that example tabs start at 0, 125.33 and 250.67, each one tab width plus the
                // 1-unit gap after the previous.
                double left = (tabWidth + 1) * i;
                if (Device.RuntimePlatform == Device.iOS)
                {
                    // On iOS the 30-high button sits 10 down in the 50-high strip; elsewhere it is
                    // stretched to the full height at the top.
                    relative.Children.Add(btn, Constraint.Constant(left), Constraint.Constant(margin));
                }
                else
                {
                    btn.HeightRequest = relative.HeightRequest;
                    relative.Children.Add(btn, Constraint.Constant(left), Constraint.Constant(0));
                }


                var separator = new Label()
                {
                    BackgroundColor = Color.Silver,
                    HeightRequest = 20,
                    WidthRequest = 1
                };
                // Centred vertically at (50 - 20) / 2 = 15.
                relative.Children.Add(separator, Constraint.Constant(left + 1), Constraint.Constant((relative.HeightRequest - separator.HeightRequest) / 2));

                var underline = new Label()
                {
                    WidthRequest=50,
                    HeightRequest=2,
                    BackgroundColor=Color.White
                };
                // Centres the 50-wide underline under its tab, about (124.33 - 50) / 2 = 37.17
                // from the tab's left edge, at y = 50 - 10 = 40.
                var underlineX = (tabWidth - underline.WidthRequest) / 2 + left;
                relative.Children.Add(underline, Constraint.Constant(underlineX), Constraint.Constant(relative.HeightRequest - margin));
                if (i == 0)
                {
                    // The first tab has no left neighbour, so its separator is dropped.
                    relative.Children.Remove(separator);
                    btn.TextColor = SelectedColor;
                    underline.BackgroundColor = SelectedColor;
                    selectedButton = btn;
                    selectedUnderline = underline;
                }
                // Filled in tab order, so a button's TagT is also the index of its underline here.
                listLabLine.Add(underline);
                btn.Clicked += (sender, e) =>
                {
                    // Clicking the tab that is already selected changes nothing and raises no
                    // event.
                    if (sender == selectedButton)
                    {
                        return;
                    }
                    var tappedButton = sender as DefaultButton;
                    selectedButton.TextColor = UnSelectedColor;
                    tappedButton.TextColor = SelectedColor;
                    selectedButton = tappedButton;
                    listLabLine[tappedButton.TagT].BackgroundColor = SelectedColor;
                    // The old underline turns transparent; underlines that were never selected
                    // stay white on the white background.
                    selectedUnderline.BackgroundColor = Color.Transparent;
                    selectedUnderline = listLabLine[tappedButton.TagT];
                    SelectedEvent?.Invoke(tappedButton.TagT,new EventArgs());
                };
            }
        }
    }
}
