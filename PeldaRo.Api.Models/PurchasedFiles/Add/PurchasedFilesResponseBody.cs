/*
 * Response body for PurchasedFiles/Add. Its user, file, price and transaction fields differ from
 * those of the request.
 */
namespace PeldaRo.Api.Models.PurchasedFiles.Add
{
    public class PurchasedFilesResponseBody : IResponseBody
    {
        public int user_id { get; set; }        
        public int file_id { get; set; }       
        public float file_price { get; set; }        
        public string transaction_id { get; set; }
    }
}
