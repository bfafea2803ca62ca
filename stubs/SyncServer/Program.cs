// Stand-in for the sign-in and sync service (see Server.cs).
// Start: SyncServer.exe <port> <username> <password>; it listens on http://127.0.0.1:<port>/
// until the process is ended.
using System;
using System.Threading;

namespace SyncServer
{
    static class Program
    {
        static int Main(string[] args)
        {
            int port;
            if (args.Length != 3 || !int.TryParse(args[0], out port))
            {
                Console.Error.WriteLine("usage: SyncServer <port> <username> <password>");
                return 1;
            }
            new Server(port, args[1], args[2]).Start();
            Console.WriteLine("Sync server stand-in on http://127.0.0.1:{0}/ for {1}", port, args[1]);
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
