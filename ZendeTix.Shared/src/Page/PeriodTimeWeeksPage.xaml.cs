/*
 * Builds a page over a week list and, on each toggle, passes the data of every selected item to a
 * callback given to the constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZendeTix.Shared.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.Xaml;

namespace ZendeTix.Shared.Page
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PeriodTimeWeeksPage : ContentPage
    {
        PeriodTimeWeeksViewModel vm;
        Action<List<Week>> action;
        /// <summary>
        /// Cached on first read from the binding context set in the constructor.
        /// </summary>
        PeriodTimeWeeksViewModel ViewModel => vm ?? (vm = BindingContext as PeriodTimeWeeksViewModel);

        public PeriodTimeWeeksPage(List<Week> weeks, Action<List<Week>> action )
        {
            InitializeComponent();
            this.action = action;
            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(this, true);
            BindingContext = new PeriodTimeWeeksViewModel(weeks);
        }

        void Selected_Toggled(object sender, ToggledEventArgs e)
        {
            var weeks = new List<Week>();
            ViewModel.WeekList
                .Where(w => w.Selected)
                .ForEach(item =>
                {
                    weeks.Add(item.Data);
                });
            // Called even when nothing is selected, with an empty list; skipped if no callback was
            // given.
            action?.Invoke(weeks);
        }
    }
}
