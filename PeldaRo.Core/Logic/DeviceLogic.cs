/*
 * Runs each device operation (identify, read, tune write, OEM or stock recovery, DTC read and DTC
 * clear) and reports its outcome through the matching DeviceEvents notification. Every operation
 * gets a device from DeviceFactory, opens it with the caller's Config, runs the blocking device
 * call on a thread-pool task, disconnects, and then sends a final notification. Write and recovery
 * first download the file by id from the API in chunks into a temporary file. They then flash it
 * while a second task polls the device and reports the percentage. Each method reuses one
 * event-args object for all of its notifications, so handlers see the same instance change between
 * reports.
 */
using System;
using System.Collections.Generic;
using System.IO;
using PeldaRo.DeviceInterface;
using static PeldaRo.DeviceInterface.DeviceEvents;
using PeldaRo.Api.Models;
using PeldaRo.Api.Models.Core;
using PeldaRo.Api.Models.File;
using PeldaRo.Api.Models.File.Get;
using PeldaRo.Api.Models.Account;
using PeldaRo.Api.Models.Account.Check;
using PeldaRo.Core.Common;
using PeldaRo.Core.Devices;
using System.Threading;
using System.Threading.Tasks;

namespace PeldaRo.Core.Logic
{
    public class DeviceLogic : Singleton<DeviceLogic>
    {
        /// <summary>
        /// Returns true when the message contains "timeout" in any letter case. Null, empty or
        /// whitespace messages give false.
        /// </summary>
        static bool IsCommunicationTimeout(string message)
        {
            string s = (message ?? string.Empty).Trim();
            if (string.IsNullOrWhiteSpace(s)) return false;
            return s.IndexOf("Timeout occurred while reading or writing message", StringComparison.OrdinalIgnoreCase) >= 0 ||
                   s.IndexOf("timeout", StringComparison.OrdinalIgnoreCase) >= 0;
        }

        public class IdentifyExecutionArgs : DeviceExecutionArgs
        {
        }

        public class ReadExecutionArgs : DeviceExecutionArgs
        {
            public bool DiagnosticFirewall { get; set; }
        }

        /// <summary>
        /// FileId must be positive; it names the file that the API download fetches.
        /// DiagnosticFirewall is passed unchanged to the device's WriteTune.
        /// </summary>
        public class WriteTuneExecutionArgs : DeviceExecutionArgs
        {
            public int FileId { get; set; }
            public bool DiagnosticFirewall { get; set; }
        }

        /// <summary>
        /// FileId must be positive; it is downloaded the same way as for a tune write.
        /// DiagnosticFirewall goes to the device's RecoverOEMOrStock.
        /// </summary>
        public class RecoverOEMOrStockExecutionArgs : DeviceExecutionArgs
        {
            public int FileId { get; set; }
            public bool DiagnosticFirewall { get; set; }
        }

        /// <summary>
        /// DiagnosticFirewall is passed unchanged to the device's ReadDTC.
        /// </summary>
        public class ReadDTCExecutionArgs : DeviceExecutionArgs
        {
            public bool DiagnosticFirewall { get; set; }
        }

        /// <summary>
        /// DiagnosticFirewall is passed unchanged to the device's ClearDTC.
        /// </summary>
        public class ClearDTCExecutionArgs : DeviceExecutionArgs
        {
            public bool DiagnosticFirewall { get; set; }
        }

