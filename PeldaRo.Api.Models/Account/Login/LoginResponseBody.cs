/*
 * Carries the token issued by Account/Login after a successful sign-in.
 */
using System.ComponentModel.DataAnnotations;

namespace PeldaRo.Api.Models.Account.Login
{
    public class LoginResponseBody : IResponseBody
    {
        public string Token { get; set; }
    }
}
