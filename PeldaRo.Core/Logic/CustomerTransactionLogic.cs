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
        /// Answers the server's response, so callers can tell whether the transaction was stored.
        /// </summary>
        public async Task<BaseResponse<CustomerTransactionResponseBody>> AddCustomerTransactionAsync(CustomerTransactionExecutionArgs args)
        {
            return await ApiClient.StartAsync<CustomerTransactionRequestBody, CustomerTransactionResponseBody>(args.Request);
        }

        /// <summary>
        /// Adds a pending debit transaction for the customer and returns its token once the server
        /// has stored it, or null when the server did not
        /// </summary>
        /// <param name="amount">The amount</param>
        /// <param name="customerId">The customer Id</param>
        /// <param name="fileId">file id</param>
        public static async Task<string> CustomerTransactionAdd(double amount, string customerId, string fileId)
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
            // The token is made here on the client and sent with the transaction.
            transactionArgs.Request.Body.transaction_token = Guid.NewGuid().ToString();
            // The token is returned only after the server has stored the transaction.
            var response = await Singleton<CustomerTransactionLogic>.Instance.AddCustomerTransactionAsync(transactionArgs);

            return response.Code == "OK" ? transactionArgs.Request.Body.transaction_token : null;
        }

        #endregion
    }
}
