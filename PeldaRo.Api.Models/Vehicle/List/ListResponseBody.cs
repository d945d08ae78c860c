/*
 * Paged list of VehicleItem rows returned by Vehicle/List.
 */
namespace PeldaRo.Api.Models.Vehicle.List
{
    public class ListResponseBody : PageResponseBody<VehicleItem>
    {
    }
}
