/*
 * Id-and-name pair used for nested vehicle categories.
 */
namespace PeldaRo.Api.Models
{
    public class CategoryItem
    {
        public int Id { get; set; }        
        public string Name { get; set; }
    }
}
