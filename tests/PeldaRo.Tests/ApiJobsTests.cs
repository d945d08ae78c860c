/*
 * Drives the account, vehicle, enum, file, purchase, transaction and log jobs through their *Logic
 * singletons against a server started by ApiStandIn. Each test checks the events those jobs raise,
 * the raw answers, or the server's stored Data. Each server lives in a using block, so it goes
 * away when the test ends. Handlers are hooked onto the shared singleton events, and each one is
 * unhooked in a finally. That way a failed assertion leaves no handler firing in later tests.
 * ApiConfiguration.Token is static too, so sign-ins and sign-outs inside a test decide what its
 * later calls are allowed to do.
 */
using System.Collections;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using PeldaRo.Api.Models;
using PeldaRo.Api.Models.Account.Logout;
using PeldaRo.Api.Models.Account.UpdatePwd;
using PeldaRo.Api.Models.Core;
using PeldaRo.Core.Common;
using PeldaRo.Core.Logic;
using Xunit;
using ApiConfiguration = PeldaRo.Api.Models.Common.Configuration;

namespace PeldaRo.Tests
{
    /// <summary>
    /// The jobs that talk to the web API, through the *Logic classes, against the stand-in.
    /// </summary>
    public class ApiJobsTests
    {
        [Fact]
        public async Task SignInSetsTheTokenAndRefusesWrongOrEmptyPasswords()
        {
            using (await ApiStandIn.StartAsync(false))
            {
                // The server's Login finds the customer by email, ignoring case, and compares
                // SHA256 of password plus salt with the stored hash. An unknown email and a wrong
                // password both give the same NG answer, and no token is stored.
                var wrong = await ApiStandIn.SignInAsync(ApiStandIn.Email, "wrong");
                Assert.Equal("NG", wrong.Code);
                Assert.Equal("", ApiConfiguration.Token);

                var empty = await ApiStandIn.SignInAsync(ApiStandIn.Email, "");
                // This message differs from Login's own refusal, so an empty password is turned
                // away by a check on the request body before any hash is compared.
                Assert.Equal("Please enter your Password!", empty.Message);

                var ok = await ApiStandIn.SignInAsync(ApiStandIn.Email, ApiStandIn.Password);
                Assert.Equal("OK", ok.Code);
                // The server hands out a fresh GUID as the token and keeps it with the customer.
                // Later calls pass the sign-in check only while the client sends this same value.
                Assert.Equal(ok.Body.Token, ApiConfiguration.Token);
            }
        }

        [Fact]
        public async Task SignOutClearsTheTokenAndTheServerForgetsIt()
        {
            using (var api = await ApiStandIn.StartAsync())
            {
                // Kept so it can be replayed by hand after signing out.
                string token = ApiConfiguration.Token;
                await AccountLogic.Instance.LogoutAsync(new AccountLogic.LogoutExecutionArgs()
                {
                    Request = new BaseRequest<LogoutRequestBody>() { Body = new LogoutRequestBody() }
                });
                Assert.Equal("", ApiConfiguration.Token);

                // Account/Logout removed this token from the server's table. Replaying it makes
                // the server's sign-in check answer UNLOGIN before any handler runs.
                string answer = await ApiClient.StartAsync(new Hashtable() { ["apiName"] = "Enums.List", ["Token"] = token, ["Body"] = new Hashtable() });
                Assert.Equal("UNLOGIN", JObject.Parse(answer)["Code"].ToString());
            }
        }

        [Fact]
        public async Task ChangePasswordChecksTheOldOneAndStoresTheNewOne()
        {
            using (await ApiStandIn.StartAsync())
            {
                BaseResponse response = null;
                // The handler keeps only the latest response, so each assertion below reads the
                // answer to the call just before it.
                AccountLogic.OnUpdatePwdDelegate onUpdatePwd = (s, e) => response = e.Response;
                AccountLogic.Instance.OnUpdatePwd += onUpdatePwd;
                try
                {
                    await AccountLogic.Instance.UpdatePwdAsync(UpdatePwd("wrong", "New5678!"));
                    Assert.Equal("NG", response.Code);
                    await AccountLogic.Instance.UpdatePwdAsync(UpdatePwd(ApiStandIn.Password, "New5678!"));
                    Assert.Equal("OK", response.Code);
                }
                finally
                {
                    AccountLogic.Instance.OnUpdatePwd -= onUpdatePwd;
                }
                // The server rehashed the new password with the customer's unchanged salt and
                // replaced the stored hash in place. After that, the old password is refused and
                // only New5678! signs in.
                Assert.Equal("NG", (await ApiStandIn.SignInAsync(ApiStandIn.Email, ApiStandIn.Password)).Code);
                Assert.Equal("OK", (await ApiStandIn.SignInAsync(ApiStandIn.Email, "New5678!")).Code);
            }
        }

