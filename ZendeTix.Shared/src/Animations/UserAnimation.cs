/*
 * Shows and hides a popup by letting the base class fade the background while the content slides
 * between a top offset and its resting vertical position. Preparing hides the page and records the
 * resting TranslationY in _defaultTranslationY. Appearing moves the content to the offset, shows
 * the page and slides it back. Disappearing records the current position and slides out to the
 * offset. Disposing shows the page again and puts the content back at the recorded position.
 */
using System;
using Xamarin.Forms;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Animations.Base;
using System.Collections.Generic;
using Rg.Plugins.Popup.Pages;

namespace ZendeTix.Shared.Animations
{
    public class UserAnimation : FadeBackgroundAnimation
    {
        double _defaultTranslationY;

        public UserAnimation()
        {
            // TranslateTo takes its length in milliseconds, so each slide lasts 10 ms.
            DurationIn = DurationOut = 10;
            EasingIn = Easing.CubicOut;
            EasingOut = Easing.CubicIn;
        }

        public override void Preparing(View content, PopupPage page)
        {
            base.Preparing(content, page);
            // The page stays hidden until Appearing has moved the content to the offset, so it is
            // never drawn at its resting place first.
            page.IsVisible = false;
            if(content==null){
                return;
            }
            // With null content the previous resting value is kept, since the field is only
            // overwritten here and in Disappearing.
            _defaultTranslationY = content.TranslationY;
        }

        public override void Disposing(View content, PopupPage page)
        {
            base.Disposing(content, page);
            page.IsVisible = true;

            if (content == null)
            {
                return;
            }

            // Disappearing leaves the content at the offset, so without this reset the next
            // Preparing would record the offset as the resting position.
            content.TranslationY = _defaultTranslationY;

           
        }

        public async override Task Appearing(View content, PopupPage page)
        {
            var list = new List<Task>();

            list.Add(base.Appearing(content, page));

            if(content!=null){
                var topOffset = GetTopOffset(content, page);
                // The content jumps to the offset first, so the slide below starts there and ends
                // at the recorded resting position.
                content.TranslationY = topOffset;

                list.Add(content.TranslateTo(content.TranslationX, _defaultTranslationY, DurationIn, EasingIn));
            }

            page.IsVisible = true;
            // Completes only when both the background fade and the slide have finished.
            await Task.WhenAll(list);
        }

        public async override Task Disappearing(View content, PopupPage page)
        {
            var list = new List<Task>();

            list.Add(base.Disappearing(content, page));

            if (content != null)
            {
               
                // The position is read again here, so a change made while the popup was open is
                // what Disposing restores.
                _defaultTranslationY = content.TranslationY;
                var topOffset = GetTopOffset(content, page);

                list.Add(content.TranslateTo(content.TranslationX, topOffset, DurationOut, EasingOut));
            }
            await Task.WhenAll(list);
        }
    }
}
