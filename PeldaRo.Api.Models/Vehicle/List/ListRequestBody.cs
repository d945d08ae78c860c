/*
 * Paged request for Vehicle/List, filtered by catId.
 */
namespace PeldaRo.Api.Models.Vehicle.List
{
    public class ListRequestBody : PageRequestBody
    {
        public int catId { get; set; }
    }
}
