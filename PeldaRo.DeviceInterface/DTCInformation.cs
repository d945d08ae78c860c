/*
 * Holds one DTC entry's code, status and message as strings; ReadDTC results carry lists of these.
 */
namespace PeldaRo.DeviceInterface
{
    public class DTCInformation
    {
        public string DTCCode { get; set; }
        public string DTCStatus { get; set; }
        public string DTCMessage { get; set; }
    }
}
