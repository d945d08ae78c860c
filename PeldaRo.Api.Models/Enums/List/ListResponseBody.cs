/*
 * Paged list of EnumsItem entries returned by Enums/List.
 */
namespace PeldaRo.Api.Models.Enums.List
{
    public class ListResponseBody : PageResponseBody<EnumsItem>
    {
    }
}
