// Stands in for a SCPI instrument on the network: starts ScpiDeviceServer as a program.
//   ScpiDevice <port, 0 = any free> <identity: company,model,serial,version>
// Prints "Listening on 127.0.0.1:<port>"; each line read from standard input is queued as a
// device error (for example: -222,"Data out of range").
using System;
using System.Threading;

namespace ScpiDevice
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.Error.WriteLine("usage: ScpiDevice <port, 0 = any free> <identity: company,model,serial,version>");
                return 1;
            }
            ScpiDeviceServer device = new ScpiDeviceServer(args[1], int.Parse(args[0]));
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
