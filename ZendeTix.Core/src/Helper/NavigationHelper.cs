/*
 * All three methods share one static flag. A push requested while another is still being awaited
 * returns at once without navigating, so a double tap opens a page only once. The finally block
 * clears the flag even when the push throws.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Extensions;

namespace ZendeTix.Core.Helper
{
    public static class NavigationHelper
    {
        private static bool navigating = false;

        public async static Task PushAsync(INavigation navigation, Xamarin.Forms.Page page, bool animate = false)
        {
            if (navigating) return;

            navigating = true;
            try { await navigation.PushAsync(page, animate); }
            finally { navigating = false; }
        }

        public async static Task PushPopupAsync(INavigation navigation, PopupPage page, bool animate = false)
        {
            if (navigating) return;

            navigating = true;
            try { await navigation.PushPopupAsync(page, animate); }
            finally { navigating = false; }
        }

		public async static Task PushModalAsync(INavigation navigation, Xamarin.Forms.Page page, bool animate = false)
		{
			if (navigating) return;

			navigating = true;
			try { await navigation.PushModalAsync(page, animate); }
			finally { navigating = false; }
		}
    }
}
