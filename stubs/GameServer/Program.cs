// Stand-in for the game's servers (not rebuilt): the console program. Options:
//   --host 127.0.0.1  --port 5055  --http-port 1991  --data-version N  --protocol N
using System;
using System.Globalization;
using System.Threading;

namespace GameServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            ServerOptions options = new ServerOptions();
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                string value = args[i + 1];
                switch (args[i])
                {
                    case "--host": options.Host = value; break;
                    case "--port": options.Port = int.Parse(value, CultureInfo.InvariantCulture); break;
                    case "--http-port": options.HttpPort = int.Parse(value, CultureInfo.InvariantCulture); break;
                    case "--data-version": options.DataVersion = int.Parse(value, CultureInfo.InvariantCulture); break;
                    case "--protocol": options.ProtocolId = int.Parse(value, CultureInfo.InvariantCulture); break;
                    default: Console.Error.WriteLine("Unknown option " + args[i]); return 2;
                }
            }
            Server server = new Server(options);
            server.Start();
            Console.WriteLine("Reception on " + options.Host + ":" + server.Port + ", static data on http://" + options.Host + ":" + options.HttpPort + "/");
            ManualResetEvent stop = new ManualResetEvent(false);
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
            AppDomain.CurrentDomain.ProcessExit += (s, e) => stop.Set();
            stop.WaitOne();
            server.Stop();
            return 0;
        }
    }
}
