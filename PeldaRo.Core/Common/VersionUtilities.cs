using System.Reflection;

namespace PeldaRo.Core.Common
{
    /// <summary>
    /// Version text shown at the front of the program's log lines.
    /// </summary>
    public static class VersionUtilities
    {
        #region "Properties"

        /// <summary>
        /// A tag a window may set to stand before its log lines; unset by default.
        /// </summary>
        public static string WindowVersionTag { get; set; }

        /// <summary>
        /// The running program's version, for example "1.0.0.0".
        /// </summary>
        public static string ClientVersion => (Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly()).GetName().Version.ToString();

        #endregion
    }
}
