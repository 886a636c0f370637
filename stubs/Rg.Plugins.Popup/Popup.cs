// Stand-in for the Rg.Plugins.Popup package (not served here): a popup page type and a popup
// stack, with only the members this app uses. Popups are kept in PopupNavigation.PopupStack.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Interfaces.Animations;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Interfaces.Animations
{
    public interface IPopupAnimation
    {
        void Preparing(View content, PopupPage page);
        void Disposing(View content, PopupPage page);
        Task Appearing(View content, PopupPage page);
        Task Disappearing(View content, PopupPage page);
    }
}

namespace Rg.Plugins.Popup.Animations.Base
{
    public class FadeBackgroundAnimation : IPopupAnimation
    {
        public uint DurationIn { get; set; } = 200;
        public uint DurationOut { get; set; } = 200;
        public Easing EasingIn { get; set; } = Easing.Linear;
        public Easing EasingOut { get; set; } = Easing.Linear;

        public virtual void Preparing(View content, PopupPage page) { }
        public virtual void Disposing(View content, PopupPage page) { }
        /// <summary>
        /// Completes at once and changes nothing; the package's version animates the page's
        /// background colour.
        /// </summary>
        public virtual Task Appearing(View content, PopupPage page) => Task.CompletedTask;
        public virtual Task Disappearing(View content, PopupPage page) => Task.CompletedTask;

        // Distance that puts the content just above the page's top edge.
        protected virtual int GetTopOffset(View content, Page page) => (int)(content.Height + page.Height) / 2;
    }
}

namespace Rg.Plugins.Popup.Pages
{
    public class PopupPage : ContentPage
    {
        public IPopupAnimation Animation { get; set; }

        public event EventHandler BackgroundClicked;

        // Called by the host when the area around the popup is tapped; true keeps the popup open.
        public void SendBackgroundClick()
        {
            BackgroundClicked?.Invoke(this, EventArgs.Empty);
            if (!OnBackgroundClicked())
                PopupNavigation.Instance.RemovePageAsync(this);
        }

        protected virtual bool OnBackgroundClicked() => false;
        protected virtual void OnAppearingAnimationBegin() { }
        protected virtual Task OnAppearingAnimationEndAsync() => Task.CompletedTask;

        internal async Task ShowAsync()
        {
            Animation?.Preparing(Content, this);
            OnAppearingAnimationBegin();
            SendAppearing();
            if (Animation != null) await Animation.Appearing(Content, this);
            await OnAppearingAnimationEndAsync();
        }

        internal async Task HideAsync()
        {
            if (Animation != null) await Animation.Disappearing(Content, this);
            Animation?.Disposing(Content, this);
            SendDisappearing();
        }
    }
}

namespace Rg.Plugins.Popup.Services
{
    public class PopupNavigation
    {
        public static PopupNavigation Instance { get; } = new PopupNavigation();

        readonly List<PopupPage> stack = new List<PopupPage>();
        public IReadOnlyList<PopupPage> PopupStack => stack;

        /// <summary>
        /// The animate flag is ignored here, and a page already on the stack is added again, where
        /// the package throws InvalidOperationException.
        /// </summary>
        public async Task PushAsync(PopupPage page, bool animate = true)
        {
            page.Parent = Application.Current;
            stack.Add(page);
            await page.ShowAsync();
        }

        public Task PopAsync(bool animate = true) =>
            stack.Count == 0 ? Task.CompletedTask : RemovePageAsync(stack[stack.Count - 1], animate);

        public async Task PopAllAsync(bool animate = true)
        {
            while (stack.Count > 0)
                await PopAsync(animate);
        }

        public async Task RemovePageAsync(PopupPage page, bool animate = true)
        {
            if (!stack.Remove(page)) return;
            await page.HideAsync();
            page.Parent = null;
        }
    }
}

namespace Rg.Plugins.Popup.Extensions
{
    public static class NavigationExtension
    {
        public static Task PushPopupAsync(this INavigation navigation, PopupPage page, bool animate = true) =>
            PopupNavigation.Instance.PushAsync(page, animate);
    }
}
