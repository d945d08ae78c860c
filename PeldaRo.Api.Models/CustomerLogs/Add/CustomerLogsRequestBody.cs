/*
 * Request body for CustomerLogs/Add; the snake-case names are sent as JSON keys as written.
 */
using System;
namespace PeldaRo.Api.Models.CustomerLogs.Add
{
    public class CustomerLogsRequestBody : IRequestBody
    {
        public int customer_id { get; set; }
        public string log_message { get; set; }
        public DateTime created_date { get; set; }
    }
}
