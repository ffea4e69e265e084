// Stands in for Microsoft SQL Server, which cannot be had here, for the two 006 classes that use
// System.Data.SqlClient (SqlAttributeStore, SqlArtifactStorage): a TDS listener on 127.0.0.1 whose
// statements run on an in-memory SQLite database.
// Usage: SqlServer.exe <port> [<script.sql> ...] (the scripts run first, batches split at GO lines).
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Solmeren.Stubs.SqlServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var database = new StandInDatabase();
            for (int i = 1; i < args.Length; i++)
            {
                database.RunScript(File.ReadAllText(args[i]));
            }
            var listener = new TcpListener(IPAddress.Loopback, int.Parse(args[0]));
            listener.Start();
            Console.WriteLine("SQL Server stand-in listening on 127.0.0.1:" + args[0]);
            while (true)
            {
                var session = new TdsSession(listener.AcceptTcpClient(), database);
                new Thread(session.Run) { IsBackground = true }.Start();
            }
        }
    }
}
