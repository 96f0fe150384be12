using System.Reflection;

namespace pelsalin
{
    /// <summary>
    /// The app's version; a pre-release informational version ("1.2.0-beta1") marks a beta.
    /// </summary>
    public class VersionsInfo
    {
        public VersionsInfo(Assembly assembly)
        {
            Version = assembly.GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion ?? assembly.GetName().Version.ToString();
            // Build metadata after '+' is no pre-release label.
            IsBeta = Version.Split('+')[0].Contains('-');
        }

        public string Version { get; }

        public bool IsBeta { get; }

        public string BetaWarning => IsBeta ? string.Format(Properties.Resources.txt_BetaWarning, Version) : string.Empty;
    }
}
