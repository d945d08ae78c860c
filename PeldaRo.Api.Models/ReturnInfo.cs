/*
 * Reply shape with the same Code and Message as BaseResponse, with Code defaulting to "NG". The
 * generic form adds an unconstrained Body.
 */
namespace PeldaRo.Api.Models
{
    public class ReturnInfo
    {
        public ReturnInfo()
        {
            this.Code = "NG";
            this.Message = "";
        }

        public string Code { get; set; }
        public string Message { get; set; }
    }

    public class ReturnInfo<T> : ReturnInfo
    {
        public ReturnInfo() { }

        public T Body { get; set; }
    }
}
