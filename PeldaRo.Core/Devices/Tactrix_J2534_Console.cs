/*
 * Wraps an external console tool that drives the J2534 interface. Each of the five device
 * operations starts the tool with the interface DLL path, a command word and its arguments, then
 * blocks until the tool exits. The tool's stdout is parsed line by line by tag: "[ING]" and
 * "[PROGRESS]" lines become notify events, "[OK]" and "[NG]" lines set the returned result, and
 * any stderr text marks the result "NG". No state is kept between calls, so opening, connecting,
 * disconnecting and the progress getters only return fixed answers.
 */
using PeldaRo.Core.Common;
using PeldaRo.DeviceInterface;
using System;
using System.Diagnostics;
using System.IO;
using static PeldaRo.DeviceInterface.DeviceEvents;

namespace PeldaRo.Core.Devices
{
    public class Tactrix_J2534_Console : IDevice
    {
        /// <summary>
        /// Ignores deviceConfig and always reports "OK"; no connection is held here because every
        /// operation starts its own tool process.
        /// </summary>
        public ResultInformation OpenAndConnect(DeviceConfig deviceConfig)
        {
            return new ResultInformation()
            {
                Code = "OK",
                Message = "Device opened and connected."
            };
        }
        public ResultInformation<ECUInformation> Identify()
        {
            // Starts pessimistic: if the tool exits without printing an "[OK]", "[NG]" or stderr
            // line, the caller gets "NG" with this generic message.
            var result = new ResultInformation<ECUInformation>();
            result.Code = "NG";
            result.Message = "Something wrong!";

            // Runs on a thread-pool thread for each stdout line and only writes into the captured
            // result or raises a notify event. Later lines overwrite earlier ones, so the last
            // "[OK]" or "[NG]" seen decides the outcome.
            Action<string> outputDataReceived = (line) =>
            {
                // Data is null once the stream closes, and blank lines carry no tag, so both are
                // dropped.
                if (string.IsNullOrWhiteSpace(line)) { return; }
                // Tags are matched by prefix; a line with none of them is ignored.
                if (line.StartsWith("[NG]"))
                {
                    result.Code = "NG";
                    // The 4, 5 and 10 used in these parse calls equal the lengths of the
                    // "[NG]"/"[OK]", "[ING]" and "[PROGRESS]" tags.
                    result.Message = StringUtilities.ParseMessage(line, 4);
                    return;
                }
                if (line.StartsWith("[ING]"))
                {
                    // Intermediate lines leave the result alone; they are forwarded at once so the
                    // caller can show status while this method is still blocked.
                    OnIdentifyNotify(this, new OnIdentifyEventArgs()
                    {
                        Code = "ING",
                        Message = StringUtilities.ParseMessage(line, 5),
                    });
                    return;
                }
                if (line.StartsWith("[OK]"))
                {
                    result.Code = "OK";
                    result.Message = StringUtilities.ParseMessage(line, 4);
                    // The ECU details come from the same text after "[OK]" that is also kept as
                    // the message.
                    result.Body = StringUtilities.ParseECUInformation(StringUtilities.ParseMessage(line, 4));
                    return;
                }
            };
            // Any non-blank stderr line counts as failure and its raw text becomes the message; if
            // it is handled after an "[OK]" line, it overrides that success.
            Action<string> errorDataReceived = (line) =>
            {
                if (string.IsNullOrWhiteSpace(line)) { return; }
                result.Code = "NG";
                result.Message = line;
            };
            // The tool, the DLL and the working directory all sit under Devices/Tactrix_J2534/ in
            // the application's base directory.
            var devicesDirectoryName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Devices/Tactrix_J2534/");
            var fileName = Path.Combine(devicesDirectoryName, "lorvonix_console_app.exe");
            var deviceDll = Path.Combine(devicesDirectoryName, "op20pt32.dll");
            // Both paths are wrapped in quotes so a base directory containing spaces still reaches
            // the tool as a single argument.
            var processStartInfo = new ProcessStartInfo(fileName, $"\"{deviceDll}\" Identify");
            processStartInfo.CreateNoWindow = true;
            processStartInfo.RedirectStandardError = true;
            processStartInfo.RedirectStandardInput = true;
            processStartInfo.RedirectStandardOutput = true;
            // Running from the device folder lets the tool resolve relative file names there.
            processStartInfo.WorkingDirectory = devicesDirectoryName;
            // UseShellExecute must be false for stream redirection to be allowed.
            processStartInfo.UseShellExecute = false;
            processStartInfo.WindowStyle = ProcessWindowStyle.Hidden;
            var process = Process.Start(processStartInfo);
            // Handlers are attached before reading starts so no early line is missed.
            process.OutputDataReceived += new DataReceivedEventHandler((s, e) => outputDataReceived(e.Data));
            process.ErrorDataReceived += new DataReceivedEventHandler((s, e) => errorDataReceived(e.Data));
            process.EnableRaisingEvents = true;
            // Asynchronous reading of both pipes is what triggers the handlers; it also keeps the
            // pipes drained so the tool cannot stall on a full buffer while this thread waits.
            process.BeginErrorReadLine();
            process.BeginOutputReadLine();
            // The parameterless WaitForExit also waits for the redirected streams to reach end of
            // file, so every handler has finished and result is final once it returns.
            process.WaitForExit();
            process.Close();
            process.Dispose();
            return result;
        }
        /// <summary>
        /// Follows the same launch-and-parse pattern as Identify, with extra arguments and two
        /// kinds of progress events.
        /// </summary>
        public ResultInformation WriteTune(string tuneFilePath, bool diagnosticFirewall)
        {
            var result = new ResultInformation();
            result.Code = "NG";
            result.Message = "Something wrong!";

            Action<string> outputDataReceived = (line) =>
            {
                if (string.IsNullOrWhiteSpace(line)) { return; }
                if (line.StartsWith("[NG]"))
                {
                    result.Code = "NG";
                    result.Message = StringUtilities.ParseMessage(line, 4);
                    return;
                }
                if (line.StartsWith("[ING]"))
                {
                    // Percentage for "[ING]" lines is derived from the message text with
                    // ParsePercentageByDivision, and for "[PROGRESS]" lines with ParsePercentage;
                    // "[PROGRESS]" events carry an empty message.
                    OnWriteTuneNotify(this, new OnWriteTuneEventArgs()
                    {
                        Code = "ING",
                        Message = StringUtilities.ParseMessage(line, 5),
                        Percentage = StringUtilities.ParsePercentageByDivision(StringUtilities.ParseMessage(line, 5))
                    });
                    return;
                }
                if (line.StartsWith("[PROGRESS]"))
                {
                    OnWriteTuneNotify(this, new OnWriteTuneEventArgs()
                    {
                        Code = "ING",
                        Message = "",
                        Percentage = StringUtilities.ParsePercentage(StringUtilities.ParseMessage(line, 10))
                    });
                    return;
                }
                if (line.StartsWith("[OK]"))
                {
                    result.Code = "OK";
                    // The success message is fixed; any text the tool prints after "[OK]" is not
                    // used.
                    result.Message = "File written.";
                    return;
                }
            };
            Action<string> errorDataReceived = (line) =>
            {
                if (string.IsNullOrWhiteSpace(line)) { return; }
                result.Code = "NG";
                result.Message = line;
            };
            var devicesDirectoryName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Devices/Tactrix_J2534/");
            var fileName = Path.Combine(devicesDirectoryName, "lorvonix_console_app.exe");
            var deviceDll = Path.Combine(devicesDirectoryName, "op20pt32.dll");
            var interDelayMs = Config.Configuration.InterBlockDelayMs;
            // Timing and size settings are clamped before being passed on: the inter-block delay
            // to 0–200 ms, so 350 becomes 200 and -5 becomes 0.
            if (interDelayMs < 0) interDelayMs = 0; if (interDelayMs > 200) interDelayMs = 200;
            var chunkSize = Config.Configuration.WriteChunkSizeBytes;
            // Chunk size is held to 64–4096 bytes, so 10 becomes 64 and 8192 becomes 4096.
            if (chunkSize < 64) chunkSize = 64; if (chunkSize > 4096) chunkSize = 4096;
            var eraseDelayMs = Config.Configuration.EraseToDownloadDelayMs;
            // The erase-to-download delay is held to 0–60000 ms.
            if (eraseDelayMs < 0) eraseDelayMs = 0; if (eraseDelayMs > 60000) eraseDelayMs = 60000;
            // Argument order is DLL, command, tune path, firewall flag as 1 or 0, delay, chunk
            // size, then erase delay; with the firewall on and 20, 1024 and 5000 the tail reads
            // WriteTune "path" 1 20 1024 5000.
            var processStartInfo = new ProcessStartInfo(fileName, $"\"{deviceDll}\" WriteTune \"{tuneFilePath}\" {(diagnosticFirewall ? "1" : "0")} {interDelayMs} {chunkSize} {eraseDelayMs}");
            processStartInfo.CreateNoWindow = true;
            processStartInfo.RedirectStandardError = true;
            processStartInfo.RedirectStandardInput = true;
            processStartInfo.RedirectStandardOutput = true;
            processStartInfo.WorkingDirectory = devicesDirectoryName;
            processStartInfo.UseShellExecute = false;
            processStartInfo.WindowStyle = ProcessWindowStyle.Hidden;
            var process = Process.Start(processStartInfo);
            process.OutputDataReceived += new DataReceivedEventHandler((s, e) => outputDataReceived(e.Data));
            process.ErrorDataReceived += new DataReceivedEventHandler((s, e) => errorDataReceived(e.Data));
            process.EnableRaisingEvents = true;
            process.BeginErrorReadLine();
            process.BeginOutputReadLine();
            process.WaitForExit();
            process.Close();
            process.Dispose();
            return result;
        }
        /// <summary>
        /// Progress is pushed through OnWriteTuneNotify while WriteTune runs; this getter always
        /// answers "OK" with -1 rather than a measured value.
        /// </summary>
        public ResultInformation<decimal> GetWriteTuneProgress()
        {
            return new ResultInformation<decimal>()
            {
                Body = decimal.MinusOne,
                Code = "OK"
            };
        }
        /// <summary>
        /// Sends the tool the same WriteTune command and clamped settings as WriteTune, only with
        /// the OEM or stock file path and its own notify event.
        /// </summary>
        public ResultInformation RecoverOEMOrStock(string oemOrStockFilePath, bool diagnosticFirewall)
        {
            var result = new ResultInformation();
            result.Code = "NG";
            result.Message = "Something wrong!";

            Action<string> outputDataReceived = (line) =>
            {
                if (string.IsNullOrWhiteSpace(line)) { return; }
                if (line.StartsWith("[NG]"))
                {
                    result.Code = "NG";
                    result.Message = StringUtilities.ParseMessage(line, 4);
                    return;
                }
                if (line.StartsWith("[ING]"))
                {
                    OnRecoverOEMOrStockNotify(this, new OnRecoverOEMOrStockEventArgs()
                    {
                        Code = "ING",
                        Message = StringUtilities.ParseMessage(line, 5),
                        Percentage = StringUtilities.ParsePercentageByDivision(StringUtilities.ParseMessage(line, 5))
                    });
                    return;
                }
                if (line.StartsWith("[PROGRESS]"))
                {
                    OnRecoverOEMOrStockNotify(this, new OnRecoverOEMOrStockEventArgs()
                    {
                        Code = "ING",
                        Message = "",
                        Percentage = StringUtilities.ParsePercentage(StringUtilities.ParseMessage(line, 10))
                    });
                    return;
                }
                if (line.StartsWith("[OK]"))
                {
                    result.Code = "OK";
                    result.Message = "File written.";
                    return;
                }
            };
            Action<string> errorDataReceived = (line) =>
            {
                if (string.IsNullOrWhiteSpace(line)) { return; }
                result.Code = "NG";
                result.Message = line;
            };
            var devicesDirectoryName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Devices/Tactrix_J2534/");
            var fileName = Path.Combine(devicesDirectoryName, "lorvonix_console_app.exe");
            var deviceDll = Path.Combine(devicesDirectoryName, "op20pt32.dll");
            var interDelayMs = Config.Configuration.InterBlockDelayMs;
            if (interDelayMs < 0) interDelayMs = 0; if (interDelayMs > 200) interDelayMs = 200;
            var chunkSize = Config.Configuration.WriteChunkSizeBytes;
            if (chunkSize < 64) chunkSize = 64; if (chunkSize > 4096) chunkSize = 4096;
            var eraseDelayMs = Config.Configuration.EraseToDownloadDelayMs;
            if (eraseDelayMs < 0) eraseDelayMs = 0; if (eraseDelayMs > 60000) eraseDelayMs = 60000;
            // The unquoted 1 or 0 formats exactly like the string flag in WriteTune.
            var processStartInfo = new ProcessStartInfo(fileName, $"\"{deviceDll}\" WriteTune \"{oemOrStockFilePath}\" {(diagnosticFirewall ? 1 : 0)} {interDelayMs} {chunkSize} {eraseDelayMs}");
            processStartInfo.CreateNoWindow = true;
            processStartInfo.RedirectStandardError = true;
            processStartInfo.RedirectStandardInput = true;
            processStartInfo.RedirectStandardOutput = true;
            processStartInfo.WorkingDirectory = devicesDirectoryName;
            processStartInfo.UseShellExecute = false;
            processStartInfo.WindowStyle = ProcessWindowStyle.Hidden;
            var process = Process.Start(processStartInfo);
            process.OutputDataReceived += new DataReceivedEventHandler((s, e) => outputDataReceived(e.Data));
            process.ErrorDataReceived += new DataReceivedEventHandler((s, e) => errorDataReceived(e.Data));
            process.EnableRaisingEvents = true;
            process.BeginErrorReadLine();
            process.BeginOutputReadLine();
            process.WaitForExit();
            process.Close();
            process.Dispose();
            return result;
        }
        /// <summary>
        /// Fixed like GetWriteTuneProgress: always "OK" with -1; progress arrives through
        /// OnRecoverOEMOrStockNotify.
        /// </summary>
        public ResultInformation<decimal> GetRecoverOEMOrStockProgress()
        {
            return new ResultInformation<decimal>()
            {
                Body = decimal.MinusOne,
                Code = "OK"
            };
        }
        /// <summary>
        /// Launches the tool with ReadDTC and the firewall flag; the code list comes from the text
        /// after "[OK]".
        /// </summary>
        public ResultInformation<System.Collections.Generic.List<DTCInformation>> ReadDTC(bool diagnosticFirewall)
        {
            var result = new ResultInformation<System.Collections.Generic.List<DTCInformation>>();
            result.Code = "NG";
            result.Message = "Something wrong!";

            Action<string> outputDataReceived = (line) =>
            {
                if (string.IsNullOrWhiteSpace(line)) { return; }
                if (line.StartsWith("[NG]"))
                {
                    result.Code = "NG";
                    result.Message = StringUtilities.ParseMessage(line, 4);
                    return;
                }
                if (line.StartsWith("[ING]"))
                {
                    // Read progress events carry a message but no percentage.
                    OnReadDTCNotify(this, new OnReadDTCEventArgs()
                    {
                        Code = "ING",
                        Message = StringUtilities.ParseMessage(line, 5)
                    });
                    return;
                }
                if (line.StartsWith("[OK]"))
                {
                    result.Code = "OK";
                    result.Message = "DTC read.";
                    // Body stays null unless an "[OK]" line arrives, so callers should check Code
                    // before using the list.
                    result.Body = StringUtilities.ParseDTCInformationList(StringUtilities.ParseMessage(line, 4));
                    return;
                }
            };
            Action<string> errorDataReceived = (line) =>
            {
                if (string.IsNullOrWhiteSpace(line)) { return; }
                result.Code = "NG";
                result.Message = line;
            };
            var devicesDirectoryName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Devices/Tactrix_J2534/");
            var fileName = Path.Combine(devicesDirectoryName, "lorvonix_console_app.exe");
            var deviceDll = Path.Combine(devicesDirectoryName, "op20pt32.dll");
            // Unlike the write commands, no delay or chunk settings are sent.
            var processStartInfo = new ProcessStartInfo(fileName, $"\"{deviceDll}\" ReadDTC {(diagnosticFirewall ? 1 : 0)}");
            processStartInfo.CreateNoWindow = true;
            processStartInfo.RedirectStandardError = true;
            processStartInfo.RedirectStandardInput = true;
            processStartInfo.RedirectStandardOutput = true;
            processStartInfo.WorkingDirectory = devicesDirectoryName;
            processStartInfo.UseShellExecute = false;
            processStartInfo.WindowStyle = ProcessWindowStyle.Hidden;
            var process = Process.Start(processStartInfo);
            process.OutputDataReceived += new DataReceivedEventHandler((s, e) => outputDataReceived(e.Data));
            process.ErrorDataReceived += new DataReceivedEventHandler((s, e) => errorDataReceived(e.Data));
            process.EnableRaisingEvents = true;
            process.BeginErrorReadLine();
            process.BeginOutputReadLine();
            process.WaitForExit();
            process.Close();
            process.Dispose();
            return result;
        }
        /// <summary>
        /// Launches the tool with ClearDTC and the firewall flag; success has no body, only a fixed
        /// message.
        /// </summary>
        public ResultInformation ClearDTC(bool diagnosticFirewall)
        {
            var result = new ResultInformation();
            result.Code = "NG";
            result.Message = "Something wrong!";

            Action<string> outputDataReceived = (line) =>
            {
                if (string.IsNullOrWhiteSpace(line)) { return; }
                if (line.StartsWith("[NG]"))
                {
                    result.Code = "NG";
                    result.Message = StringUtilities.ParseMessage(line, 4);
                    return;
                }
                if (line.StartsWith("[ING]"))
                {
                    OnClearDTCNotify(this, new OnClearDTCEventArgs()
                    {
                        Code = "ING",
                        Message = StringUtilities.ParseMessage(line, 5)
                    });
                    return;
                }
                if (line.StartsWith("[OK]"))
                {
                    result.Code = "OK";
                    result.Message = "DTC cleared.";
                    return;
                }
            };
            Action<string> errorDataReceived = (line) =>
            {
                if (string.IsNullOrWhiteSpace(line)) { return; }
                result.Code = "NG";
                result.Message = line;
            };
            var devicesDirectoryName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Devices/Tactrix_J2534/");
            var fileName = Path.Combine(devicesDirectoryName, "lorvonix_console_app.exe");
            var deviceDll = Path.Combine(devicesDirectoryName, "op20pt32.dll");
            var processStartInfo = new ProcessStartInfo(fileName, $"\"{deviceDll}\" ClearDTC {(diagnosticFirewall ? 1 : 0)}");
            processStartInfo.CreateNoWindow = true;
            processStartInfo.RedirectStandardError = true;
            processStartInfo.RedirectStandardInput = true;
            processStartInfo.RedirectStandardOutput = true;
            processStartInfo.WorkingDirectory = devicesDirectoryName;
            processStartInfo.UseShellExecute = false;
            processStartInfo.WindowStyle = ProcessWindowStyle.Hidden;
            var process = Process.Start(processStartInfo);
            process.OutputDataReceived += new DataReceivedEventHandler((s, e) => outputDataReceived(e.Data));
            process.ErrorDataReceived += new DataReceivedEventHandler((s, e) => errorDataReceived(e.Data));
            process.EnableRaisingEvents = true;
            process.BeginErrorReadLine();
            process.BeginOutputReadLine();
            process.WaitForExit();
            process.Close();
            process.Dispose();
            return result;
        }
        /// <summary>
        /// Nothing to release, since each operation's process is closed and disposed before it
        /// returns; always "OK".
        /// </summary>
        public ResultInformation DisconnectAndClose()
        {
            return new ResultInformation()
            {
                Code = "OK",
                Message = "Device disconnected and closed."
            };
        }
    }
}
