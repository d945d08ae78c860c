/*
 * Empty request body whose namespace maps the call to Account/Logout.
 */
namespace PeldaRo.Api.Models.Account.Logout
{
    public class LogoutRequestBody : IRequestBody
    {
    }
}
