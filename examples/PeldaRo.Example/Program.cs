using System;
using System.Collections;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PeldaRo.Api.Models;
using PeldaRo.Api.Models.Account.Login;
using PeldaRo.Api.Models.Account.Logout;
using PeldaRo.Api.Models.Account.UpdatePwd;
using PeldaRo.Api.Models.Core;
using PeldaRo.Core.Logic;
using PeldaRo.DeviceInterface;

namespace PeldaRo.Example
{
    /// <summary>
    /// One library call a run, for the calls no window starts:
    /// mono PeldaRo.Example.exe EMAIL PASSWORD VERB [ARGS]
    /// </summary>
    public static class Program
    {
        #region "Properties"

        private const string Usage = "mono PeldaRo.Example.exe EMAIL PASSWORD VERB [ARGS], VERB one of: identify | read | write FILEID | recover FILEID | vehicles CATID | enums PARENTCODE | transactions | password OLD NEW | logout | call API.NAME [KEY=VALUE ...]";

        #endregion
        #region "Methods"

        /// <summary>
        /// Applies the settings and signs in as the program does, makes the call, and prints the
        /// answer's Code, Message and body; exits 0 when the Code is OK.
        /// </summary>
        public static async Task<int> Main(string[] args)
        {
            // Fewer than three arguments, like an unknown verb, print the usage and return 2; 1
            // means a Code other than OK.
            if (args.Length < 3)
            {
                Console.WriteLine(Usage);
                return 2;
            }
            WinForm.AppSettings.Apply();

            // The event handlers set this; verbs that break out of the switch print it after the
            // switch.
            BaseResponse response = null;
            object body = null;
            AccountLogic.Instance.OnLogin += (s, e) => response = e.Response;
            await AccountLogic.Instance.LoginAsync(new AccountLogic.LoginExecutionArgs()
            {
                Request = new BaseRequest<LoginRequestBody>() { Body = new LoginRequestBody() { Email = args[0], Password = args[1] } }
            });
            // A refused sign-in is printed like any answer and exits 1.
            if (response.Code != "OK")
            {
                return Print(response.Code, response.Message, null);
            }

            // Device progress is printed as it arrives.
            DeviceEvents.OnIdentify += (s, e) => Console.WriteLine($"Identify: {e.Code} {e.Message}");
            DeviceEvents.OnRead += (s, e) => Console.WriteLine($"Read: {e.Code} {e.Message}");
            // Percentage is rounded to a whole number, so 42.6 prints as 43%.
            DeviceEvents.OnWriteTune += (s, e) => Console.WriteLine($"WriteTune: {e.Code} {e.Percentage:0}% {e.Message}");
            DeviceEvents.OnRecoverOEMOrStock += (s, e) => Console.WriteLine($"RecoverOEMOrStock: {e.Code} {e.Percentage:0}% {e.Message}");

            var config = new DeviceConfig();
            switch (args[2])
            {
                case "identify":
                    var identified = await DeviceLogic.Instance.IdentifyAsync(new DeviceLogic.IdentifyExecutionArgs() { Config = config });
                    return Print(identified.Code, identified.Message, identified.ECUInfo);
                case "read":
                    DeviceEvents.OnReadEventArgs read = null;
                    // The printed result comes from the last OnRead raised before ReadAsync
                    // returns, so at least one must be raised.
                    DeviceEvents.OnRead += (s, e) => read = e;
                    await DeviceLogic.Instance.ReadAsync(new DeviceLogic.ReadExecutionArgs() { Config = config });
                    return Print(read.Code, read.Message, read.ECUInfo);
                case "write":
                    // FILEID must be present and an integer; otherwise the index or int.Parse
                    // throws instead of printing the usage.
                    var written = await DeviceLogic.Instance.WriteTuneAsync(new DeviceLogic.WriteTuneExecutionArgs() { Config = config, FileId = int.Parse(args[3]) });
                    return Print(written.Code, written.Message, null);
                case "recover":
                    DeviceEvents.OnRecoverOEMOrStockEventArgs recovered = null;
                    // As with read, the last event raised before the call returns is printed.
                    DeviceEvents.OnRecoverOEMOrStock += (s, e) => recovered = e;
                    await DeviceLogic.Instance.RecoverOEMOrStockAsync(new DeviceLogic.RecoverOEMOrStockExecutionArgs() { Config = config, FileId = int.Parse(args[3]) });
                    return Print(recovered.Code, recovered.Message, null);
                case "vehicles":
                    // The response and its body are taken from the event, not from the awaited
                    // task.
                    VehicleLogic.Instance.OnList += (s, e) => { response = e.Response; body = e.Response.Body; };
                    await VehicleLogic.Instance.ListAsync(new VehicleLogic.ListExecutionArgs()
                    {
                        Request = new BaseRequest<Api.Models.Vehicle.List.ListRequestBody>() { Body = new Api.Models.Vehicle.List.ListRequestBody() { catId = int.Parse(args[3]) } }
                    });
                    break;
                case "enums":
                    EnumsLogic.Instance.OnList += (s, e) => { response = e.Response; body = e.Response.Body; };
                    await EnumsLogic.Instance.ListAsync(new EnumsLogic.ListExecutionArgs()
                    {
                        Request = new BaseRequest<Api.Models.Enums.List.ListRequestBody>() { Body = new Api.Models.Enums.List.ListRequestBody() { ParentCode = args[3] } }
                    });
                    break;
                case "transactions":
                    CustomerTransactionLogic.Instance.OnList += (s, e) => { response = e.Response; body = e.Response.Body; };
                    await CustomerTransactionLogic.Instance.ListAsync(new CustomerTransactionLogic.ListExecutionArgs()
                    {
                        Request = new BaseRequest<Api.Models.CustomerTransaction.GetFileList.ListRequestBody>() { Body = new Api.Models.CustomerTransaction.GetFileList.ListRequestBody() }
                    });
                    break;
                // OLD and NEW are args[3] and args[4], and both must be given.
                case "password":
                    AccountLogic.Instance.OnUpdatePwd += (s, e) => response = e.Response;
                    await AccountLogic.Instance.UpdatePwdAsync(new AccountLogic.UpdatePwdExecutionArgs()
                    {
                        Request = new BaseRequest<UpdatePwdRequestBody>() { Body = new UpdatePwdRequestBody() { OldPassword = args[3], NewPassword = args[4] } }
                    });
                    break;
                case "logout":
                    AccountLogic.Instance.OnLogout += (s, e) => response = e.Response;
                    await AccountLogic.Instance.LogoutAsync(new AccountLogic.LogoutExecutionArgs()
                    {
                        Request = new BaseRequest<LogoutRequestBody>() { Body = new LogoutRequestBody() }
                    });
                    break;
                case "call":
                    // The pairs travel as the request's Body, beside the token ApiClient adds.
                    var pairs = new Hashtable();
                    // Each pair splits at its first "=": "a=b=c" gives key a with value "b=c", and
                    // "flag" gives flag with an empty value. A repeated key keeps its last value.
                    foreach (var pair in args.Skip(4).Select(arg => arg.Split(new[] { '=' }, 2)))
                    {
                        pairs[pair[0]] = pair.Length > 1 ? pair[1] : "";
                    }
                    var answer = JObject.Parse(await ApiClient.StartAsync(new Hashtable() { ["apiName"] = args[3], ["Body"] = pairs }));
                    // A missing Code or Message casts to null, and a null Code counts as a
                    // failure.
                    return Print((string)answer["Code"], (string)answer["Message"], answer["Body"]);
                default:
                    Console.WriteLine(Usage);
                    return 2;
            }
            return Print(response.Code, response.Message, body);
        }

        private static int Print(string code, string message, object body)
        {
            Console.WriteLine($"Code: {code}");
            Console.WriteLine($"Message: {message}");
            if (body != null)
            {
                Console.WriteLine($"Body: {JsonConvert.SerializeObject(body, Formatting.Indented)}");
            }
            // Only an exact, case-sensitive "OK" gives 0, so "ok" gives 1.
            return code == "OK" ? 0 : 1;
        }

        #endregion
    }
}
