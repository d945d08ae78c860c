/*
 * Runs a special-function job as one sequence: identify the ECU, ask for a file, then write it,
 * reporting each step through OnDo. One event-args object is reused and mutated between raises, so
 * subscribers must read Code and Message during the callback. The file choice is read from the
 * shared SelectedFile field right after the "CHOOSING" event, so a handler has to set it
 * synchronously.
 */
using PeldaRo.Api.Models.Enums.List;
using PeldaRo.Api.Models.File.List;
using PeldaRo.Core.Common;
using PeldaRo.DeviceInterface;
using System.Threading.Tasks;

namespace PeldaRo.Core.Logic
{
    public class SpecialFunctionLogic : Singleton<SpecialFunctionLogic>
    {
        public FileItem SelectedFile = null;
        public event OnDoDelegate OnDo;
        public delegate void OnDoDelegate(object sender, OnDoEventArgs e);
        public class OnDoEventArgs : DeviceEventArgs
        {

        }

        public async Task DoAsync(DoExecutionArgs args)
        {
            var e = new OnDoEventArgs();
            e.Code = "ING"; e.Message = "Starting to identify...";
            OnDo?.Invoke(this, e);

            var identifyEventArgs = await DeviceLogic.Instance.IdentifyAsync(new DeviceLogic.IdentifyExecutionArgs()
            {
                Config = args.Config
            });
            // Any code but "OK" stops the run before a file is requested.
            if (identifyEventArgs.Code != "OK")
            {
                e.Code = "NG"; e.Message = "";
                OnDo?.Invoke(this, e);
                return;
            }

            e.Code = "CHOOSING"; e.Message = "";
            OnDo?.Invoke(this, e);

            // With no selection the run ends with "NG" and an empty message, as an identify failure
            // does.
            if (SelectedFile == null)
            {
                e.Code = "NG"; e.Message = "";
                OnDo?.Invoke(this, e);
                return;
            }
            // Pinned to a local because the next OnDo handler could reassign the shared field
            // before the write starts.
            var selectedFile = SelectedFile;

            e.Code = "ING"; e.Message = "Starting to write file...";
            OnDo?.Invoke(this, e);

            var writeTuneEventArgs = await DeviceLogic.Instance.WriteTuneAsync(new DeviceLogic.WriteTuneExecutionArgs()
            {
                Config = args.Config,
                DiagnosticFirewall = args.DiagnosticFirewall,
                FileId = selectedFile.Id
            });
            if (writeTuneEventArgs.Code != "OK")
            {
                e.Code = "NG"; e.Message = "Stopped to write file.";
                OnDo?.Invoke(this, e);
                return;
            }

            // Two raises close a success: a final status text as "ING", then a bare "OK".
            e.Code = "ING"; e.Message = "Finished to write file.";
            OnDo?.Invoke(this, e);

            e.Code = "OK"; e.Message = "";
            OnDo?.Invoke(this, e);
        }

        public class DoExecutionArgs : DeviceExecutionArgs
        {
            public EnumsItem SpecialFunction { get; set; }
            public bool DiagnosticFirewall { get; set; } = false;

        }
    }
}
