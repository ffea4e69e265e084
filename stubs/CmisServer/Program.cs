// Stands in for a CMIS 1.1 server (Web Services binding) for the CMIS WCF binding's example and
// tests: `mono CmisServer.exe [--edk] <port> [<user> <password>]` serves http://127.0.0.1:<port>/ until
// Enter is pressed or the process ends; --edk serves the Edk extension (ids in its form) instead.
using System;
using System.Linq;
using System.Threading;

namespace Solmeren.Stubs.CmisServer
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            bool edk = args.Length > 0 && args[0] == "--edk";
            if (edk)
            {
                args = args.Skip(1).ToArray();
            }

            if (args.Length != 1 && args.Length != 3)
            {
                Console.Error.WriteLine("usage: CmisServer.exe [--edk] <port> [<user> <password>]");
                return 2;
            }

            using (var server = new CmisStandInServer(args.Length == 3 ? args[1] : null, args.Length == 3 ? args[2] : null, edk))
            {
                server.Start(int.Parse(args[0]));
                Console.WriteLine((edk ? "Edk" : "CMIS") + " stand-in listening on " + server.Url + (args.Length == 3 ? " (HTTP Basic)" : ""));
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
