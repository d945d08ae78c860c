/*
 * Paged reply with total count, page count and, in the generic form, DataList. DataList stays null
 * when the JSON omits it.
 */
using System.Collections.Generic;

namespace PeldaRo.Api.Models
{
    public class PageResponseBody : IResponseBody
    {	  
        public int TotalNum { get; set; }        
        public int TotalPage { get; set; }
    }

    public class PageResponseBody<TData> : PageResponseBody
        where TData : class, new()
    {
        public List<TData> DataList { get; set; }
    }   
}