        /// <summary>
        /// Connects, identifies the ECU (retrying once on a timeout), disconnects and then checks a
        /// non-empty VIN with the API. ECUInfo is set only when every step returns "OK". Each exit
        /// path sends exactly one final OnIdentifyNotify with the same object it returns.
        /// </summary>
        public async Task<OnIdentifyEventArgs> IdentifyAsync(IdentifyExecutionArgs args)
        {
            OnIdentifyEventArgs e = new OnIdentifyEventArgs();

            IDevice device = DeviceFactory.GetDevice();

            // A failed connection returns at once with the connection's code and message. No
            // Identify or disconnect is attempted.
            ResultInformation retConnect = device.OpenAndConnect(args.Config);
            if (retConnect.Code != "OK")
            {
                e.Code = retConnect.Code;
                e.Message = retConnect.Message;
                DeviceEvents.OnIdentifyNotify(this, e);
                return e;
            }

            ResultInformation<ECUInformation> ret = await Task.Run(() => device.Identify());
            // Only a non-OK result whose message looks like a timeout is retried, and only once. A
            // second failure falls through to the error report below.
            if (ret.Code != "OK" && IsCommunicationTimeout(ret.Message))
            {
                DeviceEvents.OnIdentifyNotify(this, new OnIdentifyEventArgs
                {
                    Code = "ING",
                    Message = "Identify timeout detected. Retrying..."
                });

                // The device stays connected during the pause and the retry. It is closed only
                // after the final attempt.
                await Task.Delay(1200);
                ret = await Task.Run(() => device.Identify());
            }

            // The device is released before the network check, so it is not held open while the
            // API answers.
            device.DisconnectAndClose();

            if (ret.Code != "OK")
            {
                e.Code = ret.Code;
                e.Message = ret.Message;
                DeviceEvents.OnIdentifyNotify(this, e);
                return e;
            }

            // Identify already returned a valid VIN; validate it against the API.
            if (!string.IsNullOrWhiteSpace(ret.Body.VIN))
            {
                BaseRequest<CheckRequestBody> reqCheck = new BaseRequest<CheckRequestBody>();
                reqCheck.Body = new CheckRequestBody();
                reqCheck.Body.VIN = ret.Body.VIN;

                BaseResponse<CheckResponseBody> respCheck = await ApiClient.StartAsync<CheckRequestBody, CheckResponseBody>(reqCheck);
                if (respCheck.Code != "OK")
                {
                    e.Code = respCheck.Code;
                    // The VIN is prefixed to the API message so the report shows which vehicle was
                    // rejected. ECUInfo stays unset on this path.
                    e.Message = $"VIN={ret.Body.VIN}, {respCheck.Message}";
                    DeviceEvents.OnIdentifyNotify(this, e);
                    return e;
                }
            }

            // Reached when Identify succeeded and either the VIN was empty (no API check) or the
            // API answered "OK".
            e.Code = ret.Code;
            e.Message = ret.Message;
            e.ECUInfo = ret.Body;
            DeviceEvents.OnIdentifyNotify(this, e);
            return e;
        }

        /// <summary>
        /// Connects and runs the device's Identify, then reports the result through OnReadNotify
        /// rather than the identify event. There is no timeout retry and no VIN check here. Nothing
        /// is returned, so callers learn the outcome only from the notification.
        /// </summary>
        public async Task ReadAsync(ReadExecutionArgs args)
        {
            OnReadEventArgs e = new OnReadEventArgs();

            IDevice device = DeviceFactory.GetDevice();

            ResultInformation retConnect = device.OpenAndConnect(args.Config);
            if (retConnect.Code != "OK")
            {
                e.Code = retConnect.Code;
                e.Message = retConnect.Message;
                DeviceEvents.OnReadNotify(this, e);
                return;
            }

            ResultInformation<ECUInformation> ret = await Task.Run(() => device.Identify());

            // Disconnects whether Identify succeeded or not. The result's code, message and body
            // are then copied as they are.
            device.DisconnectAndClose();

            e.Code = ret.Code;
            e.Message = ret.Message;
            e.ECUInfo = ret.Body;
            DeviceEvents.OnReadNotify(this, e);
        }

