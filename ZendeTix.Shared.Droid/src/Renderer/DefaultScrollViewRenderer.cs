/*
 * Renderer for DefaultScrollView that keeps a typed reference to its element and tracks whether a
 * drag is in progress. OnTouchEvent sets IsStart on the first Move and clears it on Up. Every
 * event is still handed to the base class, so scrolling behaves as in the stock renderer.
 */
using System;
using System.ComponentModel;
using Android.Content;
using Android.Views;
using ZendeTix.Shared;
using ZendeTix.Core.Control;
using ZendeTix.Shared.Droid.Renderer;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(ZendeTix.Core.Control.DefaultScrollView), typeof(DefaultScrollViewRenderer))]

namespace ZendeTix.Shared.Droid.Renderer
{
    public class DefaultScrollViewRenderer : ScrollViewRenderer
    {
        private DefaultScrollView scrollView;
        private bool IsStart = false;

        protected override void OnElementChanged(VisualElementChangedEventArgs e)
        {
            base.OnElementChanged(e);

            // Work is done only when there is no old element and a current element exists. The
            // subscription and the typed reference are therefore set once, when the first element
            // is attached.
            if (e.OldElement != null || Element == null)
            {
                return;
            }

            if (e.OldElement != null)
            {
                e.OldElement.PropertyChanged -= OnElementPropertyChanged;
            }

            e.NewElement.PropertyChanged += OnElementPropertyChanged;
            scrollView = e.NewElement as DefaultScrollView;
        }

        protected void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {

        }

        public override bool OnTouchEvent(MotionEvent ev)
        {
            Console.WriteLine(" Action = " + ev.Action);
            switch (ev.Action)
            {
                case MotionEventActions.Up:
                    {
                        Console.WriteLine("up");
                        IsStart = false;
                        break;
                    }
                // PointerDown is raised only for a second or later finger; the first finger's
                // press arrives as Down, which falls through the switch untouched.
                case MotionEventActions.PointerDown:
                    {
                        Console.WriteLine("down");
                        break;
                    }

                case MotionEventActions.Move:
                    {
                        Console.WriteLine("Move");
                        if (!IsStart)
                            IsStart = true;
                        break;
                    }
            }
            // The base call keeps native scrolling, and its return value decides whether the event
            // counts as consumed.
            return base.OnTouchEvent(ev);
        }
    }
}
