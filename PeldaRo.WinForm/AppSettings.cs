using System.Configuration;
using PeldaRo.Api.Models.Enums.List;

namespace PeldaRo.WinForm
{
    /// <summary>
    /// App.config's appSettings into the API's and the devices' configuration. The example
    /// (examples/PeldaRo.Example) compiles this file in, to apply the program's settings as it does.
    /// </summary>
    internal static class AppSettings
    {
        public static void Apply()
        {
            var settings = ConfigurationManager.AppSettings;
            Api.Models.Common.Configuration.ApiUrl = settings["ApiUrl"] ?? "";
            var device = settings["Device"];
            Core.Config.Configuration.SelectedDevice = string.IsNullOrWhiteSpace(device) ? null : new EnumsItem() { Code = device, Name = device };
            Core.Config.Configuration.InterBlockDelayMs = int.Parse(settings["InterBlockDelayMs"]);
            Core.Config.Configuration.WriteChunkSizeBytes = int.Parse(settings["WriteChunkSizeBytes"]);
            Core.Config.Configuration.EraseToDownloadDelayMs = int.Parse(settings["EraseToDownloadDelayMs"]);
        }
    }
}
