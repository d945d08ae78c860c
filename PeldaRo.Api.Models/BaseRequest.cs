/*
 * Request envelope sent as JSON with a Token beside a typed Body. ApiClient fills a blank Token
 * from Configuration.Token, and validation requires Body.
 */
using System.ComponentModel.DataAnnotations;

namespace PeldaRo.Api.Models
{
    public class BaseRequest
    {        
        public string Token { get; set; }        
    }

    public class BaseRequest<TRequestBody> : BaseRequest      
        where TRequestBody : class, new()        
    {                
        [Required(ErrorMessage = "Please set the request body!")]         
        public TRequestBody Body { get; set; }        
    }    
}
