using System;
using System.Threading.Tasks;
using PeldaRo.Api.Models;
using PeldaRo.Api.Models.CustomerTransaction.Add;
using PeldaRo.Api.Models.CustomerTransaction.GetFileList;
using PeldaRo.Api.Models.Core;
using PeldaRo.Core.Common;

namespace PeldaRo.Core.Logic
{
    public class CustomerTransactionLogic : Singleton<CustomerTransactionLogic>
    {
        #region "Event Handlers"



        public class CustomerTransactionExecutionArgs : ExecutionArgs
        {
            public BaseRequest<CustomerTransactionRequestBody> Request { get; set; }
        }

        public delegate void OnCustomerTransactionDelegate(object sender, CustomerTransactionExecutionArgs e);

        public event OnCustomerTransactionDelegate OnCustomerTransaction;

        public class ListExecutionArgs : ExecutionArgs
        {
            public BaseRequest<ListRequestBody> Request { get; set; }
        }

        public class OnListEventArgs : EventArgs
        {
            public BaseResponse<ListResponseBody> Response { get; set; }
        }

        public delegate void OnListDelegate(object sender, OnListEventArgs e);

        public event OnListDelegate OnList;

        #endregion
        #region "Methods"

        /// <summary>
        /// Fetches the customer's transaction list and hands the full response to OnList
        /// subscribers. Nothing here filters the list or checks its content.
        /// </summary>
        public async Task ListAsync(ListExecutionArgs args)
        {
            var response = await ApiClient.StartAsync<ListRequestBody, ListResponseBody>(args.Request);
            OnList?.Invoke(this, new OnListEventArgs() { Response = response });
        }

        /// <summary>
        /// The server response is discarded, so callers cannot read the result of the add from this
        /// method.
        /// </summary>
        public async Task AddCustomerTransactionAsync(CustomerTransactionExecutionArgs args)
        {
            await ApiClient.StartAsync<CustomerTransactionRequestBody, CustomerTransactionResponseBody>(args.Request);
        }

        /// <summary>
        /// Adds a pending debit transaction for the customer and returns its token
        /// </summary>
        /// <param name="amount">The amount</param>
        /// <param name="customerId">The customer Id</param>
        /// <param name="fileId">file id</param>
        public static string CustomerTransactionAdd(double amount, string customerId, string fileId)
        {
            //Adding the customer transaction
            var transactionArgs = new CustomerTransactionExecutionArgs();
            transactionArgs.Request = new BaseRequest<CustomerTransactionRequestBody>();
            transactionArgs.Request.Body = new CustomerTransactionRequestBody();

            transactionArgs.Request.Body.amount = (float)amount;
            // A null string becomes 0. A non-numeric string throws FormatException, and a value
            // out of range throws OverflowException. The same applies to fileId below.
            transactionArgs.Request.Body.customer_id = Convert.ToInt32(customerId);
            transactionArgs.Request.Body.file_id = Convert.ToInt32(fileId);
            transactionArgs.Request.Body.transaction_start_date = DateTime.Now;
            transactionArgs.Request.Body.status = "pending";
            transactionArgs.Request.Body.type = "Debit";
            // The token is made here on the client, so it is known before the server replies. That
            // is what lets the method return it at once.
            transactionArgs.Request.Body.transaction_token = Guid.NewGuid().ToString();
            // The task is not awaited. The token is returned before the server has stored the
            // transaction, and any failure of the request is not seen by this caller.
            Singleton<CustomerTransactionLogic>.Instance.AddCustomerTransactionAsync(transactionArgs).ConfigureAwait(false);

            return transactionArgs.Request.Body.transaction_token;
        }

        #endregion
    }
}
