using System;

namespace PeldaRo.DeviceInterface
{
    public class DeviceEventArgs : EventArgs
    {
        /// <summary>
        /// Action result code. "OK" is success, else failure/error.
        /// </summary>
        public string Code { get; set; }
        /// <summary>
        /// Eg. if <see cref="Code"/> != "OK", this property can contains an error message.
        /// </summary>
        public string Message { get; set; }
        /// <summary>
        /// Starts as failure so an args object sent without setting Code never reads as success;
        /// Message starts empty rather than null.
        /// </summary>
        public DeviceEventArgs()
        {
            Code = "NG";
            Message = "";
        }
    }
}
