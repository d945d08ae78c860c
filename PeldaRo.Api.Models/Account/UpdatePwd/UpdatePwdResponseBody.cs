/*
 * Empty body returned by Account/UpdatePwd; only Code and Message matter.
 */
namespace PeldaRo.Api.Models.Account.UpdatePwd
{
    public class UpdatePwdResponseBody : IResponseBody
    {
    }
}
