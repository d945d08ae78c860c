/*
 * Requests a vehicle list from the API and raises OnList with the response rather than returning
 * it; the caller's ButtonName is copied into the event args.
 */
using PeldaRo.Api.Models;
using PeldaRo.Api.Models.Core;
using PeldaRo.Api.Models.Vehicle.List;
using PeldaRo.Core.Common;
using System.Threading.Tasks;

namespace PeldaRo.Core.Logic
{
    public class VehicleLogic : Singleton<VehicleLogic>
    {
        public event OnListDelegate OnList;
        public delegate void OnListDelegate(object sender, OnListEventArgs e);
        public class OnListEventArgs : System.EventArgs
        {
            public string ButtonName { get; set; }
            public BaseResponse<ListResponseBody> Response { get; set; }
        }

        public async Task ListAsync(ListExecutionArgs args)
        {
            var response = await ApiClient.StartAsync<ListRequestBody, ListResponseBody>(args.Request);
            // Echoing ButtonName lets one shared handler tell which button's request a response
            // answers.
            OnList?.Invoke(this, new OnListEventArgs() { ButtonName = args.ButtonName, Response = response });
        }

        public class ListExecutionArgs : ExecutionArgs
        {
            public string ButtonName { get; set; }
            public BaseRequest<ListRequestBody> Request { get; set; }
        }
    }
}
