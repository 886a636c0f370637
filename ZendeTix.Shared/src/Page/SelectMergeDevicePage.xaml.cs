/*
 * Shows a device list built from the merged device data and passes the picked device, with the row
 * and column the page was opened for, back to the caller before closing.
 */
using System;
using System.Collections.Generic;
using ZendeTix.Shared.Model;
using ZendeTix.Shared.ViewModel;
using Microsoft.AppCenter.Crashes;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZendeTix.Shared.Page
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelectMergeDevicePage : ContentPage
    {
        public SelectMergeDevicePage(int row, int column, List<reMergeAndDevApiModel> mergeanddev, Action<int, int, reDevsApiModel> action)
        {
            InitializeComponent();

            SelectMergeDeviceViewModel vm = new SelectMergeDeviceViewModel(mergeanddev);

            this.BindingContext = vm;

            listDevice.ItemSelected += async (sender, e) =>
            {
                var properties = new Dictionary<string, string>
                {
                    { "Class", "SelectMergeDevicePage" },
                    { "Command", "ItemSelected" }
                };

                try
                {
                    var dev = listDevice.SelectedItem as reDevsApiModel;
                    // Clearing lets the same device be picked again; the clear raises ItemSelected
                    // once more with no selection, which the null check ends.
                    listDevice.SelectedItem = null;
                    if (dev == null) return;

                    // The callback runs before the page is popped.
                    action?.Invoke(row, column, dev);
                    await this.Navigation.PopAsync();
                }
                catch (Exception ex)
                {
                    // Failures in the callback or navigation are reported with these tags instead
                    // of being thrown.
                    Crashes.TrackError(ex, properties);
                }

            };
        }
    }
}
