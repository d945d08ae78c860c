/*
 * Paged request for CustomerTransaction/GetFileList, filtered by customer_id.
 */
namespace PeldaRo.Api.Models.CustomerTransaction.GetFileList
{
    public class ListRequestBody : PageRequestBody
    {
        public int customer_id { get; set; }
    }
}
