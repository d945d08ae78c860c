/*
 * Request body for PurchasedFiles/Add, sent with customer_id, log_message and created_date as
 * keys.
 */
using System;

namespace PeldaRo.Api.Models.PurchasedFiles.Add
{
    public class PurchasedFilesRequestBody : IRequestBody
    {
        public int customer_id { get; set; }
        public string log_message { get; set; }
        public DateTime created_date { get; set; }
    }
}
