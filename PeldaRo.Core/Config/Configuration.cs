using PeldaRo.Api.Models.Enums.List;

namespace PeldaRo.Core.Config
{
    /// <summary>
    /// Process-wide device settings; the program fills them from its App.config at start.
    /// </summary>
    public static class Configuration
    {
        #region "Properties"

        /// <summary>
        /// The device chosen by the user; its Code picks the device in DeviceFactory, and null means
        /// none is selected.
        /// </summary>
        public static EnumsItem SelectedDevice { get; set; }

        /// <summary>
        /// Pause between two written blocks, in milliseconds.
        /// </summary>
        public static int InterBlockDelayMs { get; set; } = 0;

        /// <summary>
        /// Size of one written block, in bytes.
        /// </summary>
        public static int WriteChunkSizeBytes { get; set; } = 4096;

        /// <summary>
        /// Pause between erasing the ECU and downloading the file, in milliseconds.
        /// </summary>
        public static int EraseToDownloadDelayMs { get; set; } = 0;

        #endregion
    }
}
