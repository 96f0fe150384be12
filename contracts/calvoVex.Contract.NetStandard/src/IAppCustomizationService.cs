namespace pelsalin
{
    /// <summary>
    /// The customization (icon and splash image) the app shows.
    /// </summary>
    public interface IAppCustomizationService
    {
        int ActiveCustomizationId { get; }
        string CustomizedIconFile { get; }
        string CustomizedSplashFile { get; }
        void SwitchCustomization(int customizationId);
    }
}