        /// <summary>
        /// Downloads the file into a temporary path, connects, and flashes it while a parallel poll
        /// reports progress. It then disconnects and returns the same event object that carried the
        /// last notification.
        /// </summary>
        public async Task<OnWriteTuneEventArgs> WriteTuneAsync(WriteTuneExecutionArgs args)
        {
            OnWriteTuneEventArgs e = new OnWriteTuneEventArgs();

            // Zero and negative ids are rejected before any download or device access.
            if (args.FileId <= 0)
            {
                e.Code = "NG";
                e.Message = "File doesn't exist!";
                DeviceEvents.OnWriteTuneNotify(this, e);
                return e;
            }

            e.Code = "ING";
            e.Message = "Fetching file...";
            DeviceEvents.OnWriteTuneNotify(this, e);

            // GetTempFileName creates an empty file. OpenWrite then overwrites it from position
            // zero, and every exit path below removes it.
            string filePath = System.IO.Path.GetTempFileName();

            using (FileStream fs = File.OpenWrite(filePath))
            {
                BaseRequest<GetRequestBody> reqGet = new BaseRequest<GetRequestBody>();
                reqGet.Body = new GetRequestBody();
                reqGet.Body.Id = args.FileId;

                BaseResponse<GetResponseBody> respGet = null;
                byte[] content = null;

                // The loop asks for the next chunk from the position the server returned and stops
                // after a chunk with Count 0. For example, chunks of 4096, 4096 and 1808 bytes
                // followed by an empty one give four requests. The last progress report then reads
                // 10000/10000 bytes.
                do
                {
                    respGet = await ApiClient.StartAsync<GetRequestBody, GetResponseBody>(reqGet);
                    if (respGet.Code != "OK")
                    {
                        // The partly fetched file is closed and removed, because no later step
                        // would use it.
                        fs.Close();
                        await Task.Run(() => File.Delete(filePath));

                        e.Code = respGet.Code;
                        e.Message = respGet.Message;
                        DeviceEvents.OnWriteTuneNotify(this, e);
                        return e;
                    }

                    content = Convert.FromBase64String(respGet.Body.Base64PartialContent);
                    // Only Count bytes of the decoded chunk are written, so Count must not exceed
                    // the decoded length.
                    await fs.WriteAsync(content, 0, respGet.Body.Count);

                    // Carrying the server's Pos into the next request is what moves the download
                    // forward. Without it the same chunk would be asked for again.
                    reqGet.Body.Pos = respGet.Body.Pos;
                    e.TotalBytes = (UInt64)respGet.Body.TotalBytes;
                    e.WrittenBytes += (UInt64)respGet.Body.Count;

                    e.Code = "ING";
                    e.Message = $"Fetching file... {e.WrittenBytes}/{e.TotalBytes} bytes";
                    DeviceEvents.OnWriteTuneNotify(this, e);
                }
                while (respGet.Body.Count > 0);
            }

            e.Code = "ING";
            e.Message = "File fetched.";
            // The byte counters are zeroed so later progress and result reports do not carry
            // download sizes.
            e.TotalBytes = 0;
            e.WrittenBytes = 0;
            DeviceEvents.OnWriteTuneNotify(this, e);

            IDevice device = DeviceFactory.GetDevice();

            // The device is opened only after the whole file is on disk.
            ResultInformation retConnect = device.OpenAndConnect(args.Config);
            if (retConnect.Code != "OK")
            {
                await Task.Run(() => File.Delete(filePath));

                e.Code = retConnect.Code;
                e.Message = retConnect.Message;
                DeviceEvents.OnWriteTuneNotify(this, e);
                return e;
            }

            // The progress poll runs beside the write, so reports arrive while WriteTune blocks on
            // its own worker thread. It shares e with the flashing flow and stops once the write
            // has returned; the final report waits for it, so the two never change e at once.
            bool finished = false;
            Task poll = Task.Run(() =>
            {
                while (!Volatile.Read(ref finished))
                {
                    ResultInformation<decimal> ret = device.GetWriteTuneProgress();

                    // A progress value of -1 ends polling at once without a report.
                    if (ret.Body == -1)
                        break;

                    e.Message = "";
                    e.Percentage = ret.Body;
                    DeviceEvents.OnWriteTuneNotify(this, e);

                    // Polling ends after a 100 percent report, even if the write has not returned
                    // yet. The loop also ends when the finished flag is set.
                    if (ret.Body == 100)
                        break;
                }
            });

            // The temporary file is deleted on the worker right after WriteTune returns, before
            // the flag is raised.
            ResultInformation ret = await Task.Run(() =>
            {
                ResultInformation result = device.WriteTune(filePath, args.DiagnosticFirewall);
                File.Delete(filePath);
                return result;
            });
            // Raising the flag and then awaiting the poll ensures the poll no longer writes to e
            // before the final code and message are set.
            Volatile.Write(ref finished, true);
            await poll;

            // The device is disconnected only after the write worker and the progress poll have
            // finished, so the poll can still query it until then.
            device.DisconnectAndClose();

            // The final report keeps the last Percentage written by the poll and adds the write's
            // code and message.
            e.Code = ret.Code;
            e.Message = ret.Message;
            DeviceEvents.OnWriteTuneNotify(this, e);
            return e;
        }

