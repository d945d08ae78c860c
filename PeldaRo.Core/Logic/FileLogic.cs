/*
 * Requests a file list from the API and passes the response to OnList subscribers instead of
 * returning it.
 */
using PeldaRo.Api.Models;
using PeldaRo.Api.Models.Core;
using PeldaRo.Api.Models.File.List;
using PeldaRo.Core.Common;
using System.Threading.Tasks;

namespace PeldaRo.Core.Logic
{
    public class FileLogic : Singleton<FileLogic>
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
            // Subscribers run synchronously on the continuation after the await; with none, the
            // response is dropped.
            OnList?.Invoke(this, new OnListEventArgs() { Response = response });
        }

        public class ListExecutionArgs : ExecutionArgs
        {
            public BaseRequest<ListRequestBody> Request { get; set; }
        }

    }
}
