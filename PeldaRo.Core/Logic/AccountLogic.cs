/*
 * Wraps login, logout and password change behind one shared instance. Each method sends the
 * caller's prepared request through ApiClient, updates Configuration.Token when the call affects
 * the session, and then raises its own event with the server response. The tasks return no value,
 * so callers subscribe to the events first to see results. Login and logout both write the token,
 * so the value left in Configuration depends on which of them ran last.
 */
using System;
using System.Threading.Tasks;
using PeldaRo.Api.Models;
using PeldaRo.Api.Models.Account.Login;
using PeldaRo.Api.Models.Account.Logout;
using PeldaRo.Api.Models.Account.UpdatePwd;
using PeldaRo.Api.Models.Common;
using PeldaRo.Api.Models.Core;
using PeldaRo.Core.Common;

namespace PeldaRo.Core.Logic
{
    public class AccountLogic : Singleton<AccountLogic>
    {
        #region "Event Handlers"



        /// <summary>
        /// Carries the login request built by the caller; LoginAsync sends it unchanged.
        /// </summary>
        public class LoginExecutionArgs : ExecutionArgs
        {
            public BaseRequest<LoginRequestBody> Request { get; set; }
        }

        public class OnLoginEventArgs : EventArgs
        {
            public BaseResponse<LoginResponseBody> Response { get; set; }
        }

        public delegate void OnLoginDelegate(object sender, OnLoginEventArgs e);

        public event OnLoginDelegate OnLogin;

        public class LogoutExecutionArgs : ExecutionArgs
        {
            public BaseRequest<LogoutRequestBody> Request { get; set; }
        }

        public class OnLogoutEventArgs : EventArgs
        {
            public BaseResponse Response { get; set; }
        }

        public delegate void OnLogoutDelegate(object sender, OnLogoutEventArgs e);

        public event OnLogoutDelegate OnLogout;

        public class UpdatePwdExecutionArgs : ExecutionArgs
        {
            public BaseRequest<UpdatePwdRequestBody> Request { get; set; }
        }

        public class OnUpdatePwdEventArgs : EventArgs
        {
            public BaseResponse Response { get; set; }
        }

        public delegate void OnUpdatePwdDelegate(object sender, OnUpdatePwdEventArgs e);

        public event OnUpdatePwdDelegate OnUpdatePwd;

        #endregion
        #region "Properties"

        public string VIN { get; set; }
        public string Email { get; set; }
        public string SpecialFunctionsPassword { get; set; } = "fe75389ba6e6e609944baa91419831a1acaf1a620d8d3f18c94e901608db7663";

        #endregion
        #region "Methods"

        public async Task LoginAsync(LoginExecutionArgs args)
        {
            var response = await ApiClient.StartAsync<LoginRequestBody, LoginResponseBody>(args.Request);
            // The token is replaced only when the server returns a body; otherwise any token from
            // an earlier login stays in place.
            if (response.Body != null)
            {
                Configuration.Token = response.Body.Token;
            }
            // Raised after the token is stored, so handlers can already read the new
            // Configuration.Token; it is also raised for bodiless responses, so handlers must
            // check Response themselves.
            OnLogin?.Invoke(this, new OnLoginEventArgs() { Response = response });
        }

        public async Task LogoutAsync(LogoutExecutionArgs args)
        {
            var response = await ApiClient.StartAsync<LogoutRequestBody, LogoutResponseBody>(args.Request);
            // Cleared once the server call completes, whatever the response says, so the client
            // ends its session locally even if the server reports an error.
            Configuration.Token = "";
            OnLogout?.Invoke(this, new OnLogoutEventArgs() { Response = response });
        }

        public async Task UpdatePwdAsync(UpdatePwdExecutionArgs args)
        {
            var response = await ApiClient.StartAsync<UpdatePwdRequestBody, UpdatePwdResponseBody>(args.Request);
            // A password change leaves Configuration.Token untouched; its outcome reaches callers
            // only through this event.
            OnUpdatePwd?.Invoke(this, new OnUpdatePwdEventArgs() { Response = response });
        }

        #endregion
    }
}
