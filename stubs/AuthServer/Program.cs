// Stand-in for the auth server, which this project can't have: see README.md.
using System;
using System.Threading;

namespace AuthServer
{
    static class Program
    {
        /// <summary>
        /// Serves both protocols of the auth server on the prefix given (default http://127.0.0.1:8080/)
        /// until the process is stopped.
        /// </summary>
        static void Main(string[] args)
        {
            string prefix = args.Length > 0 ? args[0] : "http://127.0.0.1:8080/";

            new AuthServerHost(prefix).Start();
            Console.WriteLine("AuthServer stand-in listening on " + prefix);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
