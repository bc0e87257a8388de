// Starts the update server stand-in (see UpdateServer.cs): Privolix.UpdateServer.exe <port> <updates folder>
using System;

namespace Privolix.UpdateServer
{
    public static class Program
    {
        public static int Main(string[] arguments)
        {
            if (arguments.Length != 2)
            {
                Console.Error.WriteLine("usage: Privolix.UpdateServer.exe <port> <updates folder>");
                return 1;
            }
            using (UpdateServer server = new UpdateServer(arguments[1], int.Parse(arguments[0])))
            {
                foreach (Privolix.Framework.UpdateDefinition update in server.Updates)
                {
                    Console.WriteLine("serving {0} {1} ({2} files)", update.ProductGuid, update.ProductVersion, update.UpdateFiles.Length);
                }
                Console.WriteLine("listening on 127.0.0.1:{0}; press Enter to stop", arguments[0]);
                if (Console.ReadLine() == null)
                {
                    System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
                }
            }
            return 0;
        }
    }
}
