/*
 * Empty body returned by Account/ResetPwd; only Code and Message matter.
 */
namespace PeldaRo.Api.Models.Account.ResetPwd
{
    public class ResetPwdResponseBody : IResponseBody
    {
    }
}
