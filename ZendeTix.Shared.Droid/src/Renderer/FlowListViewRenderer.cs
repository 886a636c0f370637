/*
 * Renderer for the third-party FlowListView. It hides the vertical scrollbar and sets the colour
 * of the pull-to-refresh spinner on the SwipeRefreshLayout that holds the native list.
 */
using Android.Content;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using ZendeTix.Shared.Droid.Renderer;
using Android.Support.V4.Internal.View;
using Android.Support.V4.Widget;
using Android.Graphics;

[assembly: ExportRenderer(typeof(DLToolkit.Forms.Controls.FlowListView), typeof(FlowListViewRenderer))]

namespace ZendeTix.Shared.Droid.Renderer
{
    public class FlowListViewRenderer : ListViewRenderer
    {
        public FlowListViewRenderer(Context context) : base(context)
        {

        }
        protected override void OnElementChanged(ElementChangedEventArgs<ListView> e)
        {
            base.OnElementChanged(e);
            if (e.NewElement != null)
            {
                Control.VerticalScrollBarEnabled = false;
                // The cast assumes the native list's parent is a SwipeRefreshLayout. A different
                // parent type throws InvalidCastException, and a missing parent skips the colour
                // change.
                var refreshLayout = (SwipeRefreshLayout)Control.Parent;
                if (refreshLayout != null)
                {
                    // The spinner uses the single colour given by this hex value.
                    refreshLayout.SetColorSchemeColors(Android.Graphics.Color.ParseColor("#02c158"));
                }
            }
        }


    }
}
