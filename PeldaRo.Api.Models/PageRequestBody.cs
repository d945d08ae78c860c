/*
 * Paging fields shared by list requests; PageIndex and PageSize default to 0. The generic form
 * adds a Condition object.
 */
namespace PeldaRo.Api.Models
{
    public class PageRequestBody : IRequestBody
    {
        public int PageIndex { get; set; }
        public int PageSize { get; set; }
    }

    public class PageRequestBody<TCondition> : PageRequestBody
        where TCondition : class, new()
    {
        public TCondition Condition { get; set; }
    }
}
