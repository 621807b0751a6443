using System;
using System.Threading;

namespace RadioServer
{
    public static class Program
    {
        /// <summary>
        /// Starts the stand-in on the port given on the command line (8888 by default) and runs until
        /// the process is ended.
        /// </summary>
        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8888;
            new RadioServer(port).Start();
            Console.WriteLine("RadioServer: proxy on port " + port);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
