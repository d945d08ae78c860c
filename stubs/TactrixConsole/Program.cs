// Stands in for the J2534 cable's console program and the car behind it: it keeps a simulated ECU
// in ecu.json in its working folder and answers each verb with the lines Tactrix_J2534_Console
// reads: "[ING] text", "[PROGRESS] 45", "[OK] text" and "[NG] text".
using System;
using System.IO;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace PeldaRo.TactrixConsole
{
    public static class Program
    {
        private const string StateFile = "ecu.json";

        /// <summary>
        /// lorvonix_console_app.exe DRIVER_DLL VERB [ARGS]: Identify; WriteTune FILE FIREWALL
        /// INTERDELAY CHUNK ERASEDELAY; ReadDTC FIREWALL; ClearDTC FIREWALL.
        /// </summary>
        public static int Main(string[] args)
        {
            string verb = args.Length > 1 ? args[1] : "";
            JObject ecu = JObject.Parse(File.ReadAllText(StateFile));
            switch (verb)
            {
                case "Identify":
                    Console.WriteLine("[ING] Reading ECU identification...");
                    var information = (JObject)ecu.DeepClone();
                    information.Remove("About");
                    information.Remove("DTCs");
                    Console.WriteLine("[OK] " + information.ToString(Formatting.None));
                    return 0;
                case "WriteTune":
                    return WriteTune(args[2], int.Parse(args[4]), int.Parse(args[5]), int.Parse(args[6]));
                case "ReadDTC":
                    Console.WriteLine("[ING] Reading DTC...");
                    Console.WriteLine("[OK] " + ecu["DTCs"].ToString(Formatting.None));
                    return 0;
                case "ClearDTC":
                    Console.WriteLine("[ING] Clearing DTC...");
                    ecu["DTCs"] = new JArray();
                    File.WriteAllText(StateFile, ecu.ToString());
                    Console.WriteLine("[OK] DTC cleared.");
                    return 0;
                default:
                    Console.WriteLine($"[NG] Unknown verb \"{verb}\".");
                    return 1;
            }
        }

        /// <summary>
        /// Erases, waits eraseDelayMs, then writes the file in blocks of chunkSize bytes, waiting
        /// interDelayMs after each.
        /// </summary>
        private static int WriteTune(string filePath, int interDelayMs, int chunkSize, int eraseDelayMs)
        {
            var file = new FileInfo(filePath);
            if (!file.Exists || file.Length == 0)
            {
                Console.WriteLine($"[NG] The tune file \"{filePath}\" is missing or empty.");
                return 1;
            }
            long blocks = (file.Length + chunkSize - 1) / chunkSize;
            Console.WriteLine("[ING] Erasing ECU...");
            Thread.Sleep(eraseDelayMs);
            for (long block = 1; block <= blocks; block++)
            {
                Console.WriteLine($"[ING] Writing block {block}/{blocks}");
                Console.WriteLine($"[PROGRESS] {block * 100 / blocks}");
                Thread.Sleep(interDelayMs);
            }
            Console.WriteLine($"[OK] {file.Length} bytes written.");
            return 0;
        }
    }
}
