/*
 * Builds a new IDevice from the configured device code: null when no device is selected, the J2534
 * console wrapper for "Tactrix_J2534", and Test for any other code.
 */
using PeldaRo.Core.Config;
using PeldaRo.DeviceInterface;

namespace PeldaRo.Core.Devices
{
    public static class DeviceFactory
    {
        public static IDevice GetDevice()
        {
            IDevice device = null;
            if (Configuration.SelectedDevice == null)
            {
                return device;
            }
            switch (Configuration.SelectedDevice.Code)
            {
                case "Tactrix_J2534":
                    device = new Tactrix_J2534_Console();
                    break;
                default:
                    device = new Test();
                    break;
            }
            return device;
        }
    }
}
