/*
 * Paged request for PurchasedFiles/GetFileList, filtered by customer and calibration number.
 */
namespace PeldaRo.Api.Models.PurchasedFiles.GetFileList
{
    public class ListRequestBody : PageRequestBody
    {
        public int customer_id { get; set; }
        public string CalibrationNumber { get; set; }
    }
}
