/*
 * Response envelope with a status Code and a Message, and a typed Body in the generic form. Code
 * starts as "NG" until deserialization sets it, and ApiHelper failures arrive as "Error".
 */
namespace PeldaRo.Api.Models
{
    public class BaseResponse
    {                
        public BaseResponse()
        {         
            Code = "NG";        
            Message = string.Empty;            
        }        
        public string Code { get; set; }      
        public string Message { get; set; }       
    }

    public class BaseResponse<TResponseBody> : BaseResponse       
        where TResponseBody : class, new()           
    {
        public TResponseBody Body { get; set; }
    }   
}
