using System;
using System.Collections.Generic;

namespace pelsalin
{
    /// <summary>
    /// What the Android head (MainActivity) does for the app.
    /// </summary>
    public interface IPlatformHelper
    {
        bool CanControlNfc { get; }
        string AppDataDirectory { get; }
        void ActivateNfc();
        void DeactivateNfc();
        void NfcSettings();
        /// <summary>
        /// Calls continueAction with the permissions still refused (empty when all are granted).
        /// </summary>
        void RequestedPermissions(Action<List<string>> continueAction);
        bool UninstalledPackagesExist();
        void InstallPackage();
        /// <summary>
        /// Opens the QR scanner; a read text is raised on the EventBroker as a string.
        /// </summary>
        void Scan();
        void CloseApplication();
    }
}
