namespace PeldaRo.Api.Models
{
    /// <summary>
    /// Marks a class as the body of a response read by ApiClient.
    /// </summary>
    public interface IResponseBody
    {
    }
}
