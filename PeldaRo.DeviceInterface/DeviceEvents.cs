using PeldaRo.DeviceInterface;
using System.Collections.Generic;

namespace PeldaRo.DeviceInterface
{
    /// <summary>
    /// Static events are shared by every device instance in the process, so listeners get notices
    /// from any sender and stay subscribed until they remove themselves.
    /// </summary>
    public static class DeviceEvents
    {
        /// <summary>
        /// Delegate for function <see cref="OnIdentifyNotify(object, OnIdentifyEventArgs)"/>
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public delegate void OnIdentifyDelegate(object sender, OnIdentifyEventArgs e);

        /// <summary>
        /// EventHandler for OnIdentify event.
        /// </summary>
        public static event OnIdentifyDelegate OnIdentify;

        /// <summary>
        /// Internal notifier.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public static void OnIdentifyNotify(object sender, OnIdentifyEventArgs e)
        {
            // The null-conditional call makes notifying with no subscribers a no-op instead of a
            // NullReferenceException; handlers run synchronously on the caller's thread.
            OnIdentify?.Invoke(sender, e);
        }

        /// <summary>
        /// Event args for OnIdentify event.
        /// </summary>
        public class OnIdentifyEventArgs : DeviceEventArgs
        {
            /// <summary>
            /// Filled in when the identify step ends; may be null if Code is not "OK".
            /// </summary>
            public ECUInformation ECUInfo { get; set; }
            public OnIdentifyEventArgs()
            {
            }
        }

        /// <summary>
        /// Delegate for function <see cref="OnReadNotify(object, OnReadEventArgs)"/>
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public delegate void OnReadDelegate(object sender, OnReadEventArgs e);

        /// <summary>
        /// EventHandler for OnRead event.
        /// </summary>
        public static event OnReadDelegate OnRead;

        /// <summary>
        /// Internal notifier.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public static void OnReadNotify(object sender, OnReadEventArgs e)
        {
            // Same pattern as OnIdentifyNotify: a no-op when nobody is subscribed.
            OnRead?.Invoke(sender, e);
        }

        /// <summary>
        /// Event args for OnRead event.
        /// </summary>
        public class OnReadEventArgs : DeviceEventArgs
        {
            /// <summary>
            /// Carries the same ECU details type as identify, set once the read finishes.
            /// </summary>
            public ECUInformation ECUInfo { get; set; }
            public OnReadEventArgs()
            {
            }
        }

        /// <summary>
        /// Delegate for function <see cref="OnWriteTuneNotify(object, OnWriteTuneEventArgs)"/>
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public delegate void OnWriteTuneDelegate(object sender, OnWriteTuneEventArgs e);

        /// <summary>
        /// EventHandler for OnWriteTune event.
        /// </summary>
        public static event OnWriteTuneDelegate OnWriteTune;

        /// <summary>
        /// Internal notifier.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public static void OnWriteTuneNotify(object sender, OnWriteTuneEventArgs e)
        {
            // May be raised many times during one write to report progress, not just once at the
            // end.
            OnWriteTune?.Invoke(sender, e);
        }

        /// <summary>
        /// Event args for OnWriteTune event.
        /// </summary>
        public class OnWriteTuneEventArgs : DeviceEventArgs
        {
            /// <summary>
            /// The totalbyte of tune to be written
            /// </summary>
            public ulong TotalBytes { get; set; }

            /// <summary>
            /// The byte written so far.
            /// </summary>
            public ulong WrittenBytes { get; set; }

            /// <summary>
            /// <see cref="WrittenBytes"/> / <see cref="TotalBytes"/> in percentage.
            /// </summary>
            public decimal Percentage { get; set; }
            /// <summary>
            /// TotalBytes and WrittenBytes start at zero, so a percentage computed from them must
            /// guard against dividing by zero. Example: 524288 of 1048576 bytes gives 50.
            /// </summary>
            public OnWriteTuneEventArgs()
            {
            }
        }


        /// <summary>
        /// Delegate for function <see cref="OnRecoverOEMOrStockNotify(object, OnRecoverOEMOrStockEventArgs)"/>
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public delegate void OnRecoverOEMOrStockDelegate(object sender, OnRecoverOEMOrStockEventArgs e);

        /// <summary>
        /// EventHandler for OnRecoverOEMOrStock event.
        /// </summary>
        public static event OnRecoverOEMOrStockDelegate OnRecoverOEMOrStock;

        /// <summary>
        /// Internal notifier.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public static void OnRecoverOEMOrStockNotify(object sender, OnRecoverOEMOrStockEventArgs e)
        {
            // Raised while restoring the stock file, following the same progress pattern as the
            // tune write.
            OnRecoverOEMOrStock?.Invoke(sender, e);
        }

        /// <summary>
        /// Event args for OnRecoverOEMOrStock event.
        /// </summary>
        public class OnRecoverOEMOrStockEventArgs : DeviceEventArgs
        {
            /// <summary>
            /// The totalbyte of tune to be recovering
            /// </summary>
            public ulong TotalBytes { get; set; }

            /// <summary>
            /// The byte written so far.
            /// </summary>
            public ulong WrittenBytes { get; set; }

            /// <summary>
            /// <see cref="WrittenBytes"/> / <see cref="TotalBytes"/> in percentage.
            /// </summary>
            public decimal Percentage { get; set; }
            /// <summary>
            /// Progress fields mirror OnWriteTuneEventArgs; Percentage is set by the sender and is
            /// not computed from the byte counts here.
            /// </summary>
            public OnRecoverOEMOrStockEventArgs()
            {
            }
        }

        /// <summary>
        /// Delegate for function <see cref="OnReadDTCNotify(object, OnReadDTCEventArgs)"/>
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public delegate void OnReadDTCDelegate(object sender, OnReadDTCEventArgs e);

        /// <summary>
        /// EventHandler for OnReadDTC event.
        /// </summary>
        public static event OnReadDTCDelegate OnReadDTC;

        /// <summary>
        /// Internal notifier.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public static void OnReadDTCNotify(object sender, OnReadDTCEventArgs e)
        {
            // Handlers receive the fault code list in the args; check Code before reading it.
            OnReadDTC?.Invoke(sender, e);
        }

        /// <summary>
        /// Event args for OnReadDTC event.
        /// </summary>
        public class OnReadDTCEventArgs : DeviceEventArgs
        {
            /// <summary>
            /// Not initialised by the constructor, so it is null unless the sender assigns a list;
            /// an empty list means no fault codes were returned.
            /// </summary>
            public List<DTCInformation> DTCInfoList { get; set; }
            public OnReadDTCEventArgs()
            {
            }
        }

        /// <summary>
        /// Delegate for function <see cref="OnClearDTCNotify(object, OnClearDTCEventArgs)"/>
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public delegate void OnClearDTCDelegate(object sender, OnClearDTCEventArgs e);

        /// <summary>
        /// EventHandler for OnClearDTC event.
        /// </summary>
        public static event OnClearDTCDelegate OnClearDTC;

        /// <summary>
        /// Internal notifier.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public static void OnClearDTCNotify(object sender, OnClearDTCEventArgs e)
        {
            // Clear carries only Code and Message; no fault code data comes back with it.
            OnClearDTC?.Invoke(sender, e);
        }

        /// <summary>
        /// Event args for OnClearDTC event.
        /// </summary>
        public class OnClearDTCEventArgs : DeviceEventArgs
        {
            /// <summary>
            /// Adds nothing to DeviceEventArgs; Code stays "NG" unless the sender sets it.
            /// </summary>
            public OnClearDTCEventArgs()
            {
            }
        }
    }
}
