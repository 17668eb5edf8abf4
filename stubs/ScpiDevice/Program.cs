// Stands in for a SCPI instrument on the network: starts ScpiDeviceServer as a program.
//   ScpiDevice <port, 0 = any free> <identity: company,model,serial,version> [settings file]
// The settings file holds SCPI set commands, one a line, of data that the device keeps across *RST
// (module lists, characterisation), given as ScpiDeviceServer.Configure takes them.
// Prints "Listening on 127.0.0.1:<port>"; each line read from standard input is queued as a
// device error (for example: -222,"Data out of range").
using System;
using System.IO;
using System.Threading;

namespace ScpiDevice
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 2 && args.Length != 3)
            {
                Console.Error.WriteLine("usage: ScpiDevice <port, 0 = any free> <identity: company,model,serial,version> [settings file]");
                return 1;
            }
            ScpiDeviceServer device = new ScpiDeviceServer(args[1], int.Parse(args[0]));
            if (args.Length == 3)
            {
                foreach (string command in File.ReadAllLines(args[2]))
                {
                    if (command.Trim().Length > 0)
                        device.Configure(command);
                }
            }
            Console.WriteLine("Listening on 127.0.0.1:" + device.Port);
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                device.QueueError(line);
            }
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
