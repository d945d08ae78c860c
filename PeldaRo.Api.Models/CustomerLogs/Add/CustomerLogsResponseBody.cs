/*
 * Response body for CustomerLogs/Add, with the same three fields as its request body.
 */
using System;

namespace PeldaRo.Api.Models.CustomerLogs.Add
{
    public class CustomerLogsResponseBody : IResponseBody
    {
        public int customer_id { get; set; }
        public string log_message { get; set; }
        public DateTime created_date { get; set; }
    }
}
