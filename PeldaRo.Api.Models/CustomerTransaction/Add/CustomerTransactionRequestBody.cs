/*
 * Fields for CustomerTransaction/Add. The lowercase snake-case names, and transaction_Id as
 * written, become the JSON keys. Amount is a float, and both dates are DateTime values.
 */
using System;

namespace PeldaRo.Api.Models.CustomerTransaction.Add
{
    public class CustomerTransactionRequestBody : IRequestBody
    {
        public int id { get; set; }
        public int customer_id { get; set; }
        public int file_id { get; set; }
        public DateTime transaction_start_date { get; set; }
        public DateTime completed_date { get; set; }
        public float amount { get; set; }
        public string transaction_token { get; set; }
        public string type { get; set; }
        public string status { get; set; }
        public string transaction_Id { get; set; }
    }
}
