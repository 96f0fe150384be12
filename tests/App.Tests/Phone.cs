using System;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace App.Tests
{
    /// <summary>
    /// The app on a fresh simulated phone (a temp folder), started through its launcher activity;
    /// disposing ends the app's process and removes the folder.
    /// </summary>
    public sealed class StartedPhone : IDisposable
    {
        public StartedPhone()
        {
            Phone = new pelsalin.Device.Phone(Directory.CreateTempSubdirectory("phone").FullName);
            Screen = Phone.Start();
        }

        public pelsalin.Device.Phone Phone { get; }

        /// <summary>
        /// The screen after the start.
        /// </summary>
        public string Screen { get; }

        public string Do(string command)
        {
            return Phone.Command(command);
        }

        public void Dispose()
        {
            Phone.Command("quit");
            Directory.Delete(Phone.Root, true);
        }
    }
}
