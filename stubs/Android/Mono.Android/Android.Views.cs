// Stand-in for android.view (Xamarin.Android binding): Window, View and ViewGroup with their layout parameters.
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Graphics;

namespace Android.Views
{
    [Flags]
    public enum SystemUiFlags
    {
        LowProfile = 0x1,
        HideNavigation = 0x2,
        Fullscreen = 0x4,
        ImmersiveSticky = 0x1000
    }

    [Flags]
    public enum StatusBarVisibility
    {
        Visible = 0
    }

    public sealed class Window
    {
        public View DecorView { get; } = new View(Application.Context);
    }

    /// <summary>
    /// Views are not laid out on the device's text screen; drawn they give their text lines.
    /// </summary>
    public class View
    {
        public View(Context context)
        {
            Context = context;
        }

        public Context Context { get; }
        public StatusBarVisibility SystemUiVisibility { get; set; }
        public ViewGroup.LayoutParams LayoutParameters { get; set; }
        public bool HorizontalFadingEdgeEnabled { get; set; }
        public bool FocusableInTouchMode { get; set; }

        /// <summary>
        /// Always false in this stub, whereas Android reports whether the view currently holds
        /// focus.
        /// </summary>
        public virtual bool IsFocused
        {
            get { return false; }
        }

        /// <summary>
        /// Background color, padding, Measure and Layout do nothing in this stub; Android applies
        /// them to the view.
        /// </summary>
        public void SetBackgroundColor(Color color)
        {
        }

        public void SetPadding(int left, int top, int right, int bottom)
        {
        }

        public void Measure(int widthMeasureSpec, int heightMeasureSpec)
        {
        }

        public void Layout(int l, int t, int r, int b)
        {
        }

        public virtual void Draw(Canvas canvas)
        {
        }
    }

    public class ViewGroup : View
    {
        protected readonly List<View> Children = new List<View>();

        public ViewGroup(Context context) : base(context)
        {
        }

        public int ChildCount
        {
            get { return Children.Count; }
        }

        public void AddView(View child)
        {
            Children.Add(child);
        }

        public class LayoutParams
        {
            public const int MatchParent = -1;
            public const int WrapContent = -2;

            /// <summary>
            /// Width and height are discarded here; Android keeps them in the Width and Height
            /// fields.
            /// </summary>
            public LayoutParams(int width, int height)
            {
            }
        }

        public class MarginLayoutParams : LayoutParams
        {
            public MarginLayoutParams(int width, int height) : base(width, height)
            {
            }

            public int BottomMargin { get; set; }
            public int TopMargin { get; set; }
            public int LeftMargin { get; set; }
            public int RightMargin { get; set; }
            public int MarginStart { get; set; }
        }
    }
}
