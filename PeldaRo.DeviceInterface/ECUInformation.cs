/*
 * Identification fields, all strings left null until set, that IDevice.Identify returns as its
 * result Body and that the OnIdentify and OnRead event args carry.
 */
namespace PeldaRo.DeviceInterface
{
    public class ECUInformation
    {
        public string APIVersion { get; set; }
        public string DeviceName { get; set; }
        public string DriverVersion { get; set; }
        public string FirmwareVersion { get; set; }
        public string VIN { get; set; }
        public string HardwareNumber { get; set; }
        public string SoftwareNumber { get; set; }
        public string CalibrationNumber { get; set; }
    }
}
