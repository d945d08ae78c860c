/*
 * Argument base types; the device variant adds the DeviceConfig passed to device operations.
 */
using PeldaRo.DeviceInterface;

namespace PeldaRo.Core.Logic
{
    public class ExecutionArgs { }

    public class DeviceExecutionArgs : ExecutionArgs
    {
        public DeviceConfig Config { get; set; }
    }
}
