/*
 * Paged request for File/List, filtered by type, special function and calibration number.
 */
namespace PeldaRo.Api.Models.File.List
{
    public class ListRequestBody : PageRequestBody
    {
        public string Type { get; set; }
        public string SpecialFunction { get; set; }        
        public string CalibrationNumber { get; set; }
    }
}
