// Stand-in for Xamarin.Essentials.DeviceDisplay and DisplayInfo (the main display's size).
namespace Xamarin.Essentials
{
    public static class DeviceDisplay
    {
        /// <summary>
        /// Set by the platform head from its display; 0 x 0 until then.
        /// </summary>
        public static DisplayInfo MainDisplayInfo { get; set; }
    }

    public readonly struct DisplayInfo
    {
        public DisplayInfo(double width, double height)
        {
            Width = width;
            Height = height;
        }

        /// <summary>
        /// Width in pixels.
        /// </summary>
        public double Width { get; }

        /// <summary>
        /// Height in pixels.
        /// </summary>
        public double Height { get; }

        public override string ToString()
        {
            return $"Width: {Width}, Height: {Height}";
        }
    }
}
