// Stand-in for the DLToolkit.Forms.Controls.FlowListView package (not served here): a ListView that
// lays FlowItemsSource out in rows of FlowColumnCount columns. Each row is a ViewCell whose content is
// a Grid holding one FlowColumnTemplate view per item (BindingContext = the item). The rows are
// rebuilt whenever the source raises CollectionChanged.
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using Xamarin.Forms;

namespace DLToolkit.Forms.Controls
{
    /// <summary>How a last row with fewer items than columns is filled.</summary>
    public enum FlowColumnExpand
    {
        /// <summary>Each item keeps one column; the rest of the row stays empty.</summary>
        None,
        /// <summary>The first item of the row spans the empty columns.</summary>
        First,
    }

    public class FlowListView : ListView
    {
        public static readonly BindableProperty FlowItemsSourceProperty = BindableProperty.Create(
            nameof(FlowItemsSource), typeof(IEnumerable), typeof(FlowListView), null,
            propertyChanged: (b, o, n) => ((FlowListView)b).OnFlowItemsSourceChanged(o as IEnumerable, n as IEnumerable));

        public static readonly BindableProperty FlowColumnCountProperty = BindableProperty.Create(
            nameof(FlowColumnCount), typeof(int), typeof(FlowListView), 1,
            propertyChanged: (b, o, n) => ((FlowListView)b).BuildRows());

        public static readonly BindableProperty FlowColumnExpandProperty = BindableProperty.Create(
            nameof(FlowColumnExpand), typeof(FlowColumnExpand), typeof(FlowListView), FlowColumnExpand.None,
            propertyChanged: (b, o, n) => ((FlowListView)b).BuildRows());

        public static readonly BindableProperty FlowColumnTemplateProperty = BindableProperty.Create(
            nameof(FlowColumnTemplate), typeof(DataTemplate), typeof(FlowListView), null,
            propertyChanged: (b, o, n) => ((FlowListView)b).BuildRows());

        /// <summary>The package needs an init call at start; here there is nothing to set up.</summary>
        public static void Init()
        {
        }

        public FlowListView()
        {
            ItemTemplate = new DataTemplate(() => new RowCell(this));
        }

        public IEnumerable FlowItemsSource
        {
            get => (IEnumerable)GetValue(FlowItemsSourceProperty);
            set => SetValue(FlowItemsSourceProperty, value);
        }

        public int FlowColumnCount
        {
            get => (int)GetValue(FlowColumnCountProperty);
            set => SetValue(FlowColumnCountProperty, value);
        }

        public FlowColumnExpand FlowColumnExpand
        {
            get => (FlowColumnExpand)GetValue(FlowColumnExpandProperty);
            set => SetValue(FlowColumnExpandProperty, value);
        }

        public DataTemplate FlowColumnTemplate
        {
            get => (DataTemplate)GetValue(FlowColumnTemplateProperty);
            set => SetValue(FlowColumnTemplateProperty, value);
        }

        void OnFlowItemsSourceChanged(IEnumerable oldSource, IEnumerable newSource)
        {
            if (oldSource is INotifyCollectionChanged oldNotify)
                oldNotify.CollectionChanged -= OnSourceCollectionChanged;
            if (newSource is INotifyCollectionChanged newNotify)
                newNotify.CollectionChanged += OnSourceCollectionChanged;
            BuildRows();
        }

        void OnSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => BuildRows();

        void BuildRows()
        {
            var rows = new List<List<object>>();
            if (FlowItemsSource != null)
            {
                int columns = System.Math.Max(1, FlowColumnCount);
                List<object> row = null;
                foreach (var item in FlowItemsSource)
                {
                    if (row == null || row.Count == columns)
                        rows.Add(row = new List<object>(columns));
                    row.Add(item);
                }
            }
            ItemsSource = rows;
        }

        View CreateColumnView(object item)
        {
            var template = FlowColumnTemplate;
            if (template is DataTemplateSelector selector)
                template = selector.SelectTemplate(item, this);
            var content = template?.CreateContent();
            var view = content as View ?? (content as ViewCell)?.View ?? new ContentView();
            view.BindingContext = item;
            return view;
        }

        /// <summary>One row: a Grid with FlowColumnCount equal columns.</summary>
        class RowCell : ViewCell
        {
            readonly FlowListView owner;

            public RowCell(FlowListView owner)
            {
                this.owner = owner;
            }

            protected override void OnBindingContextChanged()
            {
                base.OnBindingContextChanged();
                if (!(BindingContext is IList row))
                {
                    View = null;
                    return;
                }
                int columns = System.Math.Max(1, owner.FlowColumnCount);
                var grid = new Grid { ColumnSpacing = 0, RowSpacing = 0 };
                for (int c = 0; c < columns; c++)
                    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                // Only the None and First expand modes exist in this stub; the real package also
                // has Last and proportional modes for filling a short last row.
                int span = owner.FlowColumnExpand == FlowColumnExpand.First ? columns - row.Count + 1 : 1;
                for (int i = 0; i < row.Count; i++)
                {
                    var view = owner.CreateColumnView(row[i]);
                    if (i == 0)
                    {
                        Grid.SetColumn(view, 0);
                        Grid.SetColumnSpan(view, span);
                    }
                    else
                    {
                        Grid.SetColumn(view, i + span - 1);
                    }
                    grid.Children.Add(view);
                }
                View = grid;
            }
        }
    }
}
