using System;
using Plugin.Media;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZendeTix.Shared.Model;
using ZendeTix.Shared.Resx;
using ZendeTix.Shared.ViewModel;

namespace ZendeTix.Shared.Page
{
    /// <summary>
    /// Adds a video to a device's, wall's or group's playlist, or edits an entry already there:
    /// the picked video is uploaded (split into tiles for a wall), then Save stores the entry and
    /// the caller's callback reloads its list.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ControlDeviceDetailsFilePage : ContentPage
    {
        readonly reFileAndDevsApiModel fileModel;
        readonly Action callback;
        bool uploaded;

        ControlDeviceDetailsFileViewModel ViewModel => BindingContext as ControlDeviceDetailsFileViewModel;

        public ControlDeviceDetailsFilePage(reFileAndDevsApiModel model, Action callback)
        {
            InitializeComponent();
            fileModel = model;
            this.callback = callback;
            BindingContext = new ControlDeviceDetailsFileViewModel(model);
        }

        bool IsMerge => fileModel.mergeid > 0;

        async void SelectVideo_Tapped(object sender, EventArgs e)
        {
            if (ViewModel.IsBusy) return;
            await CrossMedia.Current.Initialize();
            var file = await CrossMedia.Current.PickVideoAsync();
            if (file == null) return;
            ViewModel.Begin(AppResources.Language_PleaseWaitToAddVideo);
            using (var stream = file.GetStream())
                uploaded = IsMerge
                    ? await ViewModel.UpLoadSyncUpCommand(stream) != null
                    : await ViewModel.UploadCommand(stream) != null;
            ViewModel.End();
        }

        async void Save_Clicked(object sender, EventArgs e)
        {
            if (ViewModel.IsBusy) return;
            // A new entry needs its video first; an existing one keeps its file.
            if (!(fileModel.id > 0) && !uploaded)
            {
                ViewModel.Toast(AppResources.Language_PleaseSelectFile);
                return;
            }
            ViewModel.Begin(AppResources.Language_InTheSave);
            bool saved = await ViewModel.SaveCommand();
            ViewModel.End();
            if (saved)
            {
                callback?.Invoke();
                await Navigation.PopAsync();
            }
        }
    }
}
