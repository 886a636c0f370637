/*
 * Renderer for HomeTabbedPage built on the AppCompat tabbed renderer. After the base renderer
 * builds its views, it finds the bottom navigation bar and turns off both menu and item shifting
 * through SetShiftMode.
 */
using System;
using Android.Content;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using ZendeTix.Shared.Droid.Renderer;
using Xamarin.Forms.Platform.Android.AppCompat;
using Android.Support.Design.Widget;
using Android.Support.V4.View;
using Android.Support.Design.Internal;
using Android.Widget;
using Android.Runtime;
using Android.Content.Res;
using Android.Graphics.Drawables;

[assembly: ExportRenderer(typeof(ZendeTix.Shared.Page.HomeTabbedPage), typeof(HomeTabbedPageRenderer))]

namespace ZendeTix.Shared.Droid.Renderer
{
    public class HomeTabbedPageRenderer : Xamarin.Forms.Platform.Android.AppCompat.TabbedPageRenderer
    {
        public HomeTabbedPageRenderer(Context context) : base(context)
        {

        }
        protected override void OnElementChanged(ElementChangedEventArgs<TabbedPage> e)
        {
            base.OnElementChanged(e);

            var activity = this.Context as FormsAppCompatActivity;
            if (e.NewElement != null)
            {
                try
                {
                    // The lookup assumes child 0 is a RelativeLayout whose child 1 is the bottom
                    // bar. If child 0 is not a RelativeLayout, nothing is changed.
                    var tabLayout = this.GetChildAt(0) as Android.Widget.RelativeLayout;
                    if (tabLayout != null)
                    {
                        // JavaCast converts the Java view reference to the BottomNavigationView
                        // binding type so the extension method can run on it.
                        var bottomnav = tabLayout.GetChildAt(1).JavaCast<BottomNavigationView>();

                        bottomnav.SetShiftMode(false, false);
                    }
                   
                }
                catch (Exception)
                {
                
                }
               

            }

         
        }
    }
}
