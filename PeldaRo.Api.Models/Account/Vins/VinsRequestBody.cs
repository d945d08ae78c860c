/*
 * Asks Account/Vins for the VINs linked to an email address.
 */
namespace PeldaRo.Api.Models.Account.Vins
{
    public class VinsRequestBody : IRequestBody
    {
        public string Email { get; set; } = "";
    }
}
