/*
 * One VIN and its model name, both defaulting to empty strings.
 */
namespace PeldaRo.Api.Models.Account.Vins
{
    public class VinItem
    {
        public string VIN { get; set; } = "";

        public string Model { get; set; } = "";
    }
}
