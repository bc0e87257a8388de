using System;

namespace Privolix.Framework.Client.Vista
{
    /// <summary>
    /// Started by the client for a manual download on Windows 6 and later: runs the client with
    /// the same arguments and /AutoDownload.
    /// </summary>
    public static class Program
    {
        [STAThread]
        public static int Main(string[] arguments)
        {
            string[] clientArguments = new string[arguments.Length + 1];
            arguments.CopyTo(clientArguments, 0);
            clientArguments[arguments.Length] = Client.Program.STR_ArgumentAutoDownload;
            return Client.Program.Main(clientArguments);
        }
    }
}
