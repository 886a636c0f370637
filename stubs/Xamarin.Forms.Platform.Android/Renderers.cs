// Stand-in for Xamarin.Forms.Platform.Android (the Forms Android platform; Android cannot run
// here): the renderer and effect base classes, with only the members the app's renderers use.
// A renderer is a view group holding the native control; SetElement sets Element, creates the
// control where Forms would (in OnElementChanged), raises OnElementChanged, then attaches the
// element's effects (Element.EffectControlProvider = renderer, so Forms calls RegisterEffect).
// EntryRenderer keeps Entry.Text and the EditText's text in step both ways.
using System;
using System.ComponentModel;
using Android.Content;
using Android.Support.Design.Internal;
using Android.Support.Design.Widget;
using Android.Support.V4.Widget;
using Android.Text;
using AListView = Android.Widget.ListView;
using AView = Android.Views.View;
using AViewGroup = Android.Views.ViewGroup;
using AFrameLayout = Android.Widget.FrameLayout;
using ARelativeLayout = Android.Widget.RelativeLayout;
using AEditText = Android.Widget.EditText;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    public interface IVisualElementRenderer : IRegisterable
    {
        VisualElement Element { get; }
        AView View { get; }
        void SetElement(VisualElement element);
    }

    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement) { OldElement = oldElement; NewElement = newElement; }
        public TElement OldElement { get; }
        public TElement NewElement { get; }
    }

    public class VisualElementChangedEventArgs : ElementChangedEventArgs<VisualElement>
    {
        public VisualElementChangedEventArgs(VisualElement oldElement, VisualElement newElement) : base(oldElement, newElement) { }
    }

    /// <summary>An effect on Android: Container is the renderer, Control its native control.</summary>
    public abstract class PlatformEffect : PlatformEffect<AViewGroup, AView>
    {
        internal static void Register(Effect effect, AViewGroup container, AView control)
        {
            if (effect is PlatformEffect platformEffect)
            {
                platformEffect.SetContainer(container);
                platformEffect.SetControl(control);
            }
        }
    }

    public abstract class VisualElementRenderer<TElement> : AViewGroup, IVisualElementRenderer, IEffectControlProvider where TElement : VisualElement
    {
        protected VisualElementRenderer(Context context) : base(context) { }

        public TElement Element { get; private set; }
        VisualElement IVisualElementRenderer.Element => Element;
        AView IVisualElementRenderer.View => this;

        public event EventHandler<ElementChangedEventArgs<TElement>> ElementChanged;

        void IVisualElementRenderer.SetElement(VisualElement element) => SetElement((TElement)element);

        public void SetElement(TElement element)
        {
            var old = Element;
            if (old != null)
                old.PropertyChanged -= OnElementPropertyChanged;
            Element = element;
            if (element != null)
                element.PropertyChanged += OnElementPropertyChanged;
            OnElementChanged(new ElementChangedEventArgs<TElement>(old, element));
            // The old element keeps this renderer as its EffectControlProvider, whereas Forms
            // clears that link when the element is replaced.
            if (element != null)
                ((IElementController)element).EffectControlProvider = this;
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<TElement> e) => ElementChanged?.Invoke(this, e);
        protected virtual void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e) { }

        internal virtual AView EffectControl => this;
        void IEffectControlProvider.RegisterEffect(Effect effect) => PlatformEffect.Register(effect, this, EffectControl);
    }

    public abstract class ViewRenderer<TView, TNativeView> : VisualElementRenderer<TView> where TView : View where TNativeView : AView
    {
        protected ViewRenderer(Context context) : base(context) { }

        public TNativeView Control { get; private set; }

        protected void SetNativeControl(TNativeView control)
        {
            Control = control;
            if (control.Parent == null)
                AddView(control);
        }

        internal override AView EffectControl => Control;
    }

    public class FormsEditText : AEditText
    {
        public FormsEditText(Context context) : base(context) { }
    }

    public class EntryRenderer : ViewRenderer<Entry, FormsEditText>
    {
        public EntryRenderer(Context context) : base(context) { }

        [Obsolete("This constructor is obsolete as of version 2.5. Please use EntryRenderer(Context) instead.")]
        public EntryRenderer() : base(Forms.Context) { }

        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            if (e.NewElement != null)
            {
                if (Control == null)
                {
                    var editText = new FormsEditText(Context);
                    SetNativeControl(editText);
                    editText.AddTextChangedListener(new TextToElement(this));
                }
                // Only Text is copied to the EditText; the Forms renderer also applies the
                // placeholder, colors, font, keyboard and other Entry properties.
                Control.Text = e.NewElement.Text;
            }
            base.OnElementChanged(e);
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (e.PropertyName == Entry.TextProperty.PropertyName && Control != null && Control.Text != (Element.Text ?? ""))
                Control.Text = Element.Text;
        }

        /// <summary>Text changed in the EditText (typed, or cleared by a listener) goes back to Entry.Text.</summary>
        sealed class TextToElement : Java.Lang.Object, ITextWatcher
        {
            readonly EntryRenderer renderer;
            public TextToElement(EntryRenderer renderer) { this.renderer = renderer; }
            public void BeforeTextChanged(Java.Lang.ICharSequence s, int start, int count, int after) { }
            public void AfterTextChanged(IEditable s) { }
            public void OnTextChanged(Java.Lang.ICharSequence s, int start, int before, int count)
            {
                var entry = renderer.Element;
                var text = s.ToString();
                if (entry != null && (entry.Text ?? "") != text)
                    ((IElementController)entry).SetValueFromRenderer(Entry.TextProperty, text);
            }
        }
    }

    /// <summary>The native list sits in a SwipeRefreshLayout (pull to refresh), as on Android.</summary>
    public class ListViewRenderer : ViewRenderer<ListView, AListView>
    {
        public ListViewRenderer(Context context) : base(context) { }

        protected override void OnElementChanged(ElementChangedEventArgs<ListView> e)
        {
            if (e.NewElement != null && Control == null)
            {
                var refresh = new SwipeRefreshLayout(Context);
                var list = new AListView(Context);
                refresh.AddView(list);
                AddView(refresh);
                // No adapter is set, so the list never shows ItemsSource rows or headers, and the
                // SwipeRefreshLayout is not tied to IsPullToRefreshEnabled or the refresh command
                // as it is in Forms.
                SetNativeControl(list);
            }
            base.OnElementChanged(e);
        }
    }

    /// <summary>
    /// This is a plain view group, so the ScrollView's content is neither rendered nor scrolled as
    /// it is in Forms.
    /// </summary>
    public class ScrollViewRenderer : AViewGroup, IVisualElementRenderer, IEffectControlProvider
    {
        public ScrollViewRenderer(Context context) : base(context) { }

        [Obsolete("This constructor is obsolete as of version 2.5. Please use ScrollViewRenderer(Context) instead.")]
        public ScrollViewRenderer() : base(Forms.Context) { }

        public VisualElement Element { get; private set; }
        AView IVisualElementRenderer.View => this;

        public event EventHandler<VisualElementChangedEventArgs> ElementChanged;

        public void SetElement(VisualElement element)
        {
            var old = Element;
            Element = element;
            OnElementChanged(new VisualElementChangedEventArgs(old, element));
            if (element != null)
                ((IElementController)element).EffectControlProvider = this;
        }

        protected virtual void OnElementChanged(VisualElementChangedEventArgs e) => ElementChanged?.Invoke(this, e);

        void IEffectControlProvider.RegisterEffect(Effect effect) => PlatformEffect.Register(effect, this, this);
    }
}

