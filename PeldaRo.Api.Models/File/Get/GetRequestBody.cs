/*
 * Asks File/Get for Count bytes of file Id starting at byte Pos. Validation rejects an Id below 1
 * and limits Pos to int.MaxValue even though Pos is a long.
 */
using System.ComponentModel.DataAnnotations;

namespace PeldaRo.Api.Models.File.Get
{
    public class GetRequestBody : IRequestBody
    {
        [Range(1, int.MaxValue, ErrorMessage = "Please input the file id!")]
        public int Id { get; set; }
        
        [Range(0, int.MaxValue, ErrorMessage = "Please input the file pos!")]
        public long Pos { get; set; }
        
        [Range(0, int.MaxValue, ErrorMessage = "Please input the reading count!")]
        public int Count { get; set; }
    }
}
