/*
 * Empty body returned by Account/Logout; only Code and Message matter.
 */
namespace PeldaRo.Api.Models.Account.Logout
{
    public class LogoutResponseBody : IResponseBody
    {
    }
}
