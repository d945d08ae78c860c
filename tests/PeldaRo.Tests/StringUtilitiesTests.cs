/*
 * Checks the StringUtilities parsers that turn device console output into messages, progress
 * percentages and ECU and DTC records. The assembly attribute turns off parallel test runs, since
 * the test classes share static configuration, logic singletons and the ECU file.
 */
using PeldaRo.Core.Common;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PeldaRo.Tests
{
    public class StringUtilitiesTests
    {
        [Fact]
        public void ParseMessageTakesTheTrimmedTextAfterThePrefix()
        {
            // Length 5 skips "[ING]", and the rest is trimmed at both ends.
            Assert.Equal("Erasing ECU", StringUtilities.ParseMessage("[ING]  Erasing ECU ", 5));
        }

        [Fact]
        public void ParsePercentageByDivisionReadsBlockCounts()
        {
            // 3 of 10 blocks gives 3 / 10 × 100 = 30.
            Assert.Equal(30m, StringUtilities.ParsePercentageByDivision("Writing block 3/10"));
            // Text without a block count, or with a zero count, gives 0 rather than an error.
            Assert.Equal(0m, StringUtilities.ParsePercentageByDivision("Erasing ECU"));
            Assert.Equal(0m, StringUtilities.ParsePercentageByDivision("Writing block 3/0"));
        }

        [Fact]
        public void ParsePercentageReadsANumberElseZero()
        {
            Assert.Equal(45m, StringUtilities.ParsePercentage("45"));
            Assert.Equal(0m, StringUtilities.ParsePercentage("abc"));
        }

        [Fact]
        public void ParsersReadTheConsoleJsonFormats()
        {
            var ecu = StringUtilities.ParseECUInformation("{\"VIN\":\"V1\",\"CalibrationNumber\":\"C1\"}");
            Assert.Equal("V1", ecu.VIN);
            Assert.Equal("C1", ecu.CalibrationNumber);

            var list = StringUtilities.ParseDTCInformationList("[{\"DTCCode\":\"P0101\",\"DTCStatus\":\"Active\",\"DTCMessage\":\"MAF\"}]");
            Assert.Equal("P0101", Assert.Single(list).DTCCode);
        }
    }
}
