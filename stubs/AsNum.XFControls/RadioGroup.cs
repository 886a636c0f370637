// Stand-in for the AsNum.XFControls package (not served here): RadioGroup with only the members this
// app uses. One tappable row (on/off image + the DisplayPath text) per item of ItemsSource; a tap
// selects that item, and SelectedItem decides which row shows OnImg.
using System.Collections;
using System.Collections.Generic;
using Xamarin.Forms;

namespace AsNum.XFControls
{
    public class RadioGroup : StackLayout
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(
            nameof(ItemsSource), typeof(IEnumerable), typeof(RadioGroup), null,
            propertyChanged: (b, o, n) => ((RadioGroup)b).Rebuild());

        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create(
            nameof(SelectedItem), typeof(object), typeof(RadioGroup), null, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((RadioGroup)b).UpdateStates());

        public static readonly BindableProperty DisplayPathProperty = BindableProperty.Create(
            nameof(DisplayPath), typeof(string), typeof(RadioGroup), null,
            propertyChanged: (b, o, n) => ((RadioGroup)b).Rebuild());

        public static readonly BindableProperty OnImgProperty = BindableProperty.Create(
            nameof(OnImg), typeof(ImageSource), typeof(RadioGroup), null,
            propertyChanged: (b, o, n) => ((RadioGroup)b).UpdateStates());

        public static readonly BindableProperty OffImgProperty = BindableProperty.Create(
            nameof(OffImg), typeof(ImageSource), typeof(RadioGroup), null,
            propertyChanged: (b, o, n) => ((RadioGroup)b).UpdateStates());

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public object SelectedItem
        {
            get => GetValue(SelectedItemProperty);
            set => SetValue(SelectedItemProperty, value);
        }

        /// <summary>Name of the item property whose value is shown as the item's text.</summary>
        public string DisplayPath
        {
            get => (string)GetValue(DisplayPathProperty);
            set => SetValue(DisplayPathProperty, value);
        }

        public ImageSource OnImg
        {
            get => (ImageSource)GetValue(OnImgProperty);
            set => SetValue(OnImgProperty, value);
        }

        public ImageSource OffImg
        {
            get => (ImageSource)GetValue(OffImgProperty);
            set => SetValue(OffImgProperty, value);
        }

        readonly List<KeyValuePair<object, Image>> rows = new List<KeyValuePair<object, Image>>();

        void Rebuild()
        {
            Children.Clear();
            rows.Clear();
            if (ItemsSource == null)
                return;
            foreach (var item in ItemsSource)
            {
                var image = new Image();
                var label = new Label { VerticalOptions = LayoutOptions.Center };
                if (string.IsNullOrEmpty(DisplayPath))
                    label.Text = item?.ToString();
                else
                    label.SetBinding(Label.TextProperty, DisplayPath);
                var row = new StackLayout { Orientation = StackOrientation.Horizontal, BindingContext = item };
                row.Children.Add(image);
                row.Children.Add(label);
                var tap = new TapGestureRecognizer();
                tap.Tapped += (s, e) => Select(item);
                row.GestureRecognizers.Add(tap);
                Children.Add(row);
                rows.Add(new KeyValuePair<object, Image>(item, image));
            }
            UpdateStates();
        }

        void Select(object item)
        {
            if (!IsEnabled)
                return;
            SelectedItem = item;
        }

        void UpdateStates()
        {
            foreach (var row in rows)
                row.Value.Source = Equals(row.Key, SelectedItem) ? OnImg : OffImg;
        }
    }
}
