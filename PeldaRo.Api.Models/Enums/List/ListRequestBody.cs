/*
 * Paged request for Enums/List, filtered by a parent code.
 */
namespace PeldaRo.Api.Models.Enums.List
{
    public class ListRequestBody : PageRequestBody
    {
        public string ParentCode { get; set; }
    }
}
