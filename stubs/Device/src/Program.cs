// Stands in for the phone's user at the host: the device folder from the command line, commands typed on standard input.
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;

namespace pelsalin.Device
{
    public static class Program
    {
        /// <summary>
        /// pelsalin.Device [--closed] [device folder, default ./device]; prints the screen after the
        /// start and after each command until the app closes or "quit". With --closed the app is
        /// not started and commands are read to the end of the input (the system's commands: jobs,
        /// runjobs, notifications).
        /// </summary>
        public static int Main(string[] args)
        {
            bool closed = args.Contains("--closed");
            var phone = new Phone(args.FirstOrDefault(a => a != "--closed") ?? "device");
            Console.WriteLine(closed ? phone.Screen() : phone.Start());
            // Input is read on a thread of its own, so an app that closes by itself ends the host
            // without waiting for the next line.
            var lines = new BlockingCollection<string>();
            new Thread(() =>
            {
                string read;
                while ((read = Console.ReadLine()) != null)
                    lines.Add(read);
                lines.CompleteAdding();
            }) { IsBackground = true }.Start();
            while (closed || !phone.Closed)
            {
                if (!lines.TryTake(out string line, 100))
                {
                    if (lines.IsCompleted)
                        break;
                    if (!closed && phone.Closed)
                        Console.WriteLine(phone.Screen());
                    continue;
                }
                if (line.Trim().Length == 0)
                    continue;
                Console.WriteLine("> " + line);
                Console.WriteLine(phone.Command(line));
            }
            return 0;
        }
    }
}
