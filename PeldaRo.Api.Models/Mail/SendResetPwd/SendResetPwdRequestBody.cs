/*
 * Request body for Mail/SendResetPwd; validation requires both the VIN and the email.
 */
using System.ComponentModel.DataAnnotations;

namespace PeldaRo.Api.Models.Mail.SendResetPwd
{
    public class SendResetPwdRequestBody : IRequestBody
    {
        [Required(ErrorMessage = "Please input your VIN!")]
        public string VIN { get; set; }

        [Required(ErrorMessage = "Please input your Email!")]
        public string Email { get; set; }
    }
}
