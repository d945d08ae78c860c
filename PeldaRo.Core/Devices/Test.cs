using System;
using System.Collections.Generic;
using System.IO;
using PeldaRo.DeviceInterface;
using static PeldaRo.DeviceInterface.DeviceEvents;

namespace PeldaRo.Core.Devices
{
    /// <summary>
    /// An in-process device with no hardware behind it, picked by DeviceFactory for every device
    /// code but Tactrix_J2534: it answers OK and reads the files it is given.
    /// </summary>
    public class Test : IDevice
    {
        #region "Methods"

        public ResultInformation OpenAndConnect(DeviceConfig deviceConfig)
        {
            return new ResultInformation() { Code = "OK", Message = "Device opened and connected." };
        }

        /// <summary>
        /// The ECU information carries no VIN, so DeviceLogic skips the server's VIN check.
        /// </summary>
        public ResultInformation<ECUInformation> Identify()
        {
            return new ResultInformation<ECUInformation>()
            {
                Code = "OK",
                Message = "ECU identified.",
                Body = new ECUInformation() { DeviceName = "Test" }
            };
        }

        public ResultInformation WriteTune(string tuneFilePath, bool diagnosticFirewall)
        {
            return ReadInBlocks(tuneFilePath, (message, percentage) => OnWriteTuneNotify(this, new OnWriteTuneEventArgs()
            {
                Code = "ING",
                Message = message,
                Percentage = percentage
            }));
        }

        /// <summary>
        /// Progress comes only through events, as with the console device.
        /// </summary>
        public ResultInformation<decimal> GetWriteTuneProgress()
        {
            return new ResultInformation<decimal>() { Code = "OK", Body = decimal.MinusOne };
        }

        public ResultInformation RecoverOEMOrStock(string oemOrStockFilePath, bool diagnosticFirewall)
        {
            return ReadInBlocks(oemOrStockFilePath, (message, percentage) => OnRecoverOEMOrStockNotify(this, new OnRecoverOEMOrStockEventArgs()
            {
                Code = "ING",
                Message = message,
                Percentage = percentage
            }));
        }

        public ResultInformation<decimal> GetRecoverOEMOrStockProgress()
        {
            return new ResultInformation<decimal>() { Code = "OK", Body = decimal.MinusOne };
        }

        public ResultInformation<List<DTCInformation>> ReadDTC(bool diagnosticFirewall)
        {
            return new ResultInformation<List<DTCInformation>>() { Code = "OK", Message = "DTC read.", Body = new List<DTCInformation>() };
        }

        public ResultInformation ClearDTC(bool diagnosticFirewall)
        {
            return new ResultInformation() { Code = "OK", Message = "DTC cleared." };
        }

        public ResultInformation DisconnectAndClose()
        {
            return new ResultInformation() { Code = "OK", Message = "Device disconnected and closed." };
        }

        /// <summary>
        /// Reads the file in blocks of WriteChunkSizeBytes and reports each block with the
        /// percentage of bytes read; a file that can't be read answers NG with the reason.
        /// </summary>
        private ResultInformation ReadInBlocks(string filePath, Action<string, decimal> notify)
        {
            try
            {
                using (FileStream fs = File.OpenRead(filePath))
                {
                    byte[] buffer = new byte[Math.Max(1, Config.Configuration.WriteChunkSizeBytes)];
                    long readBytes = 0;
                    int count;
                    while ((count = fs.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        readBytes += count;
                        notify($"Writing {readBytes}/{fs.Length} bytes", readBytes * 100m / fs.Length);
                    }
                }
            }
            catch (Exception ex)
            {
                return new ResultInformation() { Code = "NG", Message = ex.Message };
            }
            return new ResultInformation() { Code = "OK", Message = "File written." };
        }

        #endregion
    }
}
