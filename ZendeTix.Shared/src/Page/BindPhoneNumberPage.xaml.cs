/*
 * Builds a page for entering a phone number and a verification code. The two input controls bind
 * their inner Entry text to PhoneNumber and VerificationCode on whatever BindingContext is later
 * assigned. Pressing the code control's send action runs the view model's VerificationCommand.
 */
using System;

using Xamarin.Forms;

using ZendeTix.Core.Control;
using ZendeTix.Core.Behavior;
using ZendeTix.Core.Config;

using ZendeTix.Shared.Resx;
using ZendeTix.Shared.ViewModel;

using FormsToolkit;
using Xamarin.Forms.Xaml;
using ZendeTix.Core.Util;

namespace ZendeTix.Shared.Page
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class BindPhoneNumberPage : ContentPage
	{
        DefaultNavigatioinBar topBar = new DefaultNavigatioinBar(40);
        InputEntry nameInput;
        InputEntry phoneInput;
        InputEntry codeInput;
		public BindPhoneNumberPage()
		{
			InitializeComponent();
            InitViews();
		}

        /// <summary>
        /// this() runs InitializeComponent and InitViews first; the path-based bindings resolve
        /// once BindingContext is assigned here.
        /// </summary>
        public BindPhoneNumberPage(BindPhoneNumberViewModel vm) : this()
        {
            BindingContext = vm;
        }

        void InitViews()
        {
            rootGrid1.BackgroundColor = Color.FromRgb(242, 242, 242);
            topBar.BackgroundColor = Color.White;
            topBar.SetTitle(AppResources.Language_UserRegistration);
            topBar.SetLeftBtn("back");
            topBar.TitleLab.TextColor = Color.Black;
            topBar.LeftButtonClick += (sender, e) =>
            {
                // Returns to the previous page; the returned task is not awaited.
                Navigation.PopAsync();
            };
            

            // Inputs are 100 units narrower than the screen, e.g. 375 gives 275 wide by 50 high.
            var width = DefaultConfig.ScreenWidth - 100;
            var height = 50.0;
            phoneInput = new InputEntry(width, height, InputType.Normal,"my_select", AppResources.Language_EnterYourPhoneNumber);
            phoneInput.input.Effects.Add(Effect.Resolve("Effects.ClearEntryEffect"));
            phoneInput.input.SetBinding(Entry.TextProperty, "PhoneNumber");
            registerContent_Stack1.Children.Add(phoneInput);

            codeInput = new InputEntry(width, height, InputType.Code, "code", AppResources.Language_VerificationCode);
            codeInput.input.Effects.Add(Effect.Resolve("Effects.ClearEntryEffect"));
            // Configured with a MaxLength of 6 for the verification code.
            codeInput.input.Behaviors.Add(new EntryLengthValidatorBehavior { MaxLength = 6 });
            codeInput.input.SetBinding(Entry.TextProperty, "VerificationCode");
            registerContent_Stack1.Children.Add(codeInput);

            codeInput.sendMsg += CodeInput_sendMsg;
            
        }

        private void CodeInput_sendMsg(object sender, EventArgs e)
        {
            // The cast yields null when the page was built without a BindPhoneNumberViewModel, so
            // the command runs only if the check passes.
            var viewModel = BindingContext as BindPhoneNumberViewModel;
            if (viewModel.IsNotNullOrEmpty())
            {
                viewModel.VerificationCommand.Execute(null);
            }
        }
        
    }
}
