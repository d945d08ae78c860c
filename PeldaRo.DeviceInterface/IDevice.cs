/*
 * Contract for a device driver: every method reports its outcome through ResultInformation's Code
 * and Message, and the generic forms add a typed Body, such as ECU details, a DTC list or a
 * decimal value.
 */
using System.Collections.Generic;

namespace PeldaRo.DeviceInterface
{
    public interface IDevice
    {
        ResultInformation OpenAndConnect(DeviceConfig deviceConfig);
        ResultInformation<ECUInformation> Identify();
        ResultInformation WriteTune(string tuneFilePath, bool diagnosticFirewall);
        /// <summary>
        /// Paired with WriteTune; the progress value comes back in Body.
        /// </summary>
        ResultInformation<decimal> GetWriteTuneProgress();
        ResultInformation RecoverOEMOrStock(string oemOrStockFilePath, bool diagnosticFirewall);
        ResultInformation<decimal> GetRecoverOEMOrStockProgress();
        ResultInformation<List<DTCInformation>> ReadDTC(bool diagnosticFirewall);
        ResultInformation ClearDTC(bool diagnosticFirewall);
        ResultInformation DisconnectAndClose();
    }
}
