/*
 * Keeps a behavior's BindingContext in step with the element it is attached to, so bindings set on
 * the behavior use the element's data.
 */
using Xamarin.Forms;

namespace _TALLEMEX.UI.Behaviors.Base
{
    public class BindableBehavior<T> : Behavior<T> where T : BindableObject
    {
        public T AssociatedObject { get; private set; }


        protected override void OnAttachedTo(T visualElement)
        {
            base.OnAttachedTo(visualElement);
            // Stored so the context-changed override can read the element's current
            // BindingContext.
            AssociatedObject = visualElement;
            if (visualElement.BindingContext != null)
                BindingContext = visualElement.BindingContext;
            visualElement.BindingContextChanged += OnBindingContextChanged;
        }
        /// <summary>
        /// Forwards the element's event to the override, which copies the new context.
        /// </summary>
        void OnBindingContextChanged(object sender, System.EventArgs e)
        {
            OnBindingContextChanged();
        }
        protected override void OnDetachingFrom(T view)
        {
            view.BindingContextChanged -= OnBindingContextChanged;
        }
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            BindingContext = AssociatedObject.BindingContext;
        }
    }
}
