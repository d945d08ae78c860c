/*
 * Login credentials for Account/Login. Email must be present and well formed, and Password must be
 * present. VIN has no validation attribute and defaults to an empty string.
 */
using System.ComponentModel.DataAnnotations;

namespace PeldaRo.Api.Models.Account.Login
{
    public class LoginRequestBody : IRequestBody
    {
        public string VIN { get; set; } = "";

        [Required(AllowEmptyStrings = false, ErrorMessage = "Please enter your Email!")]
        [EmailAddress(ErrorMessage = "Please enter a valid Email!")]
        public string Email { get; set; } = "";

        [Required(AllowEmptyStrings = false, ErrorMessage = "Please enter your Password!")]
        public string Password { get; set; } = "";
    }
}
