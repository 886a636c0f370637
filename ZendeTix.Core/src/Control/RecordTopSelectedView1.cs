/*
 * Renders a white, 50-unit-high row of equal-width tab buttons built from Titles, with a 1-unit
 * silver separator between neighbours and a thin underline beneath each tab. Each new Titles list
 * goes through InitViews, which clears and rebuilds the row and marks the first tab as selected. A
 * click on an unselected tab swaps the highlight colour onto that button and its underline, then
 * calls SelectedEvent. The selection fields and listLabLine are written by InitViews and read by
 * every click handler.
 */
using ZendeTix.Core.Config;
using ZendeTix.Core.Configuration;
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace ZendeTix.Core.Control
{
    public class RecordTopSelectedView1 : ContentView
    {
        /// <summary>
        /// Starts as an empty list, so nothing is drawn until Titles is set. The rebuild runs only
        /// when a different list is assigned, not when the current list is changed in place.
        /// </summary>
        public static readonly BindableProperty TitlesProperty =
                       BindableProperty.Create("Titles", typeof(List<string>), typeof(RecordTopSelectedView1), new List<string>(), BindingMode.TwoWay, propertyChanged: (bindable, oldValue, newValue) =>
                       {
                           var _title = bindable as RecordTopSelectedView1;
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
        /// A public delegate field rather than an event; the sender passed to it is the clicked
        /// tab's zero-based index, and the args are empty.
        /// </summary>
        public EventHandler SelectedEvent;
        public RecordTopSelectedView1()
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
            // With no titles the row stays empty after the clear.
            if (types == null || types.Count == 0)
            {
                return;
            }
            // Every gap between tabs takes 1 unit: four titles on a 375-wide screen give (375 - 3)
            // / 4 = 93 per tab.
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
                // For the four-tab example the left edges are 0, 94, 188 and 282.
                double left = (tabWidth + 1) * i;
                if (Device.RuntimePlatform == Device.iOS)
                {
                    // iOS keeps the button at height 30, 10 units from the top; other platforms
                    // stretch it to the strip's 50.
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
                // A 20-high line centred in the 50-high strip starts at y = 15.
                relative.Children.Add(separator, Constraint.Constant(left + 1), Constraint.Constant((relative.HeightRequest - separator.HeightRequest) / 2));

                var underline = new Label()
                {
                    WidthRequest = 50,
                    HeightRequest = 2,
                    BackgroundColor = Color.White
                };
                // With 93-wide tabs the 50-wide underline starts (93 - 50) / 2 = 21.5 past the
                // tab's left edge, and it always sits at y = 40.
                var underlineX = (tabWidth - underline.WidthRequest) / 2 + left;
                relative.Children.Add(underline, Constraint.Constant(underlineX), Constraint.Constant(relative.HeightRequest - margin));
                if (i == 0)
                {
                    // No separator is kept to the left of the first tab.
                    relative.Children.Remove(separator);
                    btn.TextColor = SelectedColor;
                    underline.BackgroundColor = SelectedColor;
                    selectedButton = btn;
                    selectedUnderline = underline;
                }
                // Appended in the same order as the buttons, so TagT indexes the matching
                // underline.
                listLabLine.Add(underline);
                btn.Clicked += (sender, e) =>
                {
                    // A click on the current tab is ignored, with no recolouring and no event.
                    if (sender == selectedButton)
                    {
                        return;
                    }
                    var tappedButton = sender as DefaultButton;
                    selectedButton.TextColor = UnSelectedColor;
                    tappedButton.TextColor = SelectedColor;
                    selectedButton = tappedButton;
                    listLabLine[tappedButton.TagT].BackgroundColor = SelectedColor;
                    // The previous underline becomes transparent, while underlines that were never
                    // selected stay white and blend into the background.
                    selectedUnderline.BackgroundColor = Color.Transparent;
                    selectedUnderline = listLabLine[tappedButton.TagT];
                    SelectedEvent?.Invoke(tappedButton.TagT, new EventArgs());
                };
            }
        }
    }
}
