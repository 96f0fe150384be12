// Stand-in for android.content.res (Xamarin.Android binding): the resources' configuration (screen layout).
using System;

namespace Android.Content.Res
{
    [Flags]
    public enum ScreenLayout
    {
        SizeNormal = 0x02,
        SizeMask = 0x0F
    }

    public sealed class Configuration
    {
        /// <summary>
        /// The simulated phone has a normal-sized screen.
        /// </summary>
        public ScreenLayout ScreenLayout
        {
            get { return ScreenLayout.SizeNormal; }
        }
    }

    public sealed class Resources
    {
        public Configuration Configuration { get; } = new Configuration();
    }
}
