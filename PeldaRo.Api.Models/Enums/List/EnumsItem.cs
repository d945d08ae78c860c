/*
 * One enumeration entry, given as a code and its display name.
 */
namespace PeldaRo.Api.Models.Enums.List
{
    public class EnumsItem
    {
        public string Code { get; set; }

        public string Name { get; set; }
    }
}
