/*
 * Request body for Account/UpdatePwd, holding the old and the new password. Both are required by
 * validation.
 */
using System.ComponentModel.DataAnnotations;

namespace PeldaRo.Api.Models.Account.UpdatePwd
{
    public class UpdatePwdRequestBody : IRequestBody
    {
        [Required(ErrorMessage = "Please input your old password!")]
        public string OldPassword { get; set; }

        [Required(ErrorMessage = "Please input your new password!")]
        public string NewPassword { get; set; }
    }
}
