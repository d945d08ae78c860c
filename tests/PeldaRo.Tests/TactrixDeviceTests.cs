/*
 * Runs DeviceLogic and SpecialFunctionLogic against the Tactrix_J2534 console, whose simulated ECU
 * is a JSON file the console reads and rewrites. EcuState keeps the file's text as first loaded
 * and writes it back, optionally with another VIN, so each test starts from the same ECU.
 * SelectTactrix also sets the static device configuration. Tests subscribe to the static
 * DeviceEvents or logic events, run one async job, and unsubscribe in finally so later tests don't
 * see stale handlers. They then assert on the captured event arguments. Tests that need the
 * account's VINs or files start ApiStandIn first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using PeldaRo.Api.Models.Enums.List;
using PeldaRo.Api.Models.File.List;
using PeldaRo.Core.Config;
using PeldaRo.Core.Devices;
using PeldaRo.Core.Logic;
using PeldaRo.DeviceInterface;
using Xunit;

namespace PeldaRo.Tests
{
    /// <summary>
    /// The simulated ECU of the console stand-in, put back as the build left it before each test.
    /// </summary>
    internal static class EcuState
    {
        /// <summary>
        /// Resolved against the test binaries' folder, so the path doesn't depend on the working
        /// directory.
        /// </summary>
        public static readonly string FilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Devices/Tactrix_J2534/ecu.json");
        /// <summary>
        /// Read once, when the class is first used and before any test has changed the file, and
        /// every Reset starts from this text.
        /// </summary>
        private static readonly string fresh = File.ReadAllText(FilePath);

        /// <summary>
        /// A non-null vin replaces only the VIN field; null keeps the one from the fresh text.
        /// </summary>
        public static void Reset(string vin = null)
        {
            var ecu = JObject.Parse(fresh);
            ecu["VIN"] = vin ?? ecu["VIN"];
            File.WriteAllText(FilePath, ecu.ToString());
        }

        /// <summary>
        /// Selects the Tactrix_J2534 device, as the program's settings do, with a fresh ECU.
        /// </summary>
        public static void SelectTactrix()
        {
            Configuration.SelectedDevice = new EnumsItem() { Code = "Tactrix_J2534", Name = "Tactrix OpenPort 2.0 (J2534)" };
            // These settings are static and stay set for later tests; the zero delays remove the
            // waits between blocks and between erase and download.
            Configuration.WriteChunkSizeBytes = 1024;
            Configuration.InterBlockDelayMs = 0;
            Configuration.EraseToDownloadDelayMs = 0;
            Reset();
        }
    }

    /// <summary>
    /// The device jobs through DeviceLogic, with device code Tactrix_J2534 and its console stand-in.
    /// </summary>
    public class TactrixDeviceTests
    {
        public TactrixDeviceTests()
        {
            // xUnit builds a new instance for each test, so every test starts with this device
            // selected and the ECU reset.
            EcuState.SelectTactrix();
        }

        [Fact]
        public async Task IdentifyAsyncParsesTheECUAndChecksItsVIN()
        {
            using (await ApiStandIn.StartAsync())
            {
                // With the demo customer signed in, the ECU's VIN is one the account has, so
                // identification answers OK with the parsed ECU.
                var e = await DeviceLogic.Instance.IdentifyAsync(new DeviceLogic.IdentifyExecutionArgs() { Config = new DeviceConfig() });
                Assert.Equal("OK", e.Code);
                Assert.Equal("WVWZZZ1JZXW000001", e.ECUInfo.VIN);
                Assert.Equal("06A906032HN", e.ECUInfo.CalibrationNumber);

                // Swaps in a VIN the account doesn't have; IdentifyAsync then answers NG, names
                // the VIN in the message and gives no ECU information.
                EcuState.Reset("WAUZZZ8E0XA000009");
                e = await DeviceLogic.Instance.IdentifyAsync(new DeviceLogic.IdentifyExecutionArgs() { Config = new DeviceConfig() });
                Assert.Equal("NG", e.Code);
                Assert.Equal("VIN=WAUZZZ8E0XA000009, This VIN is not registered to your account!", e.Message);
                Assert.Null(e.ECUInfo);
            }
        }

        [Fact]
        public async Task ReadAsyncAnswersTheECUInformation()
        {
            // The outcome is taken from the OnRead event. This test starts no ApiStandIn, so the
            // read needs no sign-in.
            DeviceEvents.OnReadEventArgs read = null;
            DeviceEvents.OnReadDelegate onRead = (s, e) => read = e;
            DeviceEvents.OnRead += onRead;
            try
            {
                await DeviceLogic.Instance.ReadAsync(new DeviceLogic.ReadExecutionArgs() { Config = new DeviceConfig() });
            }
            finally
            {
                DeviceEvents.OnRead -= onRead;
            }
            Assert.Equal("OK", read.Code);
            Assert.Equal("0261208255", read.ECUInfo.HardwareNumber);
        }

        [Fact]
        public async Task WriteTuneAsyncReportsTheBlocksThenOK()
        {
            using (await ApiStandIn.StartAsync())
            {
                var (result, events) = await TestDeviceTests.WriteTuneWithEventsAsync();
                Assert.Equal("OK", result.Code);
                Assert.Equal("File written.", result.Message);
                // 3 of 5 blocks is reported as 60 percent.
                Assert.Contains(events, e => e.Message == "Writing block 3/5" && e.Percentage == 60);
                // The closing 100 percent event carries an empty message.
                Assert.Contains(events, e => e.Message == "" && e.Percentage == 100);
            }
        }

        [Fact]
        public void WriteTuneAnswersTheConsolesReasonForAMissingFile()
        {
            // Calls the console class directly, outside DeviceLogic, with a path no test creates;
            // the console's NG reason comes back as the message.
            var result = new Tactrix_J2534_Console().WriteTune(Path.Combine(Path.GetTempPath(), "missing.hex"), false);
            Assert.Equal("NG", result.Code);
            Assert.Contains("is missing or empty", result.Message);
        }

        [Fact]
        public async Task RecoverOEMOrStockAsyncWritesTheStockFile()
        {
            using (await ApiStandIn.StartAsync())
            {
                var events = new List<(string Code, decimal Percentage)>();
                DeviceEvents.OnRecoverOEMOrStockDelegate onRecover = (s, e) => events.Add((e.Code, e.Percentage));
                DeviceEvents.OnRecoverOEMOrStock += onRecover;
                try
                {
                    // File 1 is the one the test name calls the stock file; events are kept as
                    // (code, percentage) pairs in arrival order.
                    await DeviceLogic.Instance.RecoverOEMOrStockAsync(new DeviceLogic.RecoverOEMOrStockExecutionArgs() { Config = new DeviceConfig(), FileId = 1 });
                }
                finally
                {
                    DeviceEvents.OnRecoverOEMOrStock -= onRecover;
                }
                // Progress arrives as ING events, one of which must reach 100, and the final event
                // must be OK.
                Assert.Contains(events, e => e.Code == "ING" && e.Percentage == 100);
                Assert.Equal("OK", events.Last().Code);
            }
        }

        [Fact]
        public async Task ReadDTCAsyncListsTheCodesAndClearDTCAsyncEmptiesThem()
        {
            // A list, because ReadDTC runs twice and each run is judged by its last event.
            var read = new List<DeviceEvents.OnReadDTCEventArgs>();
            DeviceEvents.OnClearDTCEventArgs clear = null;
            DeviceEvents.OnReadDTCDelegate onRead = (s, e) => read.Add(e);
            DeviceEvents.OnClearDTCDelegate onClear = (s, e) => clear = e;
            DeviceEvents.OnReadDTC += onRead;
            DeviceEvents.OnClearDTC += onClear;
            try
            {
                await DeviceLogic.Instance.ReadDTCAsync(new DeviceLogic.ReadDTCExecutionArgs() { Config = new DeviceConfig() });
                // The fresh ECU file holds these three codes, read in this order.
                Assert.Equal(new[] { "P0101", "P0420", "P0301" }, read.Last().DTCInfoList.Select(item => item.DTCCode));

                // Clearing rewrites the DTCs in the ECU file, so the next read finds none; the
                // constructor's Reset restores them for later tests.
                await DeviceLogic.Instance.ClearDTCAsync(new DeviceLogic.ClearDTCExecutionArgs() { Config = new DeviceConfig() });
                Assert.Equal("OK", clear.Code);

                await DeviceLogic.Instance.ReadDTCAsync(new DeviceLogic.ReadDTCExecutionArgs() { Config = new DeviceConfig() });
                Assert.Equal("OK", read.Last().Code);
                Assert.Empty(read.Last().DTCInfoList);
            }
            finally
            {
                DeviceEvents.OnReadDTC -= onRead;
                DeviceEvents.OnClearDTC -= onClear;
            }
        }

        [Theory]
        [InlineData(1, "OK")]
        [InlineData(0, "NG")]
        public async Task SpecialFunctionWritesTheFileChosenInItsChoosingHandler(int fileId, string lastCode)
        {
            using (await ApiStandIn.StartAsync())
            {
                var codes = new List<string>();
                bool writeStarted = false;
                // SelectedFile is set synchronously inside the CHOOSING event, which acts as the
                // user's choice; fileId 0 becomes null, so no file is chosen and DoAsync ends NG.
                SpecialFunctionLogic.OnDoDelegate onDo = (s, e) =>
                {
                    codes.Add(e.Code);
                    if (e.Code == "CHOOSING")
                    {
                        SpecialFunctionLogic.Instance.SelectedFile = fileId == 0 ? null : new FileItem() { Id = fileId };
                    }
                };
                // Any OnWriteTune event shows that a write began, which must happen only when a
                // file was chosen.
                DeviceEvents.OnWriteTuneDelegate onWriteTune = (s, e) => writeStarted = true;
                SpecialFunctionLogic.Instance.OnDo += onDo;
                DeviceEvents.OnWriteTune += onWriteTune;
                try
                {
                    await SpecialFunctionLogic.Instance.DoAsync(new SpecialFunctionLogic.DoExecutionArgs() { Config = new DeviceConfig() });
                }
                finally
                {
                    SpecialFunctionLogic.Instance.OnDo -= onDo;
                    DeviceEvents.OnWriteTune -= onWriteTune;
                }
                Assert.Equal(lastCode, codes.Last());
                Assert.Equal(fileId != 0, writeStarted);
            }
        }
    }
}
