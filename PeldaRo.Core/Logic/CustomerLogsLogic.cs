/*
 * Sends customer log entries to the server through ApiClient using one shared instance; the caller
 * builds the whole request.
 */
using System.Threading.Tasks;
using PeldaRo.Api.Models;
using PeldaRo.Api.Models.CustomerLogs.Add;
using PeldaRo.Api.Models.Core;
using PeldaRo.Core.Common;

namespace PeldaRo.Core.Logic
{
    public class CustomerLogsLogic : Singleton<CustomerLogsLogic>
    {
        #region "Event Handlers"



        public class CustomerLogsExecutionArgs : ExecutionArgs
        {
            public BaseRequest<CustomerLogsRequestBody> Request { get; set; }
        }

        public delegate void OnCustomerLogDelegate(object sender, CustomerLogsExecutionArgs e);

        public event OnCustomerLogDelegate OnCustomerLog;

        #endregion
        #region "Methods"

        /// <summary>
        /// The server response is discarded, so the awaited task tells the caller only that the
        /// call has finished, not whether the log was stored.
        /// </summary>
        public async Task AddLogsAsync(CustomerLogsExecutionArgs args)
        {
            await ApiClient.StartAsync<CustomerLogsRequestBody, CustomerLogsResponseBody>(args.Request);
        }

        #endregion
    }
}
