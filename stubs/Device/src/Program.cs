// Stands in for the phone's user at the host: the device folder from the command line, commands typed on standard input.
using System;

namespace pelsalin.Device
{
    public static class Program
    {
        /// <summary>
        /// pelsalin.Device [device folder, default ./device]; prints the screen after the start and
        /// after each command until the app closes or "quit".
        /// </summary>
        public static int Main(string[] args)
        {
            var phone = new Phone(args.Length > 0 ? args[0] : "device");
            Console.WriteLine(phone.Start());
            string line;
            while (!phone.Closed && (line = Console.ReadLine()) != null)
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
