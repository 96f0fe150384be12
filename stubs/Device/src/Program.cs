// Stands in for the phone's user at the host: the device folder from the command line, commands typed on standard input.
using System;
using System.Linq;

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
            string line;
            while ((closed || !phone.Closed) && (line = Console.ReadLine()) != null)
            {
                if (line.Trim().Length == 0)
                    continue;
                Console.WriteLine("> " + line);
                Console.WriteLine(phone.Command(line));
            }
            return 0;
        }
    }
}
