/*
 * Toolbar item that hides by removing itself from its parent page's ToolbarItems and shows again
 * by adding itself back whenever IsVisible changes.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace ZendeTix.Core.Control
{
    /// <summary>
    /// 可隐藏toobar
    /// </summary>
    public class HideableToolbarItem : ToolbarItem
    {
        public static readonly BindableProperty IsVisibleProperty = BindableProperty.Create(
            "IsVisible",
            typeof(bool),
            typeof(HideableToolbarItem),
            true,
            BindingMode.TwoWay,
            null,
            OnIsVisibleChanged);

        public HideableToolbarItem()
        {
            InitVisibility();
        }

        /// <summary>
        /// During construction Parent is still null and the change callback returns early, so the
        /// current value is applied again after a 100 ms delay, with false as the unused old value.
        /// </summary>
        private async void InitVisibility()
        {
            await Task.Delay(100);
            OnIsVisibleChanged(this, false, IsVisible);
        }

        public bool IsVisible
        {
            get { return (bool)GetValue(IsVisibleProperty); }
            set { SetValue(IsVisibleProperty, value); }
        }

        private static void OnIsVisibleChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            var toolbar = bindable as HideableToolbarItem;
            if (toolbar?.Parent == null)
                return;
            // The parent is cast to ContentPage; the Contains checks stop the item from being
            // added twice or removed when it is absent.
            var list = ((ContentPage)toolbar.Parent).ToolbarItems;
            if ((bool)newvalue && !list.Contains(toolbar))
                list.Add(toolbar);
            else if (!(bool)newvalue && list.Contains(toolbar))
                list.Remove(toolbar);
        }
    }
}
