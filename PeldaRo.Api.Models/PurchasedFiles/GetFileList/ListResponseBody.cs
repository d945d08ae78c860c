/*
 * Paged list of PurchasedFiles FileItem rows.
 */
namespace PeldaRo.Api.Models.PurchasedFiles.GetFileList
{
    public class ListResponseBody : PageResponseBody<FileItem>
    {
    }
}
