/*
 * Code-behind for a page that edits which weekdays a period time applies to. The constructor
 * builds the XAML views, and the view-model constructor then sets the binding context.
 * Enable_Toggled reads that context. On each switch toggle, it syncs the parent view model's
 * ListWeek by the row's Id and rewrites the parent's Week as a comma-joined string of the Selected
 * rows' names.
 */
using System;
using System.Linq;
using AsNum.XFControls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZendeTix.Shared.ViewModel;
using ZendeTix.Core;
using ZendeTix.Core.Control;
using ZendeTix.Core.Util;

namespace ZendeTix.Shared.Page
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PeriodTimeEditTimePage : ContentPage
    {
        DefaultNavigatioinBar topBar = new DefaultNavigatioinBar(40);

        public PeriodTimeEditTimePage()
        {
            // XAML must load before InitViews, because rootGrid is created by InitializeComponent.
            this.InitializeComponent();
            this.InitViews();
        }

        public PeriodTimeEditTimePage(PeriodTimeEditTimeViewModel vm)
            : this()
        {
            // Chaining to this() builds the views first; the view model is attached only
            // afterwards.
            this.BindingContext = vm;
        }

        private void InitViews()
        {
            this.rootGrid.BackgroundColor = Color.FromRgb(242, 242, 242);
        }

        /// <summary>
        /// 激活状态切换(日期切换激活状态)
        /// </summary>
        private void Enable_Toggled(object sender, ToggledEventArgs e)
        {
            // Any exception is swallowed, so an error mid-way can leave ListWeek and Week partly
            // updated.
            try
            {
                // An exact type check, so a subclass of Switch is ignored.
                if (sender.GetType() == typeof(Switch))
                {
                    var vm = this.BindingContext as PeriodTimeEditTimeViewModel;
                    if (StringHelper.IsNotNullOrEmpty(vm))
                    {
                        // Names are gathered in DataList order, e.g. Selected Mon and Wed give
                        // "Mon,Wed," here.
                        var week = string.Empty;
                        foreach (var item in vm.DataList)
                        {
                            if (item.Selected)
                            {
                                week += item.Data.Name + ",";
                            }
                        }

                        var toggledSwitch = sender as Switch;
                        if (StringHelper.IsNotNullOrEmpty(toggledSwitch))
                        {
                            // Each row's switch carries that row's SelectableData<Week> as its
                            // binding context.
                            var weekToggle = toggledSwitch.BindingContext as SelectableData<Week>;
                            if (StringHelper.IsNotNullOrEmpty(weekToggle))
                            {
                                // A day is added to ListWeek, matched by Id, when switched on;
                                // switching it off removes it, and toggling it again adds no
                                // duplicate.
                                var existing = vm.ParentVM.ListWeek.FirstOrDefault(x => x.Id == weekToggle.Data.Id);
                                if (weekToggle.Selected)
                                {
                                    if (StringHelper.IsNullOrEmpty(existing))
                                    {
                                        vm.ParentVM.ListWeek.Add(new Week
                                        {
                                            Id = weekToggle.Data.Id,
                                            Name = weekToggle.Data.Name
                                        });
                                    }
                                }
                                else if (StringHelper.IsNotNullOrEmpty(existing))
                                {
                                    vm.ParentVM.ListWeek.Remove(existing);
                                }
                            }
                        }
                        // Runs whenever the view model is present, even if the switch had no
                        // usable row, e.g. "Mon,Wed," becomes "Mon,Wed".
                        vm.ParentVM.Week = week.TrimEnd(',');
                    }
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
