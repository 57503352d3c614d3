// A stand-in for the app's server, written for this project.
using System;
using System.IO;

namespace AppServer
{
    public static class Program
    {
        /// <summary>AppServer.exe [--port N] [--key KEY] [--data DIR]; serves until it is killed.</summary>
        public static int Main(string[] args)
        {
            var port = 8765;
            var key = "demo-key";
            var data = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data");
            for (var i = 0; i < args.Length; i += 2)
            {
                var value = i + 1 < args.Length ? args[i + 1] : null;
                if (args[i] == "--port" && int.TryParse(value, out var number))
                    port = number;
                else if (args[i] == "--key" && value != null)
                    key = value;
                else if (args[i] == "--data" && value != null)
                    data = value;
                else
                {
                    Console.Error.WriteLine("usage: AppServer.exe [--port N] [--key KEY] [--data DIR]");
                    return 2;
                }
            }
            var server = new Server(data, key);
            server.Start(port);
            Console.WriteLine("AppServer listening on http://127.0.0.1:" + server.Port + "/");
            System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
            return 0;
        }
    }
}
