/*
 * Paged list of VinItem entries returned by Account/Vins.
 */
namespace PeldaRo.Api.Models.Account.Vins
{
    public class VinsResponseBody : PageResponseBody<VinItem>
    {
        
    }
}