        private static AccountLogic.UpdatePwdExecutionArgs UpdatePwd(string oldPassword, string newPassword)
        {
            return new AccountLogic.UpdatePwdExecutionArgs()
            {
                Request = new BaseRequest<UpdatePwdRequestBody>() { Body = new UpdatePwdRequestBody() { OldPassword = oldPassword, NewPassword = newPassword } }
            };
        }

        [Fact]
        public async Task VehicleListFiltersByCategoryAndPages()
        {
            using (await ApiStandIn.StartAsync())
            {
                VehicleLogic.OnListEventArgs list = null;
                VehicleLogic.OnListDelegate onList = (s, e) => list = e;
                VehicleLogic.Instance.OnList += onList;
                try
                {
                    // catId 20 keeps the vehicles whose module, brand or model id is 20, while a
                    // catId of 0 would keep every vehicle. The first assertion checks that the
                    // event hands ButtonName back unchanged.
                    await VehicleLogic.Instance.ListAsync(new VehicleLogic.ListExecutionArgs()
                    {
                        ButtonName = "Brand",
                        Request = new BaseRequest<Api.Models.Vehicle.List.ListRequestBody>() { Body = new Api.Models.Vehicle.List.ListRequestBody() { catId = 20 } }
                    });
                    Assert.Equal("Brand", list.ButtonName);
                    Assert.Equal(new[] { 1, 2 }, list.Response.Body.DataList.Select(item => item.Id));

                    await VehicleLogic.Instance.ListAsync(new VehicleLogic.ListExecutionArgs()
                    {
                        Request = new BaseRequest<Api.Models.Vehicle.List.ListRequestBody>() { Body = new Api.Models.Vehicle.List.ListRequestBody() { PageIndex = 1, PageSize = 2 } }
                    });
                    // Page arithmetic with 3 vehicles and PageSize 2: TotalPage = (3 + 2 - 1) / 2
                    // = 2. PageIndex counts from 0, so index 1 skips 2 and takes up to 2, leaving
                    // only the vehicle with id 3.
                    Assert.Equal(3, list.Response.Body.TotalNum);
                    Assert.Equal(2, list.Response.Body.TotalPage);
                    Assert.Equal(3, Assert.Single(list.Response.Body.DataList).Id);
                }
                finally
                {
                    VehicleLogic.Instance.OnList -= onList;
                }
            }
        }

        [Fact]
        public async Task EnumListAnswersTheDevices()
        {
            using (await ApiStandIn.StartAsync())
            {
                EnumsLogic.OnListEventArgs list = null;
                EnumsLogic.OnListDelegate onList = (s, e) => list = e;
                EnumsLogic.Instance.OnList += onList;
                try
                {
                    await EnumsLogic.Instance.ListAsync(new EnumsLogic.ListExecutionArgs()
                    {
                        Request = new BaseRequest<Api.Models.Enums.List.ListRequestBody>() { Body = new Api.Models.Enums.List.ListRequestBody() { ParentCode = "Device" } }
                    });
                }
                finally
                {
                    EnumsLogic.Instance.OnList -= onList;
                }
                // Enums/List keeps the entries whose ParentCode equals the one asked for, in their
                // stored order, and sends back only Code and Name.
                Assert.Equal(new[] { "Tactrix_J2534", "Test" }, list.Response.Body.DataList.Select(item => item.Code));
            }
        }

        [Fact]
        public async Task FileListAnswersFreeAndBoughtFilesOnly()
        {
            using (await ApiStandIn.StartAsync())
            {
                FileLogic.OnListEventArgs list = null;
                FileLogic.OnListDelegate onList = (s, e) => list = e;
                FileLogic.Instance.OnList += onList;
                try
                {
                    await FileLogic.Instance.ListAsync(new FileLogic.ListExecutionArgs()
                    {
                        Request = new BaseRequest<Api.Models.File.List.ListRequestBody>() { Body = new Api.Models.File.List.ListRequestBody() { CalibrationNumber = "06A906032HN" } }
                    });
                }
                finally
                {
                    FileLogic.Instance.OnList -= onList;
                }
                // File/List keeps the files with this calibration number that are either free
                // (price 0) or have a completed transaction by this customer. Filters left empty
                // match any file.
                Assert.Equal(new[] { 1, 2 }, list.Response.Body.DataList.Select(item => item.Id));
            }
        }

