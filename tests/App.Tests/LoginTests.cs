/*
 * Covers login, logout and the exit path that uploads queued results. Tests start either from a
 * phone with a downloaded config or from one logged in through StartedPhone. Queued counts the
 * rows left in the Results table of the app's own database. Results stay there while the server is
 * unreachable and leave once they are uploaded.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

namespace App.Tests
{
    public class LoginTests
    {
        [Fact]
        public void LoginIsRefusedWithoutTheUsersPasswordAndOpensDebitWithItWhoseMenuLogsOut()
        {
            using var server = new ServerProcess();
            using var phone = new StartedPhone();
            phone.DownloadConfig(server.Uri);

            // Each failure keeps LoginPage. A missing user name is refused as a wrong login, and
            // the right user without a point of sale is asked to choose one. A wrong password is
            // refused even with a point of sale chosen.
            phone.Do("type Passwort 1234");
            string screen = phone.Do("press Anmelden");
            Assert.StartsWith("== LoginPage", screen);
            Assert.Contains("label: Benutzer oder Passwort falsch\n", screen);

            phone.Do("type Benutzer Anna");
            screen = phone.Do("press Anmelden");
            Assert.StartsWith("== LoginPage", screen);
            Assert.Contains("label: Verkaufsstelle wählen\n", screen);

            phone.Do("type Passwort 123");
            phone.Do("pick Verkaufsstelle Bar (7)");
            screen = phone.Do("press Anmelden");
            Assert.StartsWith("== LoginPage", screen);
            Assert.Contains("label: Benutzer oder Passwort falsch\n", screen);

            phone.Do("type Passwort 1234");
            Assert.StartsWith("== DebitPage", phone.Do("press Anmelden"));

            // Menü logs out: LoginPage returns with the user name cleared.
            screen = phone.Do("press Menü");
            Assert.StartsWith("== LoginPage", screen);
            Assert.Contains("entry 1 (Benutzer): \n", screen);
        }

        [Fact]
        public void ExitUploadsTheSessionsInEditedAtOrderRemovesThemAndCloses()
        {
            using var server = new ServerProcess();
            using var phone = StartedPhone.LoggedIn(server);
            phone.Do("press Menü");
            // Logging in again after the logout creates the second session that the upload must
            // contain.
            phone.LogIn();

            // The paused server holds the upload, so UnloadPage stays until it answers.
            server.Pause();
            Assert.StartsWith("== UnloadPage", phone.Do("press Beenden"));
            server.Resume();

            // Waits up to 10 s for the app to close after the upload; afterwards nothing may
            // remain queued.
            Assert.True(SpinWait.SpinUntil(() => phone.Phone.Closed, TimeSpan.FromSeconds(10)));
            server.AssertSessions(2);
            Assert.Equal(0, Queued(phone));
        }

        [Fact]
        public void ResultsAreKeptWhileTheServerIsDownAndTheNextStartUploadsThem()
        {
            using var server = new ServerProcess();
            using var phone = new StartedPhone();
            phone.DownloadConfig(server.Uri);
            server.Stop();
            // The server is stopped after the config download, yet login and exit still work and
            // the results stay queued for the next start.
            phone.LogIn();

            phone.Do("press Beenden");

            Assert.True(SpinWait.SpinUntil(() => phone.Phone.Closed, TimeSpan.FromSeconds(10)));
            Assert.Equal(2, Queued(phone));
            server.Start();
            // Starting the phone again uploads the queue in the background, and the queue must
            // drain within 10 s.
            phone.Phone.Start();
            Assert.True(SpinWait.SpinUntil(() => Queued(phone) == 0, TimeSpan.FromSeconds(10)));
            server.AssertSessions(1);
        }

        [Fact]
        public void TheDevicesShutdownTimeClosesTheAppAfterFinishingTheSession()
        {
            // AutoShutdown looks every 10 s: due within the first 10 s after the login page starts it.
            using var server = new ServerProcess(shutdownIn: TimeSpan.FromSeconds(10));
            using var phone = StartedPhone.LoggedIn(server);

            // 25 s covers the 10 s until shutdown is due, plus up to one 10 s check interval, plus
            // some slack.
            Assert.True(SpinWait.SpinUntil(() => phone.Phone.Closed, TimeSpan.FromSeconds(25)));
            server.AssertSessions(1);
        }

        /// <summary>
        /// The results still queued in the app's database.
        /// </summary>
        private static int Queued(StartedPhone phone)
        {
            // This is where the app keeps app.db inside the phone's root folder.
            using var db = new pelsalin.DataContext(Path.Combine(phone.Phone.Root, "Android/data/pelsalin.android/files/data/app.db"));
            return db.Results.Count();
        }
    }
}
