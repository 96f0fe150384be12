/*
 * Runs the app on a simulated phone, usually against a started server process, and checks work
 * done outside the visible screen: the sync job run with the app closed, fetching and installing a
 * newer package, discarding one that is not newer, and switching customization. Each test drives
 * the phone with text commands through Do or Start and asserts on the screen text they return.
 * Packages are zip files from WriteApk that hold only a manifest, and phone and server are
 * disposed through using declarations when a test ends.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Threading;
using Xunit;

namespace App.Tests
{
    public class BackgroundTests
    {
        /// <summary>
        /// Folder of package files, relative to the phone's root. It is used both to place the
        /// files and in the content URI of the install intent.
        /// </summary>
        private const string Packages = "Android/data/pelsalin.android/files/packages/";

        [Fact]
        public void TheSyncJobWithTheAppClosedDownloadsTheConfigUploadsTheResultsAndIsScheduledAgain()
        {
            using var server = new ServerProcess();
            using var phone = StartedPhone.LoggedIn(server);
            phone.Do("press Menü");
            phone.Do("quit");

            // The app is closed at this point, so this command runs only the scheduled job and not
            // the app's screens.
            string screen = phone.Do("runjobs 24");

            Assert.Contains("notification 84: Konfiguration laden ", screen);
            Assert.Contains(": Fertig - ", screen);
            server.AssertSessions(1);
            // runjobs removed the job it ran; the downloaded config's wake time scheduled it anew.
            Assert.StartsWith("job 144 pelsalin.ProfiShopSyncJobService due ", phone.Do("jobs"));

            // With the server gone, the same job run must report that it was cancelled instead of
            // finishing.
            server.Stop();
            Assert.Contains(": Abgebrochen um ", phone.Do("runjobs 24"));
        }

        [Fact]
        public void ANewerPackageOfTheServerIsDownloadedAndInstalledAtTheNextStart()
        {
            using var phone = new StartedPhone();
            string apk = Path.Combine(phone.Phone.Root, "profi_2.apk");
            WriteApk(apk, 2);
            // The package entry is spliced into the server data by text replacement. This needs
            // the data to contain exactly "packages": [], or no package is offered. The file path
            // is absolute, and Path.Combine returns a rooted second argument unchanged, so the
            // server reads the apk from the phone's root.
            using var server = new ServerProcess(data => data.Replace("\"packages\": []", "\"packages\": [{\"name\": \"profi_2.apk\", \"versionCode\": 2, \"versionName\": \"1.0.2\", \"file\": \"" + apk + "\"}]"));
            phone.DownloadConfig(server.Uri);
            string downloaded = Path.Combine(phone.Phone.Root, Packages + "profi_2.apk");
            // SpinUntil returns false after 10 s without the file, which fails the test instead of
            // hanging.
            Assert.True(SpinWait.SpinUntil(() => File.Exists(downloaded), TimeSpan.FromSeconds(10)));
            phone.Do("quit");

            // The install intent is expected at start, after the app was quit, and the app then
            // closes itself.
            string screen = phone.Phone.Start();

            Assert.Contains("activity started: Intent { act=android.intent.action.INSTALL_PACKAGE dat=content://pelsalin.android.provider/" + Packages + "profi_2.apk", screen);
            Assert.EndsWith("app closed\n", screen);
        }

        [Fact]
        public void APackageNotNewerThanTheInstalledAppIsDeletedAndTheAppStarts()
        {
            using var phone = new StartedPhone();
            string apk = Path.Combine(phone.Phone.Root, Packages + "profi_1.apk");
            // Placed directly in the packages folder, without a server, so that only the next
            // check at start handles it.
            WriteApk(apk, 1);

            Assert.StartsWith("== InitialSettingsPage", phone.Do("grant"));
            Assert.False(File.Exists(apk));
        }

        [Fact]
        public void ASwitchedCustomizationShowsItsIconAtOnceAndIsTheLaunchersAfterTheClose()
        {
            using var phone = new StartedPhone();
            Assert.Contains("button [icon_0.png]", phone.Do("grant"));

            // The switch runs on the app's main thread, not on the test thread.
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() => Xamarin.Forms.DependencyService.Resolve<pelsalin.IAppCustomizationService>().SwitchCustomization(1));

            Assert.Contains("button [icon_1.png]", phone.Do("show"));
            phone.Do("press Beenden");
            Assert.True(SpinWait.SpinUntil(() => phone.Phone.Closed, TimeSpan.FromSeconds(10)));
            // The service of the ended app, still in the process, knows the switch is applied.
            Assert.Equal(1, Xamarin.Forms.DependencyService.Resolve<pelsalin.IAppCustomizationService>().ActiveCustomizationId);
            Assert.Contains("button [icon_1.png]", phone.Phone.Start());
        }

        /// <summary>
        /// Writes the .apk stand-in of the app's package with that versionCode.
        /// </summary>
        private static void WriteApk(string file, int versionCode)
        {
            // The writer is disposed before the archive, in reverse order of declaration, so the
            // manifest text is flushed into its entry before the zip is written out.
            using var zip = ZipFile.Open(file, ZipArchiveMode.Create);
            using var manifest = new StreamWriter(zip.CreateEntry("AndroidManifest.xml").Open());
            manifest.Write("<manifest xmlns:android=\"http://schemas.android.com/apk/res/android\" package=\"pelsalin.android\" android:versionCode=\"" + versionCode + "\" android:versionName=\"1.0." + versionCode + "\" />");
        }
    }
}
