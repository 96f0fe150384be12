// Stand-in for android.widget (Xamarin.Android binding): LinearLayout, TextView, Toast.
using System;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.StandIn;
using Android.Text;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    public enum Orientation
    {
        Horizontal = 0,
        Vertical = 1
    }

    /// <summary>
    /// Drawn, a vertical layout draws its children one below the other; a horizontal one draws
    /// its text views' texts as one line.
    /// </summary>
    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context)
        {
        }

        public Orientation Orientation { get; set; }

        public int DividerPadding { get; set; }

        /// <summary>
        /// A horizontal layout draws only its TextView children, joined into one line, and skips
        /// all others; Android draws every child in either orientation.
        /// </summary>
        public override void Draw(Canvas canvas)
        {
            if (Orientation == Orientation.Vertical)
                foreach (View child in Children)
                    child.Draw(canvas);
            else
                canvas.DrawLine(string.Concat(Children.OfType<TextView>().Select(t => t.Text)));
        }

        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height)
            {
            }
        }
    }

    public class TextView : View
    {
        protected TextView(IntPtr javaReference, JniHandleOwnership transfer) : base(null)
        {
        }

        public TextView(Context context) : base(context)
        {
        }

        public TextView(Context context, IAttributeSet attrs) : base(context)
        {
        }

        public TextView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context)
        {
        }

        public string Text { get; set; }
        public PaintFlags PaintFlags { get; set; }
        public float TextScaleX { get; set; }
        public TextUtils.TruncateAt Ellipsize { get; set; }

        /// <summary>
        /// This and the following text setters do nothing in this stub; Android applies them to the
        /// drawn text.
        /// </summary>
        public void SetTypeface(Typeface tf, TypefaceStyle style)
        {
        }

        public void SetTextSize(ComplexUnitType unit, float size)
        {
        }

        public void SetTextColor(Color color)
        {
        }

        public void SetHorizontallyScrolling(bool whether)
        {
        }

        public void SetSingleLine(bool singleLine)
        {
        }

        public void SetMarqueeRepeatLimit(int marqueeLimit)
        {
        }

        public override void Draw(Canvas canvas)
        {
            canvas.DrawLine(Text);
        }
    }

    public enum ToastLength
    {
        Short = 0,
        Long = 1
    }

    /// <summary>
    /// A shown toast is told to the user (Device.Notices).
    /// </summary>
    public sealed class Toast
    {
        private readonly string _text;

        private Toast(string text)
        {
            _text = text;
        }

        /// <summary>
        /// Context and duration are ignored here.
        /// </summary>
        public static Toast MakeText(Context context, string text, ToastLength duration)
        {
            return new Toast(text);
        }

        public void Show()
        {
            Device.Notices.Enqueue("toast: " + _text);
        }
    }
}