        [Fact]
        public async Task PurchasedListMarksBoughtFiles()
        {
            using (await ApiStandIn.StartAsync())
            {
                var list = await PurchasedListAsync();
                // The purchased list holds only priced files. Action is true where this customer
                // has a completed transaction for the file, and every row carries the signed-in
                // customer's id.
                Assert.Equal(new[] { true, false }, list.Response.Body.DataList.Select(item => item.Action));
                Assert.All(list.Response.Body.DataList, item => Assert.Equal(1, item.CustomerId));
            }
        }

        /// <summary>
        /// Lists purchased files for one calibration number and returns the event its handler
        /// captured. The handler is unhooked whether or not the call throws.
        /// </summary>
        private static async Task<PurchasedFilesLogic.OnListEventArgs> PurchasedListAsync()
        {
            PurchasedFilesLogic.OnListEventArgs list = null;
            PurchasedFilesLogic.OnListDelegate onList = (s, e) => list = e;
            PurchasedFilesLogic.Instance.OnList += onList;
            try
            {
                await PurchasedFilesLogic.Instance.ListAsync(new PurchasedFilesLogic.ListExecutionArgs()
                {
                    Request = new BaseRequest<Api.Models.PurchasedFiles.GetFileList.ListRequestBody>() { Body = new Api.Models.PurchasedFiles.GetFileList.ListRequestBody() { CalibrationNumber = "06A906032HN" } }
                });
            }
            finally
            {
                PurchasedFilesLogic.Instance.OnList -= onList;
            }
            return list;
        }

        [Fact]
        public async Task AddedTransactionIsListedPending()
        {
            using (await ApiStandIn.StartAsync())
            {
                // The server gives the new transaction an id one above the largest stored id, or 1
                // when none is stored. The token kept here is what identifies the row in the list
                // below.
                string token = await CustomerTransactionLogic.CustomerTransactionAdd(89.99, "1", "3");

                CustomerTransactionLogic.OnListEventArgs list = null;
                CustomerTransactionLogic.OnListDelegate onList = (s, e) => list = e;
                CustomerTransactionLogic.Instance.OnList += onList;
                try
                {
                    await CustomerTransactionLogic.Instance.ListAsync(new CustomerTransactionLogic.ListExecutionArgs()
                    {
                        Request = new BaseRequest<Api.Models.CustomerTransaction.GetFileList.ListRequestBody>() { Body = new Api.Models.CustomerTransaction.GetFileList.ListRequestBody() }
                    });
                }
                finally
                {
                    CustomerTransactionLogic.Instance.OnList -= onList;
                }
                // PaymentId is the transaction_token the server stored, and FileName is looked up
                // from file_id. Amount is the double formatted with the invariant culture, so
                // 89.99 reads "89.99" whatever the machine's locale.
                var added = list.Response.Body.DataList.Single(item => item.PaymentId == token);
                Assert.Equal("pending", added.Status);
                Assert.Equal("Stage 2 06A906032HN", added.FileName);
                Assert.Equal("89.99", added.Amount);
            }
            // With the server gone nothing is stored, so no token comes back.
            Assert.Null(await CustomerTransactionLogic.CustomerTransactionAdd(89.99, "1", "3"));
        }

        [Fact]
        public async Task LogWithAPIReachesTheServer()
        {
            using (var api = await ApiStandIn.StartAsync())
            {
                // The call is not awaited, so the test polls the server's Logs until the entry
                // arrives. The server fills customer_id from the signed-in customer when the
                // request leaves it at 0, which gives the 1 asserted below.
                LogUtilities.LogWithAPI("V1 - [09:05:00] ReadDTC: done");
                await ApiStandIn.WaitUntilAsync(() => api.Server.Data.Logs.Count == 1);
                Assert.Equal("V1 - [09:05:00] ReadDTC: done", api.Server.Data.Logs[0].log_message);
                Assert.Equal(1, api.Server.Data.Logs[0].customer_id);
            }
        }

        [Fact]
        public async Task UntypedCallSendsTheTokenOrAnswersUnlogin()
        {
            using (await ApiStandIn.StartAsync())
            {
                // No Token is given here, yet the answer carries data, and the server gives data
                // only for a token in its table. An explicit empty Token, as below, is never a key
                // in that table, so it gets UNLOGIN.
                string answer = await ApiClient.StartAsync(new Hashtable() { ["apiName"] = "Enums.List", ["Body"] = new Hashtable() { ["ParentCode"] = "FileType" } });
                Assert.Equal(2, JObject.Parse(answer)["Body"]["DataList"].Count());

                answer = await ApiClient.StartAsync(new Hashtable() { ["apiName"] = "Enums.List", ["Token"] = "", ["Body"] = new Hashtable() });
                Assert.Equal("UNLOGIN", JObject.Parse(answer)["Code"].ToString());
            }
        }
    }
}