        /// <summary>
        /// Follows the same download, connect, poll and flash sequence as WriteTuneAsync but calls
        /// the device's recovery. Progress goes through OnRecoverOEMOrStockNotify, and nothing is
        /// returned to the caller.
        /// </summary>
        public async Task RecoverOEMOrStockAsync(RecoverOEMOrStockExecutionArgs args)
        {
            OnRecoverOEMOrStockEventArgs e = new OnRecoverOEMOrStockEventArgs();

            if (args.FileId <= 0)
            {
                e.Code = "NG";
                e.Message = "File doesn't exist!";
                DeviceEvents.OnRecoverOEMOrStockNotify(this, e);
                return;
            }

            e.Code = "ING";
            e.Message = "Fetching file...";
            DeviceEvents.OnRecoverOEMOrStockNotify(this, e);

            string filePath = System.IO.Path.GetTempFileName();

            using (FileStream fs = File.OpenWrite(filePath))
            {
                BaseRequest<GetRequestBody> reqGet = new BaseRequest<GetRequestBody>();
                reqGet.Body = new GetRequestBody();
                reqGet.Body.Id = args.FileId;

                BaseResponse<GetResponseBody> respGet = null;
                byte[] content = null;

                do
                {
                    respGet = await ApiClient.StartAsync<GetRequestBody, GetResponseBody>(reqGet);
                    if (respGet.Code != "OK")
                    {
                        fs.Close();
                        await Task.Run(() => File.Delete(filePath));

                        // Unlike the tune write, a failed download is reported with the fixed code
                        // "NG" and the API's message, not the API's own code.
                        e.Code = "NG";
                        e.Message = respGet.Message;
                        DeviceEvents.OnRecoverOEMOrStockNotify(this, e);
                        return;
                    }

                    content = Convert.FromBase64String(respGet.Body.Base64PartialContent);
                    await fs.WriteAsync(content, 0, respGet.Body.Count);

                    reqGet.Body.Pos = respGet.Body.Pos;
                    e.TotalBytes = (UInt64)respGet.Body.TotalBytes;
                    e.WrittenBytes += (UInt64)respGet.Body.Count;

                    e.Code = "ING";
                    e.Message = $"Fetching file... {e.WrittenBytes}/{e.TotalBytes} bytes";
                    DeviceEvents.OnRecoverOEMOrStockNotify(this, e);
                }
                while (respGet.Body.Count > 0);
            }

            e.Code = "ING";
            e.Message = "File fetched.";
            e.TotalBytes = 0;
            e.WrittenBytes = 0;
            DeviceEvents.OnRecoverOEMOrStockNotify(this, e);

            IDevice device = DeviceFactory.GetDevice();

            ResultInformation retConnect = device.OpenAndConnect(args.Config);
            if (retConnect.Code != "OK")
            {
                await Task.Run(() => File.Delete(filePath));

                e.Code = retConnect.Code;
                e.Message = retConnect.Message;
                DeviceEvents.OnRecoverOEMOrStockNotify(this, e);
                return;
            }

            // The progress poll runs beside the recovery. It shares e with the recovery flow and
            // stops once the recovery has returned; the final report waits for it.
            bool finished = false;
            // The poll stops on -1, on 100, or when the recovery has returned.
            Task poll = Task.Run(() =>
            {
                while (!Volatile.Read(ref finished))
                {
                    ResultInformation<decimal> ret = device.GetRecoverOEMOrStockProgress();

                    if (ret.Body == -1)
                        break;

                    e.Message = "";
                    e.Percentage = ret.Body;
                    DeviceEvents.OnRecoverOEMOrStockNotify(this, e);

                    if (ret.Body == 100)
                        break;
                }
            });

            // The temporary file is removed inside the worker once RecoverOEMOrStock returns.
            ResultInformation ret = await Task.Run(() =>
            {
                ResultInformation result = device.RecoverOEMOrStock(filePath, args.DiagnosticFirewall);
                File.Delete(filePath);
                return result;
            });
            Volatile.Write(ref finished, true);
            await poll;

            device.DisconnectAndClose();

            e.Code = ret.Code;
            e.Message = ret.Message;
            DeviceEvents.OnRecoverOEMOrStockNotify(this, e);
        }

        /// <summary>
        /// Connects, reads the trouble codes on a worker thread, and disconnects. It then reports
        /// the code, message and DTC list through OnReadDTCNotify.
        /// </summary>
        public async Task ReadDTCAsync(ReadDTCExecutionArgs args)
        {
            OnReadDTCEventArgs e = new OnReadDTCEventArgs();

            IDevice device = DeviceFactory.GetDevice();

            ResultInformation retConnect = device.OpenAndConnect(args.Config);
            if (retConnect.Code != "OK")
            {
                e.Code = retConnect.Code;
                e.Message = retConnect.Message;
                DeviceEvents.OnReadDTCNotify(this, e);
                return;
            }

            // The list is copied as the device returned it, even when the code is not "OK".
            ResultInformation<List<DTCInformation>> ret = await Task.Run(() => device.ReadDTC(args.DiagnosticFirewall));

            device.DisconnectAndClose();

            e.Code = ret.Code;
            e.Message = ret.Message;
            e.DTCInfoList = ret.Body;
            DeviceEvents.OnReadDTCNotify(this, e);
        }

        /// <summary>
        /// Connects, clears trouble codes on a worker thread and disconnects. Only the code and
        /// message are reported, through OnClearDTCNotify.
        /// </summary>
        public async Task ClearDTCAsync(ClearDTCExecutionArgs args)
        {
            OnClearDTCEventArgs e = new OnClearDTCEventArgs();

            IDevice device = DeviceFactory.GetDevice();

            ResultInformation retConnect = device.OpenAndConnect(args.Config);
            if (retConnect.Code != "OK")
            {
                e.Code = retConnect.Code;
                e.Message = retConnect.Message;
                DeviceEvents.OnClearDTCNotify(this, e);
                return;
            }

            ResultInformation ret = await Task.Run(() => device.ClearDTC(args.DiagnosticFirewall));

            device.DisconnectAndClose();

            e.Code = ret.Code;
            e.Message = ret.Message;
            DeviceEvents.OnClearDTCNotify(this, e);
        }
    }
}
