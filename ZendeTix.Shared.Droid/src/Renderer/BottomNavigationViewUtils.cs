/*
 * Turns the shifting animation of a support-library BottomNavigationView on or off. It writes the
 * private mShiftingMode field of the menu view through Java reflection. It then sets shifting mode
 * on each item and asks the menu view to lay itself out again.
 */
using System;
using Android.Graphics;
using Android.Support.Design.Widget;
using Android.Support.Design.Internal;
using Android.Support.V4.View;
using Android.Support.V4.Widget;
using Android.Views;
using Android.Widget;
using Java.Lang.Reflect;

namespace ZendeTix.Shared.Droid.Renderer
{
    public static class BottomNavigationViewUtils
    {
        /// <summary>
        ///  设置图标与文字显示模式
        /// </summary>
        /// <param name="bottomNavigationView"></param>
        /// <param name="enableShiftMode"></param>
        /// <param name="enableItemShiftMode"></param>
        public static void SetShiftMode(this BottomNavigationView bottomNavigationView, bool enableShiftMode, bool enableItemShiftMode)
        {
            try
            {
                // Only the first child is inspected. If it is not a BottomNavigationMenuView,
                // nothing is changed.
                var viewGroup = bottomNavigationView.GetChildAt(0) as BottomNavigationMenuView;
                if (viewGroup == null)
                    return;
                var field = viewGroup.Class.GetDeclaredField("mShiftingMode");
                // The field is private, so it must be made accessible before the write.
                // Accessibility is turned off again afterwards.
                field.Accessible = true;
                field.SetBoolean(viewGroup, enableShiftMode);
                field.Accessible = false;
                field.Dispose();
                for (var i = 0; i < viewGroup.ChildCount; i++)
                {
                    if (viewGroup.GetChildAt(i) is BottomNavigationItemView item)
                    {
                        item.SetShiftingMode(enableItemShiftMode);
                        // Re-applying each item's checked state makes the item refresh its look
                        // under the new shifting mode.
                        item.SetChecked(item.ItemData.IsChecked);
                    }
                }
                // UpdateMenuView re-reads the menu so the new mode takes effect in the layout.
                viewGroup.UpdateMenuView();
            }
            catch (Exception)
            {
            }
        }
    }
}
