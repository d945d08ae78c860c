/*
 * Wraps a native flashing library behind the IDevice interface: every IDevice method calls one
 * native export and turns its int status into a ResultInformation. OpenAndConnect writes the
 * device and channel handles into two instance fields, and the calls that follow read them from
 * there, so it has to run first and DisconnectAndClose last. A status above zero is a failure; the
 * code then fills Code with the number and Message with the library's last error text. Identify
 * copies a fixed-size byte structure from the native side and decodes a few of its ASCII fields
 * into an ECUInformation.
 */
using PeldaRo.DeviceInterface;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace PeldaRo.Core.Devices
{
    // Device: Tactrix Openport (J2534) - OpenPort 1.3 - OpenPort 2.0 - OpenPort 2.0 Stealth - OpenECU
    public class Tactrix_J2534_PInvoke : IDevice
    {
        // Devices

        [DllImport("Devices/Tactrix_J2534/tactrix_op_x86.dll", EntryPoint = "setDllPath", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetDllPath(string pDllPath);

        /// <summary>
        /// Handle written by the native OpenAndConnect through a ref argument and passed to
        /// ReadVersion and DisconnectAndClose; it holds 0 until a connect call has run.
        /// </summary>
        private uint pDeviceID;
        /// <summary>
        /// Channel handle written by the native OpenAndConnect; Identify, WriteTune,
        /// RecoverOEMOrStock, ReadDTC, ClearDTC and DisconnectAndClose all pass it back to the
        /// library.
        /// </summary>
        private uint pChannelId;

        /// <summary>
        /// Buffer layout the native Identify call fills in; each array is marshaled inline with the
        /// length its SizeConst gives, the same length the constructor gives it.
        /// </summary>
        public struct IdentificationData_s
        {
            /// Attempt counter available in Console mode [MSB, ..., LSB]
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 12)]
            public byte[] ProgAttemptCounter;
            /// Factory code [MSB, ..., LSB]
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public byte[] Identification;
            /// ECU calibration identification [00, cal.num.2, cal.num.1]
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
            public byte[] ECUIdentification;
            /// Part-number stamped in the ECU hardware [ASCII]
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
            public byte[] HardwarePartNumber;
            /// Part-number of the loaded software [ASCII]
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 30)]
            public byte[] SoftwarePartNumber;
            /// Hardware version [MSB, ..., LSB]
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
            public byte[] HardwareVersion;
            /// Reserved
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 9)]
            public byte[] SoftwareVersionInformation;
            /// Reserved
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
            public byte[] BootSoftwareVersion;
            /// Identification of Hardware supplier [ASCII]
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public byte[] HardwareSupplier;
            /// identification of Hardware supplier [ASCII]
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
            public byte[] HardwareSupplierId;
            /// Record of all ECU reflashes
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 100)]
            public byte[] Fingerprint;
            /// History of the 30 last flashes
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 30)]
            public byte[] FingerprintHistory;
            /// Vehicle identification number [ASCII]
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 50)]
            public byte[] VIN;

            /// <summary>
            /// Arrays are sized here as their SizeConst gives, so the native side has room to write
            /// into; a length changes in both places.
            /// </summary>
            public IdentificationData_s()
            {
                ProgAttemptCounter = new byte[12];
                Identification = new byte[4];
                ECUIdentification = new byte[3];
                HardwarePartNumber = new byte[10];
                SoftwarePartNumber = new byte[30];
                HardwareVersion = new byte[3];
                SoftwareVersionInformation = new byte[9];
                BootSoftwareVersion = new byte[3];
                HardwareSupplier = new byte[2];
                HardwareSupplierId = new byte[6];
                Fingerprint = new byte[100];
                FingerprintHistory = new byte[30];
                VIN = new byte[50];
            }
        }

