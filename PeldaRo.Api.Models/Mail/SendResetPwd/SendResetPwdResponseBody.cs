/*
 * Empty body returned by Mail/SendResetPwd; only Code and Message matter.
 */
namespace PeldaRo.Api.Models.Mail.SendResetPwd
{
    public class SendResetPwdResponseBody : IResponseBody
    {
    }
}
