/*
 * Paged list of File/List FileItem entries.
 */
namespace PeldaRo.Api.Models.File.List
{
    public class ListResponseBody : PageResponseBody<FileItem>
    {
    }
}
