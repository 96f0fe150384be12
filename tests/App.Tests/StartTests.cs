/*
 * Checks the start sequence: the permission request on a fresh phone, the route to InitialSettings
 * once permissions are granted, and the close after a refusal. After a grant it also checks the
 * log file, the hardware drivers registered in HAL, and the device type.
 */
using System.IO;
using System.Linq;
using daldelor.HAL;
using Xunit;

namespace App.Tests
{
    public class StartTests
    {
        [Fact]
        public void StartGoesThroughStartUpToInitialSettingsOnceThePermissionsAreGranted()
        {
            using var phone = new StartedPhone();
            Assert.StartsWith("== RootPage", phone.Screen);
            Assert.Contains("permission request: android.permission.CAMERA", phone.Screen);

            string screen = phone.Do("grant");

            // StartUp shows StartUpPage, then routes a device without settings to InitialSettings.
            Assert.StartsWith("== InitialSettingsPage\n", screen);
            Assert.Contains("button [Beenden]\n", screen);
            // A denied install-packages permission only shows a toast.
            Assert.Contains("toast: android.permission.REQUEST_INSTALL_PACKAGES Denied", screen);
            Assert.False(phone.Phone.Closed);
            // Exactly one log file must exist under the app's files folder.
            string log = Directory.GetFiles(Path.Combine(phone.Phone.Root, "Android/data/pelsalin.android/files/log")).Single();
            Assert.Contains("MainActivity.init()", File.ReadAllText(log));
            Assert.NotNull(HAL.GetBest<IRfid_3>());
            Assert.NotNull(HAL.GetBest<IBluetoothPrinter>());
            Assert.Equal(DeviceTypes.AndroidProfiShop, HAL.GetBest<IDeviceType>().DeviceType);
        }

        [Fact]
        public void APermissionTheSystemDoesNotDefineStillLeadsToThePermissionRequest()
        {
            // The installed manifest asks for a permission of a newer Android than the phone's.
            string manifest = Path.Combine(System.AppContext.BaseDirectory, "AndroidManifest.xml");
            string installed = File.ReadAllText(manifest);
            const string internet = "<uses-permission android:name=\"android.permission.INTERNET\" />";
            // Inserts a BLUETOOTH_CONNECT permission directly after the INTERNET one.
            File.WriteAllText(manifest, installed.Replace(internet, internet + "<uses-permission android:name=\"android.permission.BLUETOOTH_CONNECT\" />"));
            try
            {
                using var phone = new StartedPhone();
                Assert.Contains("permission request: android.permission.CAMERA", phone.Screen);
            }
            finally
            {
                // Restores the manifest in the output folder, so the change does not outlast this
                // test.
                File.WriteAllText(manifest, installed);
            }
        }

        [Fact]
        public void RefusedPermissionShowsTheDialogThenTheSettingsAndCloses()
        {
            using var phone = new StartedPhone();

            // Denying shows a dialog first. The app closes only after OK, once the app details
            // settings screen for pelsalin.android has been opened.
            string screen = phone.Do("deny");

            Assert.Contains("dialog: Anwendung wird beendet - Bitte stimmen sie den benötigten Berechtigungen zu, um die App verwenden zu können. [OK]", screen);
            Assert.False(phone.Phone.Closed);
            screen = phone.Do("answer OK");
            Assert.Contains("activity started: Intent { act=android.settings.APPLICATION_DETAILS_SETTINGS dat=package:pelsalin.android ", screen);
            Assert.EndsWith("app closed\n", screen);
            Assert.True(phone.Phone.Closed);
        }
    }
}
