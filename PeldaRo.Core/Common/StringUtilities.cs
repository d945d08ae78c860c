using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using PeldaRo.DeviceInterface;

namespace PeldaRo.Core.Common
{
    /// <summary>
    /// Reads the output lines of a device's console program: "[ING] text", "[PROGRESS] 45",
    /// "[OK] text" and "[NG] text".
    /// </summary>
    public static class StringUtilities
    {
        #region "Methods"

        /// <summary>
        /// The text after a prefix of prefixLength characters, trimmed: ("[OK] done", 4) gives "done".
        /// </summary>
        public static string ParseMessage(string line, int prefixLength)
        {
            return line.Substring(prefixLength).Trim();
        }

        /// <summary>
        /// One JSON object with ECUInformation's property names.
        /// </summary>
        public static ECUInformation ParseECUInformation(string json)
        {
            return JsonConvert.DeserializeObject<ECUInformation>(json);
        }

        /// <summary>
        /// A JSON array of objects with DTCInformation's property names.
        /// </summary>
        public static List<DTCInformation> ParseDTCInformationList(string json)
        {
            return JsonConvert.DeserializeObject<List<DTCInformation>>(json);
        }

        /// <summary>
        /// The first "a/b" in the message as a percentage: "Writing block 3/10" gives 30. A message
        /// without one, or with b = 0, gives 0.
        /// </summary>
        public static decimal ParsePercentageByDivision(string message)
        {
            Match match = Regex.Match(message ?? "", @"(\d+)\s*/\s*(\d+)");
            if (!match.Success || !decimal.TryParse(match.Groups[2].Value, out decimal total) || total == 0)
            {
                return 0;
            }
            return decimal.Parse(match.Groups[1].Value) * 100 / total;
        }

        /// <summary>
        /// A number such as "45" gives 45; text that is not a number gives 0.
        /// </summary>
        public static decimal ParsePercentage(string message)
        {
            return decimal.TryParse(message, NumberStyles.Number, CultureInfo.InvariantCulture, out decimal percentage) ? percentage : 0;
        }

        #endregion
    }
}
