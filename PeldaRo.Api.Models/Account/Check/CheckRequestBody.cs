/*
 * Request body for Account/Check, carrying a VIN that validation requires.
 */
using System.ComponentModel.DataAnnotations;

namespace PeldaRo.Api.Models.Account.Check
{
    public class CheckRequestBody : IRequestBody
    {
        [Required(ErrorMessage = "Please input your VIN!")]
        public string VIN { get; set; }
    }
}
