/*
 * Lets the app switch among launcher activity aliases so that a different icon and splash image
 * take effect. The constructor scans the package's activities whose names start with the base
 * class name. It collects each name's numeric suffix as an available alias id, with 0 always
 * present, and takes the first enabled match as active. SwitchCustomization only records a pending
 * id and raises an event. EnableComponentIfPending later disables the old alias component and
 * enables the pending one, and MainActivity calls it from CloseApplication. Until then
 * ActiveCustomizationId already reports the pending id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using daldelor;
using Java.IO;
using Java.Security;
using Calletia.Aux;
using Xamarin.Forms;
using Application = Android.App.Application;

namespace pelsalin
{
    public class AppCustomizationService : IAppCustomizationService
    {
        /// <summary>
        /// Base class name of the launcher activity; alias class names have the form base or
        /// base_N, with N the alias id.
        /// </summary>
        const string TARGETACTIVITY = "profi.MainActivity";

        private readonly List<int> _availableAliases;
        /// <summary>
        /// Id of the alias currently enabled in the package manager; 0 stands for the base activity
        /// itself.
        /// </summary>
        private int _activeAlias = 0;
        /// <summary>
        /// Id chosen by SwitchCustomization but not yet applied to the components; null when
        /// nothing is pending.
        /// </summary>
        private int? _pendingAlias = null;

        /// <summary>
        /// The pending id wins over the active one, so the file names below follow a switch at
        /// once, e.g. pending 3 gives icon_3.png and splash_3.png.
        /// </summary>
        public int ActiveCustomizationId => _pendingAlias ?? _activeAlias;
        public string CustomizedIconFile => $"icon_{ActiveCustomizationId}.png";
        public string CustomizedSplashFile => $"splash_{ActiveCustomizationId}.png";


        public AppCustomizationService()
        {
            _availableAliases = new List<int> { 0 };  // default always available

            ReadAvailableAliases();
        }

        private void ReadAvailableAliases()
        {
            string calledBy = "AppCustomizationService.ReadAvailableAliases()";

            // This pass includes disabled components, so every declared alias is listed even when
            // it is not enabled. Names that yield 0 are not added again, because 0 is already in
            // the list.
            foreach (ActivityInfo activityInfo in Application.Context.PackageManager.GetPackageInfo(Application.Context.PackageName, PackageInfoFlags.Activities | PackageInfoFlags.MatchDisabledComponents).Activities)
            {
                if (activityInfo.Name.StartsWith(TARGETACTIVITY))
                {
                    Log.OnLog(daldelor.Logging.LogLevel.Info, $"{activityInfo.Name} TargetActivity={activityInfo.TargetActivity}", calledBy);

                    int aliasId = getAliasIdFromClassName(activityInfo.Name);
                    if (aliasId != 0)
                        _availableAliases.Add(aliasId);
                }
            }

            // Without MatchDisabledComponents only enabled activities are returned, and the first
            // one matching the prefix is taken as active. If none matches, _activeAlias stays 0.
            foreach (ActivityInfo activityInfo in Application.Context.PackageManager.GetPackageInfo(Application.Context.PackageName, PackageInfoFlags.Activities).Activities)
            {
                if (activityInfo.Name.StartsWith(TARGETACTIVITY))
                {
                    int aliasId = getAliasIdFromClassName(activityInfo.Name);
                    _activeAlias = aliasId;
                    break;
                }
            }
        }

        public void SwitchCustomization(int customizationId)
        {
            string calledBy = "AppCustomizationService.SwitchCustomization()";

            if (!_availableAliases.Contains(customizationId))
            {
                Log.OnLog(daldelor.Logging.LogLevel.Warning, $"can not switch to {customizationId}", calledBy);
                return;  // can not switch to not available customization
            }

            if (ActiveCustomizationId == customizationId)
                return;  // nothing to switch - target customization already active

            Log.OnLog(daldelor.Logging.LogLevel.Critical, $"switch to {customizationId}", calledBy);

            // Components are not touched here; the switch reaches the launcher only when
            // EnableComponentIfPending runs.
            _pendingAlias = customizationId;

            // Subscribers receive this service as the event payload and can read the new
            // ActiveCustomizationId from it.
            DependencyService.Resolve<EventBroker>().Raise<IAppCustomizationService>(this, this);
        }

        internal void EnableComponentIfPending()
        {
            string calledBy = "AppCustomizationService.EnableComponentIfPending()";

            // With nothing pending, candidateAlias equals the active id and no component changes.
            // In both cases the pending value is cleared at the end.
            int candidateAlias = _pendingAlias ?? _activeAlias;
            if(candidateAlias != _activeAlias)
            {
                ComponentName currentAlias = new ComponentName(Application.Context.PackageName, getClassNameForAliasId(_activeAlias));
                ComponentName pendingAlias = new ComponentName(Application.Context.PackageName, getClassNameForAliasId(candidateAlias));

                Log.OnLog(daldelor.Logging.LogLevel.Critical, $"disable {currentAlias.ClassName}, enable {pendingAlias.ClassName}", calledBy);

                // DontKillApp asks the package manager not to kill the running app on these state
                // changes.
                Application.Context.PackageManager.SetComponentEnabledSetting(currentAlias, ComponentEnabledState.Disabled, ComponentEnableOption.DontKillApp);
                Application.Context.PackageManager.SetComponentEnabledSetting(pendingAlias, ComponentEnabledState.Enabled, ComponentEnableOption.DontKillApp);
                _activeAlias = candidateAlias;
            }
            _pendingAlias = null;
        }

        private int getAliasIdFromClassName(string name)
        {
            int aliasId;
            // The base name and every underscore are removed before parsing, e.g.
            // profi.MainActivity_3 leaves 3 and returns 3. The base name alone leaves nothing to
            // parse and returns 0.
            if (int.TryParse(name.Replace(TARGETACTIVITY, string.Empty).Replace("_", string.Empty), out aliasId))
            {
                return aliasId;
            }
            return 0;
        }

        private string getClassNameForAliasId(int aliasId)
        {
            // Inverse of getAliasIdFromClassName: 0 maps to the base name, and e.g. 3 maps to
            // profi.MainActivity_3.
            if (aliasId == 0)
                return TARGETACTIVITY;

            return $"{TARGETACTIVITY}_{aliasId}";
        }
    }
}
