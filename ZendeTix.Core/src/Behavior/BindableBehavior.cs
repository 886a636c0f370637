using System;
using Xamarin.Forms;

namespace ZendeTix.Core.Behavior
{
    /// <summary>
    /// Bindable behavior.
    /// </summary>
    public class BindableBehavior<T> : Behavior<T> where T : BindableObject
    {

        /// <summary>
        /// Gets the associated object.
        /// </summary>
        /// <value>The associated object.</value>
        public T AssociatedObject { 
            get;
            private set;
        }

        /// <summary>
        /// Raises the attached to event.
        /// </summary>
        /// <param name="visualElement">Visual element.</param>
        protected override void OnAttachedTo(T visualElement)
        {
            base.OnAttachedTo(visualElement);

            AssociatedObject = visualElement;

            // With no context yet, the behavior waits for BindingContextChanged to pick it up.
            if (visualElement.BindingContext != null)
            {
                BindingContext = visualElement.BindingContext;
            }

            visualElement.BindingContextChanged += OnBindingContextChanged;
        }

        /// <summary>
        /// Raises the binding context changed event.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">E.</param>
        void OnBindingContextChanged(object sender, EventArgs e)
        {
            OnBindingContextChanged();
        }

        /// <summary>
        /// Raises the detaching from event.
        /// </summary>
        /// <param name="view">View.</param>
        protected override void OnDetachingFrom(T view)
        {
            // Unhooking here lets the behavior be detached without keeping a handler on the
            // element.
            view.BindingContextChanged -= OnBindingContextChanged;
        }

        /// <summary>
        /// Raises the binding context changed event.
        /// </summary>
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            BindingContext = AssociatedObject.BindingContext;
        }
    }
}