namespace Xamarin.Forms.Platform.Android.AppCompat
{
    /// <summary>
    /// Tabs at the bottom, laid out as AppCompat does: a RelativeLayout holding the page area and
    /// a BottomNavigationView whose menu view has one item per tab (checked = current tab).
    /// </summary>
    public class TabbedPageRenderer : VisualElementRenderer<TabbedPage>
    {
        BottomNavigationMenuView menu;

        public TabbedPageRenderer(Context context) : base(context) { }

        protected override void OnElementChanged(ElementChangedEventArgs<TabbedPage> e)
        {
            if (e.NewElement != null && menu == null)
            {
                var layout = new ARelativeLayout(Context);
                // This page area stays empty because no renderer is made for any child page,
                // unlike Forms, which shows the current page here.
                layout.AddView(new AFrameLayout(Context));
                var bar = new BottomNavigationView(Context);
                menu = new BottomNavigationMenuView(Context);
                bar.AddView(menu);
                layout.AddView(bar);
                AddView(layout);
                foreach (var page in e.NewElement.Children)
                {
                    // Items get no title or icon, and tapping one does not change CurrentPage as
                    // it does in Forms; only CurrentPage changes made elsewhere reach the menu.
                    var item = new BottomNavigationItemView(Context);
                    item.SetChecked(page == e.NewElement.CurrentPage);
                    menu.AddView(item);
                }
            }
            base.OnElementChanged(e);
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (e.PropertyName == nameof(TabbedPage.CurrentPage) && menu != null)
                for (var i = 0; i < menu.ChildCount && i < Element.Children.Count; i++)
                    ((BottomNavigationItemView)menu.GetChildAt(i)).SetChecked(Element.Children[i] == Element.CurrentPage);
        }
    }
}
