// Stand-in for the Android Support Library 27 bindings (Xamarin.Android.Support.Design, .v4, .v7)
// (Android cannot run here): only the members this app calls. BottomNavigationMenuView keeps its
// shifting flag in a private field "mShiftingMode", which the app sets by reflection.
using Android.Content;
using Android.Views;
using Android.Widget;

namespace Android.Support.Design.Widget
{
    public class BottomNavigationView : FrameLayout
    {
        public BottomNavigationView(Context context) : base(context) { }
    }
}

namespace Android.Support.Design.Internal
{
    public class BottomNavigationMenuView : ViewGroup
    {
        bool mShiftingMode = true;
        public BottomNavigationMenuView(Context context) : base(context) { }
        public bool IsShifting => mShiftingMode;
        public void UpdateMenuView() { }
    }

    public class BottomNavigationItemView : FrameLayout
    {
        public BottomNavigationItemView(Context context) : base(context) { ItemData = new Android.Support.V7.View.Menu.MenuItemImpl(); }
        public bool IsShifting { get; private set; } = true;
        public void SetShiftingMode(bool enabled) { IsShifting = enabled; }
        public void SetChecked(bool @checked) { ItemData.IsChecked = @checked; }
        public Android.Support.V7.View.Menu.MenuItemImpl ItemData { get; }
    }
}

namespace Android.Support.V7.View.Menu
{
    public class MenuItemImpl : Java.Lang.Object
    {
        public bool IsChecked { get; set; }
    }
}

namespace Android.Support.V4.Widget
{
    public class SwipeRefreshLayout : ViewGroup
    {
        public SwipeRefreshLayout(Context context) : base(context) { }
        public int[] ColorSchemeColors { get; private set; } = new int[0];
        public void SetColorSchemeColors(params int[] colors) { ColorSchemeColors = colors; }
    }
}

namespace Android.Support.V4.View
{
    /// <summary>Placeholder: the app only imports this namespace.</summary>
    public static class ViewCompat { }
}

namespace Android.Support.V4.Internal.View
{
    /// <summary>Placeholder: the app only imports this namespace.</summary>
    public interface ISupportMenu { }
}
