/*
 * One Base64 slice of a file, with its offset, length and total size.
 */
namespace PeldaRo.Api.Models.File.Get
{
    public class GetResponseBody : IResponseBody
    {
        public string Base64PartialContent { get; set; }
      
        public long Pos { get; set; }

        public int Count { get; set; }

        public long TotalBytes { get; set; }
    }
}
