/*
 * Runs DeviceLogic with the "Test" device that DeviceFactory returns for that code. The
 * constructor, run before each test, selects that device in the static Configuration.
 * WriteTuneWithEventsAsync, used here and by the Tactrix tests, subscribes to OnWriteTune and
 * writes file 2 through whichever device is selected. It then returns the result with every event
 * raised, unsubscribing even when the write throws.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using PeldaRo.Api.Models.Enums.List;
using PeldaRo.Core.Config;
using PeldaRo.Core.Devices;
using PeldaRo.Core.Logic;
using PeldaRo.DeviceInterface;
using Xunit;

namespace PeldaRo.Tests
{
    /// <summary>
    /// DeviceLogic with device code "Test", as DeviceFactory picks it.
    /// </summary>
    public class TestDeviceTests
    {
        public TestDeviceTests()
        {
            // A static setting shared with other test classes, so each test sets it again.
            Configuration.SelectedDevice = new EnumsItem() { Code = "Test", Name = "Test" };
        }

        [Fact]
        public void GetDeviceAnswersNullWhenNoDeviceIsSelected()
        {
            // With no device selected, the factory answers null rather than throwing.
            Configuration.SelectedDevice = null;
            Assert.Null(DeviceFactory.GetDevice());
        }

        [Fact]
        public async Task IdentifyAsyncAnswersTheTestDevice()
        {
            var e = await DeviceLogic.Instance.IdentifyAsync(new DeviceLogic.IdentifyExecutionArgs() { Config = new DeviceConfig() });
            Assert.Equal("OK", e.Code);
            Assert.Equal("Test", e.ECUInfo.DeviceName);
        }

        [Fact]
        public async Task ReadDTCAsyncThenClearDTCAsyncAnswerOK()
        {
            DeviceEvents.OnReadDTCEventArgs read = null;
            DeviceEvents.OnClearDTCEventArgs clear = null;
            DeviceEvents.OnReadDTCDelegate onRead = (s, e) => read = e;
            DeviceEvents.OnClearDTCDelegate onClear = (s, e) => clear = e;
            DeviceEvents.OnReadDTC += onRead;
            DeviceEvents.OnClearDTC += onClear;
            try
            {
                await DeviceLogic.Instance.ReadDTCAsync(new DeviceLogic.ReadDTCExecutionArgs() { Config = new DeviceConfig() });
                await DeviceLogic.Instance.ClearDTCAsync(new DeviceLogic.ClearDTCExecutionArgs() { Config = new DeviceConfig() });
            }
            finally
            {
                DeviceEvents.OnReadDTC -= onRead;
                DeviceEvents.OnClearDTC -= onClear;
            }
            Assert.Equal("OK", read.Code);
            // The Test device reports an empty DTC list.
            Assert.Empty(read.DTCInfoList);
            Assert.Equal("OK", clear.Code);
        }

        [Fact]
        public async Task WriteTuneAsyncRefusesFileIdZero()
        {
            // No Config and no ApiStandIn are given: FileId 0 is refused without either.
            var e = await DeviceLogic.Instance.WriteTuneAsync(new DeviceLogic.WriteTuneExecutionArgs() { FileId = 0 });
            Assert.Equal("NG", e.Code);
            Assert.Equal("File doesn't exist!", e.Message);
        }

        [Fact]
        public async Task WriteTuneAsyncFetchesTheFileInChunksThenWritesIt()
        {
            using (await ApiStandIn.StartAsync())
            {
                var (result, events) = await WriteTuneWithEventsAsync();
                Assert.Equal("OK", result.Code);
                // The test expects at least three fetch events, and the last must count all 5049
                // bytes as both written and total.
                var fetched = events.Where(e => e.Message.StartsWith("Fetching file... ")).ToList();
                Assert.True(fetched.Count >= 3);
                Assert.Equal(5049UL, fetched.Last().WrittenBytes);
                Assert.Equal(5049UL, fetched.Last().TotalBytes);
                // After fetching, the Writing events must end at 100 percent.
                Assert.Equal(100m, events.Last(e => e.Message.StartsWith("Writing ")).Percentage);
            }
        }

        /// <summary>
        /// WriteTuneAsync of file 2 through the selected device, with every OnWriteTune event it raised.
        /// </summary>
        internal static async Task<(DeviceEvents.OnWriteTuneEventArgs Result, List<(string Code, string Message, ulong WrittenBytes, ulong TotalBytes, decimal Percentage)> Events)> WriteTuneWithEventsAsync()
        {
            // The tuples copy each event's fields at the moment it is raised.
            var events = new List<(string Code, string Message, ulong WrittenBytes, ulong TotalBytes, decimal Percentage)>();
            DeviceEvents.OnWriteTuneDelegate onWriteTune = (s, e) => events.Add((e.Code, e.Message, e.WrittenBytes, e.TotalBytes, e.Percentage));
            DeviceEvents.OnWriteTune += onWriteTune;
            try
            {
                // The finally block unsubscribes only after the awaited write completes, so every
                // event of the write is caught and none reach later tests.
                return (await DeviceLogic.Instance.WriteTuneAsync(new DeviceLogic.WriteTuneExecutionArgs() { Config = new DeviceConfig(), FileId = 2 }), events);
            }
            finally
            {
                DeviceEvents.OnWriteTune -= onWriteTune;
            }
        }
    }
}