#pragma warning disable CA1401 // P/Invokes should not be visible
        /// <summary>
        /// Both handles are passed by ref, so the native side writes them straight into this
        /// instance's fields when the IDevice overload calls it.
        /// </summary>
        [DllImport("Devices/Tactrix_J2534/tactrix_op_x86.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int OpenAndConnect(string pName, ref uint pDeviceID, uint Flags, uint BaudRate, ref uint pChannelID);

        /// <summary>
        /// Each StringBuilder's capacity is the size of the buffer the native side receives for
        /// that version string.
        /// </summary>
        [DllImport("Devices/Tactrix_J2534/tactrix_op_x86.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int ReadVersion(StringBuilder pApiVersion, StringBuilder pDllVersion, StringBuilder pFirmwareVersion, uint DeviceID);

        /// <summary>
        /// The struct goes by ref, so the marshaler copies its 262 bytes of inline arrays to the
        /// native side and back again after the call.
        /// </summary>
        [DllImport("Devices/Tactrix_J2534/tactrix_op_x86.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int Identify(uint pChannelID, ref IdentificationData_s pIdentificationData);

        /// <summary>
        /// The tune bytes and their length travel as separate arguments.
        /// </summary>
        [DllImport("Devices/Tactrix_J2534/tactrix_op_x86.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int WriteTune(uint pChannelID, byte[] pTuneFileBytes, uint TuneFileSize);

        [DllImport("Devices/Tactrix_J2534/tactrix_op_x86.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int WriteTuneProgress();

        [DllImport("Devices/Tactrix_J2534/tactrix_op_x86.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int RecoverOEMOrStock(uint pChannelID, byte[] pOEMOrStockFileBytes);

        [DllImport("Devices/Tactrix_J2534/tactrix_op_x86.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int RecoverOEMOrStockProgress();

        /// <summary>
        /// Returns a pointer to an ANSI string, read and released by GetLastError.
        /// </summary>
        [DllImport("Devices/Tactrix_J2534/tactrix_op_x86.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr WftGetLastError();

        [DllImport("Devices/Tactrix_J2534/tactrix_op_x86.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int ReadDTC(uint pChannelID);

        [DllImport("Devices/Tactrix_J2534/tactrix_op_x86.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int ClearDTC(uint pChannelID);

        [DllImport("Devices/Tactrix_J2534/tactrix_op_x86.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int DisconnectAndClose(uint channel_id, uint pDeviceID);
#pragma warning restore CA1401 // P/Invokes should not be visible

        /// <summary>
        /// Copies the library's last error text into a managed string and then frees the native
        /// pointer.
        /// </summary>
        public static string GetLastError()
        {
            // Errors in this class come only from this call; they are not taken from
            // Marshal.GetLastWin32Error.
            IntPtr ptr = WftGetLastError();
            string lastError = Marshal.PtrToStringAnsi(ptr);

            // Runs after PtrToStringAnsi has made its managed copy, so the returned string does
            // not depend on the freed memory.
            Marshal.FreeHGlobal(ptr);

            return lastError;
        }

        #region IDevice

        /// <summary>
        /// Registers the driver library path, then opens the device and a channel whose handles
        /// land in pDeviceID and pChannelId; deviceConfig is not read.
        /// </summary>
        public ResultInformation OpenAndConnect(DeviceConfig deviceConfig)
        {
            ResultInformation riDeviceOpen = new ResultInformation();
            string dllPath = "C:/Program Files (x86)/OpenECU/OpenPort 2.0/drivers/openport 2.0/op20pt32.dll";

            // Called before the connect call, so the path is already set when OpenAndConnect
            // reaches the native side.
            SetDllPath(dllPath);

            // Opens the device with no port name, no flags and a 500000 baud channel.
            int result = OpenAndConnect(null/*port*/, ref pDeviceID, 0/*no flags*/, 500000/*baud rate*/, ref pChannelId);

            // Only positive statuses count as failure; zero and negative values both reach the
            // success branch.
            if (result > 0)
            {
                riDeviceOpen.Code = result.ToString();
                riDeviceOpen.Message = string.Format("Error {0}", result);
                // The message from GetLastError replaces the formatted text on the line above, so
                // callers see the library's text and Code still holds the number.
                riDeviceOpen.Message = GetLastError();
                return riDeviceOpen;
            }

            riDeviceOpen.Code = "OK";
            riDeviceOpen.Message = "Device opened and connected.";

            return riDeviceOpen;
        }

        /// <summary>
        /// Identify and ReadVersion run in that order; the first failure returns early with Body
        /// left null.
        /// </summary>
        public ResultInformation<ECUInformation> Identify()
        {
            ResultInformation<ECUInformation> riIdentification = new ResultInformation<ECUInformation>();
            // The parameterless struct constructor sizes every array to its SizeConst before the
            // struct is marshaled.
            IdentificationData_s ecuInformation = new IdentificationData_s();

            int result = Identify(pChannelId, ref ecuInformation);

            if (result > 0)
            {
                riIdentification.Code = result.ToString();
                riIdentification.Message = string.Format("Error {0}", result);
                riIdentification.Message = GetLastError();
                return riIdentification;
            }

            // Each version buffer has room for 50 characters.
            StringBuilder pApiVersion = new StringBuilder(50);
            StringBuilder pDllVersion = new StringBuilder(50);
            StringBuilder pFirmwareVersion = new StringBuilder(50);

            // Takes the device handle, not the channel handle.
            result = ReadVersion(pApiVersion, pDllVersion, pFirmwareVersion, pDeviceID);

            if (result > 0)
            {
                riIdentification.Code = result.ToString();
                riIdentification.Message = string.Format("Error {0}", result);
                riIdentification.Message = GetLastError();
                return riIdentification;
            }

            riIdentification.Body = new ECUInformation();
            riIdentification.Body.APIVersion = pApiVersion.ToString();
            // The calibration number and device name come back as empty strings, not null.
            riIdentification.Body.CalibrationNumber = "";
            riIdentification.Body.DeviceName = "";
            riIdentification.Body.DriverVersion = pDllVersion.ToString();
            riIdentification.Body.FirmwareVersion = pFirmwareVersion.ToString();
            // The '\0' padding after the text is dropped. For example, an 8-character part number
            // in the 10-byte field yields an 8-character string.
            riIdentification.Body.HardwareNumber = Encoding.ASCII.GetString(ecuInformation.HardwarePartNumber).TrimEnd('\0');
            // Encoding.ASCII turns any byte above 0x7F into '?', and TrimEnd removes only trailing
            // '\0', so a zero byte inside the text stays in the string.
            riIdentification.Body.SoftwareNumber = Encoding.ASCII.GetString(ecuInformation.SoftwarePartNumber).TrimEnd('\0');
            // A 17-character VIN in the 50-byte field gives a 17-character string when the other
            // 33 bytes are zero.
            riIdentification.Body.VIN = Encoding.ASCII.GetString(ecuInformation.VIN).TrimEnd('\0');

            riIdentification.Code = "OK";
            riIdentification.Message = "Device identified.";

            return riIdentification;
        }

        /// <summary>
        /// Reads the whole file into memory and sends it to the native writer; diagnosticFirewall
        /// is not used.
        /// </summary>
        public ResultInformation WriteTune(string tuneFilePath, bool diagnosticFirewall)
        {
            ResultInformation riWriteTune = new ResultInformation();
            // A missing or unreadable file throws here and the exception reaches the caller; it
            // does not come back as an error ResultInformation.
            byte[] tuneFile = File.ReadAllBytes(tuneFilePath);

            // For example, a 1048576-byte file is passed with TuneFileSize 1048576.
            int result = WriteTune(pChannelId, tuneFile, (uint)tuneFile.Length);

            if (result > 0)
            {
                riWriteTune.Code = result.ToString();
                riWriteTune.Message = string.Format("Error {0}", result);
                riWriteTune.Message = GetLastError();
                return riWriteTune;
            }

            riWriteTune.Code = "OK";
            riWriteTune.Message = "Tune file written.";

            return riWriteTune;
        }

        /// <summary>
        /// Polls the native progress counter, which works while WriteTune is still running on
        /// another thread.
        /// </summary>
        public ResultInformation<decimal> GetWriteTuneProgress()
        {
            // The int from the library becomes a decimal Body through an implicit conversion (42
            // becomes 42m), and Code is "OK" whatever value comes back.
            return new ResultInformation<decimal>() { Body = WriteTuneProgress(), Code = "OK" };
        }

        /// <summary>
        /// Works like WriteTune, but only the byte array goes to the native side, with no separate
        /// length argument.
        /// </summary>
        public ResultInformation RecoverOEMOrStock(string oemOrStockFilePath, bool diagnosticFirewall)
        {
            ResultInformation riRecoverOEM = new ResultInformation();
            byte[] oemOrStockFile = File.ReadAllBytes(oemOrStockFilePath);

            int result = RecoverOEMOrStock(pChannelId, oemOrStockFile);

            if (result > 0)
            {
                riRecoverOEM.Code = result.ToString();
                riRecoverOEM.Message = string.Format("Error {0}", result);
                riRecoverOEM.Message = GetLastError();
                return riRecoverOEM;
            }

            riRecoverOEM.Code = "OK";
            riRecoverOEM.Message = "OEM/Stock file flashed.";

            return riRecoverOEM;
        }

        /// <summary>
        /// Polls the recovery counter the same way GetWriteTuneProgress polls the write counter,
        /// always with Code "OK".
        /// </summary>
        public ResultInformation<decimal> GetRecoverOEMOrStockProgress()
        {
            return new ResultInformation<decimal>() { Body = RecoverOEMOrStockProgress(), Code = "OK" };
        }

        /// <summary>
        /// Only the native status is checked; on success Body keeps its default.
        /// </summary>
        public ResultInformation<List<DTCInformation>> ReadDTC(bool diagnosticFirewall)
        {
            ResultInformation<List<DTCInformation>> riDTC = new ResultInformation<List<DTCInformation>>();

            int result = ReadDTC(pChannelId);

            // Uses the same positive-means-failure rule as the other wrappers.
            if (result > 0)
            {
                riDTC.Code = result.ToString();
                riDTC.Message = string.Format("Error {0}", result);
                riDTC.Message = GetLastError();
                return riDTC;
            }

            riDTC.Code = "OK";
            riDTC.Message = "DTC read.";

            return riDTC;
        }

        /// <summary>
        /// Sends the clear request on the open channel and turns its status into a
        /// ResultInformation.
        /// </summary>
        public ResultInformation ClearDTC(bool diagnosticFirewall)
        {
            ResultInformation riClrDTC = new ResultInformation();

            int result = ClearDTC(pChannelId);

            if (result > 0)
            {
                riClrDTC.Code = result.ToString();
                riClrDTC.Message = string.Format("Error {0}", result);
                riClrDTC.Message = GetLastError();
                return riClrDTC;
            }

            riClrDTC.Code = "OK";
            riClrDTC.Message = "DTC cleared.";

            return riClrDTC;
        }

        /// <summary>
        /// Closes the channel and device opened by OpenAndConnect; a status above zero returns an
        /// error result.
        /// </summary>
        public ResultInformation DisconnectAndClose()
        {
            ResultInformation riCloseDevice = new ResultInformation();

            // The channel handle comes first, then the device handle, the order the native
            // signature declares.
            int result = DisconnectAndClose(pChannelId, pDeviceID);

            if (result > 0)
            {
                riCloseDevice.Code = result.ToString();
                riCloseDevice.Message = string.Format("Error {0}", result);
                riCloseDevice.Message = GetLastError();
                return riCloseDevice;
            }

            riCloseDevice.Code = "OK";
            riCloseDevice.Message = "Device disconnected and closed.";

            return riCloseDevice;
        }
        #endregion
    }
}
