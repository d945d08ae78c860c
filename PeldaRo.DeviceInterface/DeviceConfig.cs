/*
 * Settings passed to IDevice.OpenAndConnect, holding only a device name string.
 */
namespace PeldaRo.DeviceInterface
{
    public class DeviceConfig
    {
        public string DeviceName { get; set; }
    }
}
