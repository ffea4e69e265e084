// Stands in for a CMIS 1.1 server (Web Services binding) for the CMIS WCF binding's example and
// tests: `mono CmisServer.exe <port> [<user> <password>]` serves http://127.0.0.1:<port>/ until
// Enter is pressed or the process ends.
using System;
using System.Threading;

namespace Solmeren.Stubs.CmisServer
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            if (args.Length != 1 && args.Length != 3)
            {
                Console.Error.WriteLine("usage: CmisServer.exe <port> [<user> <password>]");
                return 2;
            }

            using (var server = new CmisStandInServer(args.Length == 3 ? args[1] : null, args.Length == 3 ? args[2] : null))
            {
                server.Start(int.Parse(args[0]));
                Console.WriteLine("CMIS stand-in listening on " + server.Url + (args.Length == 3 ? " (HTTP Basic)" : ""));
                // Without a console (started in the background) ReadLine returns null at once.
                if (Console.ReadLine() == null)
                {
                    Thread.Sleep(Timeout.Infinite);
                }
            }

            return 0;
        }
    }
}
