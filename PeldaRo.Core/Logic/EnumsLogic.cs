/*
 * Fetches an enums list from the API and delivers the response only through the OnList event;
 * ListAsync completes after the subscribers have run, since they are invoked synchronously after
 * the await.
 */
using PeldaRo.Api.Models;
using PeldaRo.Api.Models.Core;
using PeldaRo.Api.Models.Enums.List;
using PeldaRo.Core.Common;
using System.Threading.Tasks;

namespace PeldaRo.Core.Logic
{
    public class EnumsLogic : Singleton<EnumsLogic>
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
            // With no subscriber the response is simply discarded.
            OnList?.Invoke(this, new OnListEventArgs() { Response = response });
        }

        public class ListExecutionArgs : ExecutionArgs
        {
            public BaseRequest<ListRequestBody> Request { get; set; }
        }

    }
}
