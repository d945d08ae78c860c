/*
 * Request body for Account/ResetPwd. It needs the VIN, the email, the code sent to that mailbox
 * and a new password. Validation rejects any of the four when it is missing.
 */
using System.ComponentModel.DataAnnotations;

namespace PeldaRo.Api.Models.Account.ResetPwd
{
    public class ResetPwdRequestBody : IRequestBody
    {
        [Required(ErrorMessage = "Please input your VIN!")]
        public string VIN { get; set; }

        [Required(ErrorMessage = "Please input your Email!")]
        public string Email { get; set; }

        [Required(ErrorMessage = "Please input the sent Code in your mailbox!")]
        public string Code { get; set; }

        [Required(ErrorMessage = "Please input your new password!")]
        public string Password { get; set; }
    }
}
