// Stand-in for the analytics server: prints each package it receives on its own line.
using System;
using System.Threading;

namespace Receiver
{
    class Program
    {
        /// <summary>
        /// Listens on the port given as the first argument, 8085 unless told another.
        /// </summary>
        static void Main(string[] args)
        {
            int port = 8085;
            if (args.Length > 0)
            {
                port = int.Parse(args[0]);
            }

            using (new AnalyticsReceiver(port, Console.WriteLine))
            {
                Console.Error.WriteLine("Receiving on port {0}.", port);
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
