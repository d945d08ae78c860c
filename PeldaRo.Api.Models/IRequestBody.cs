namespace PeldaRo.Api.Models
{
    /// <summary>
    /// Marks a class as the body of a request sent through ApiClient.
    /// </summary>
    public interface IRequestBody
    {
    }
}
