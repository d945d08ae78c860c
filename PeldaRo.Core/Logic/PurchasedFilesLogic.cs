/*
 * Fetches the purchased-file list through the API's GetFileList models and hands the response to
 * OnList subscribers; the returned task carries no data.
 */
using PeldaRo.Api.Models;
using PeldaRo.Api.Models.Core;
using PeldaRo.Api.Models.PurchasedFiles.GetFileList;
using PeldaRo.Core.Common;
using System.Threading.Tasks;

namespace PeldaRo.Core.Logic
{
    public class PurchasedFilesLogic : Singleton<PurchasedFilesLogic>
    {
        public event OnListDelegate OnList;
        public delegate void OnListDelegate(object sender, OnListEventArgs e);
        public class OnListEventArgs : System.EventArgs
        {
            public BaseResponse<ListResponseBody> Response { get; set; }
        }

        public async Task ListAsync(ListExecutionArgs args)
        {
            var response = await ApiClient.StartAsync<ListRequestBody, ListResponseBody>(args.Request);
            // Whatever response StartAsync returns is forwarded unchecked; if the call throws, no
            // event is raised and the exception surfaces through the task.
            OnList?.Invoke(this, new OnListEventArgs() { Response = response });
        }

        public class ListExecutionArgs : ExecutionArgs
        {
            public BaseRequest<ListRequestBody> Request { get; set; }
        }
    }
}
