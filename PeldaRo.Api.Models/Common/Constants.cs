/*
 * ApiClient strips ModelNamespace from request type names to build endpoint paths.
 */
namespace PeldaRo.Api.Models.Common
{
    public class Constants
    {
        public const string ModelNamespace = "PeldaRo.Api.Models";
        public const string RequestModelSuffix = "RequestBody";
    }
}
