/*
 * Outcome record for IDevice calls: Code and Message start as empty strings, and the generic form
 * adds a typed Body.
 */
namespace PeldaRo.DeviceInterface
{
    public class ResultInformation
    {
        public string Code { get; set; }
        public string Message { get; set; }

        public ResultInformation()
        {
            Code = "";
            Message = "";
        }
    }

    public class ResultInformation<T> : ResultInformation
    {
        public T Body { get; set; }
    }
}
