[assembly: Xamarin.Forms.ExportRenderer(typeof(pelsalin.MarqueeLabel), typeof(pelsalin.MaqueeTextRenderer))]

namespace pelsalin
{
    using Android.Content;
    using Android.Graphics;
    using Android.Runtime;
    using Android.Text;
    using Android.Util;
    using Android.Widget;
    using System;
    using Xamarin.Forms;
    using Xamarin.Forms.Platform.Android;
    using Color = Android.Graphics.Color;

    /// <summary>
    /// Marquee labelrenderer
    /// </summary>
    public class MaqueeTextRenderer : LabelRenderer
    {
        private Context context;

        /// <summary>
        /// Initial the context
        /// </summary>
        /// <param name="context">The context parameter.</param>
        public MaqueeTextRenderer(Context context) : base(context)
        {
            this.context = context;
        }

        /// <summary>
        /// Applies the attribute to android native textview.
        /// </summary>
        /// <param name="e">The e parameter.</param>
        protected override void OnElementChanged(ElementChangedEventArgs<Label> e)
        {
            base.OnElementChanged(e);

            // The native TextView is replaced only once a control exists; e.NewElement is read
            // without a null check, so this assumes a new element is attached.
            if (this.Control != null)
            {
                // This will scroll the text in control forever.
                var tv = new MaqueeTextView(this.context)
                {
                    HorizontalFadingEdgeEnabled = true,
                    Text = e.NewElement.Text,

                    // Must set 'SetHorizontallyScrolling' to TRUE and FocusableInTouchMode to TRUE
                    FocusableInTouchMode = true,
                };

                // Horizontal scrolling, single line and marquee ellipsizing together are what let
                // Android run the marquee; without any one the text wraps or is cut off.
                tv.SetHorizontallyScrolling(true);
                tv.SetSingleLine(true);
                // A repeat limit of -1 makes the marquee repeat without end.
                tv.SetMarqueeRepeatLimit(-1);
                tv.Ellipsize = TextUtils.TruncateAt.Marquee;
                tv.SetTextColor(Color.White);

                // The new view replaces the default control, so later label property changes are
                // not copied onto it by this code.
                this.SetNativeControl(tv);
            }
        }
    }

    /// <summary>
    /// MaqueeTextView class
    /// </summary>
    public class MaqueeTextView : TextView
    {
        /// <summary>
        /// This JNI constructor lets the runtime wrap an existing Java instance of this view.
        /// </summary>
        protected MaqueeTextView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public MaqueeTextView(Context context) : base(context)
        {
        }

        public MaqueeTextView(Context context, IAttributeSet attribute) : base(context, attribute)
        {
        }

        public MaqueeTextView(Context context, IAttributeSet attribute, int style) : base(context, attribute, style)
        {
        }

        // This flag determine whether or not view is moving.
        // Must override this function to return TRUE.
        public override bool IsFocused => true;
    }
}
