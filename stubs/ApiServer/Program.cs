// Stands in for the maker's web API: starts the HttpListener server and keeps it running.
using System;
using System.IO;
using System.Threading;

namespace PeldaRo.ApiServer
{
    public static class Program
    {
        /// <summary>
        /// mono PeldaRo.ApiServer.exe [PREFIX], PREFIX by default http://127.0.0.1:5080/api/.
        /// </summary>
        public static void Main(string[] args)
        {
            string prefix = args.Length > 0 ? args[0] : "http://127.0.0.1:5080/api/";
            var server = new ApiServer(ApiData.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data.json")));
            server.Start(prefix);
            Console.WriteLine($"Web API stand-in listening on {prefix}");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
