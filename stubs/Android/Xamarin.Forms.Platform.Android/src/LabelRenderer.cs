// Stand-in for Xamarin.Forms.Platform.Android's LabelRenderer and ElementChangedEventArgs: a label's native TextView.
using System;
using Android.Content;
using Android.Widget;

namespace Xamarin.Forms.Platform.Android
{
    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement)
        {
            OldElement = oldElement;
            NewElement = newElement;
        }

        public TElement OldElement { get; }

        public TElement NewElement { get; }
    }

    /// <summary>
    /// Renders a Label as a TextView. The activity creates one for a label whose type has an
    /// exported renderer when its page is shown (the device's text screen shows labels itself).
    /// </summary>
    public class LabelRenderer : global::Android.Views.ViewGroup
    {
        public LabelRenderer(Context context) : base(context)
        {
        }

        public TextView Control { get; private set; }

        public Label Element { get; private set; }

        public void SetElement(VisualElement element)
        {
            Label oldElement = Element;
            Element = (Label)element;
            OnElementChanged(new ElementChangedEventArgs<Label>(oldElement, Element));
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<Label> e)
        {
            if (e.NewElement != null && Control == null)
                SetNativeControl(new TextView(Context) { Text = e.NewElement.Text });
        }

        protected void SetNativeControl(TextView control)
        {
            Control = control;
        }
    }
}
