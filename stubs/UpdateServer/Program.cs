// Stand-in for the update server of 002 MemoCommonUpdater (UpdateProviderService.svc), which can't be had.
// Usage: mono UpdateServer.exe [port] [dataFolder]   (defaults: 50749, the folder UpdateData beside the exe)
using System;
using System.IO;
using System.ServiceModel;
using System.Threading;
using MemoCommonUpdater.UpdateProvider;

namespace UpdateServer
{
    public static class Program
    {
        public const int DefaultPort = 50749;

        static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : DefaultPort;
            string dataFolder = args.Length > 1
                ? args[1]
                : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "UpdateData");

            var host = Start(port, dataFolder, out string url);
            Console.WriteLine("UpdateProviderService: " + url);
            Console.WriteLine("data folder: " + Path.GetFullPath(dataFolder));
            Console.WriteLine("Ctrl+C to stop.");

            var stop = new ManualResetEvent(false);
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
            stop.WaitOne();
            host.Close();
        }

        /// <summary>
        /// Hosts the contract at http://127.0.0.1:port/UpdateProviderService.svc (the path of the
        /// client's ServiceURL setting), keeping its data in dataFolder.
        /// </summary>
        public static ServiceHost Start(int port, string dataFolder, out string url)
        {
            var service = new UpdateProviderService(dataFolder);
            url = "http://127.0.0.1:" + port + "/UpdateProviderService.svc";

            // Large enough for a ZIP of several MB in one message, like the client's binding.
            var binding = new BasicHttpBinding();
            binding.MaxReceivedMessageSize = 64 * 1024 * 1024;
            binding.MaxBufferSize = 64 * 1024 * 1024;
            binding.ReaderQuotas.MaxArrayLength = 64 * 1024 * 1024;
            binding.ReaderQuotas.MaxStringContentLength = 64 * 1024 * 1024;

            var host = new ServiceHost(service);
            host.AddServiceEndpoint(typeof(IUpdateProviderService), binding, new Uri(url));
            host.Open();
            return host;
        }
    }
}
