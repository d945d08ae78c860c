/*
 * Paged list of CustomerTransaction FileItem rows.
 */
namespace PeldaRo.Api.Models.CustomerTransaction.GetFileList
{
    public class ListResponseBody : PageResponseBody<FileItem>
    {
    }
}
