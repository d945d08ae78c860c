using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using PeldaRo.Api.Models;
using PeldaRo.Api.Models.Account.Login;
using PeldaRo.ApiServer;
using PeldaRo.Core.Logic;
using Xunit;
using ApiConfiguration = PeldaRo.Api.Models.Common.Configuration;

namespace PeldaRo.Tests
{
    /// <summary>
    /// The web API stand-in, started in-process with fresh data on a free loopback port, with
    /// ApiUrl pointed at it.
    /// </summary>
    public sealed class ApiStandIn : IDisposable
    {
        public const string Email = "demo@peldaro.test";
        public const string Password = "Demo1234!";

        public ApiServer.ApiServer Server { get; }

        private ApiStandIn()
        {
            Server = new ApiServer.ApiServer(ApiData.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data.json")));
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            ApiConfiguration.ApiUrl = $"http://127.0.0.1:{port}/api/";
            ApiConfiguration.Token = "";
            Server.Start(ApiConfiguration.ApiUrl);
        }

        /// <summary>
        /// Starts the stand-in and, unless told otherwise, signs in as the demo customer.
        /// </summary>
        public static async Task<ApiStandIn> StartAsync(bool signIn = true)
        {
            var api = new ApiStandIn();
            if (signIn)
            {
                Assert.Equal("OK", (await SignInAsync(Email, Password)).Code);
            }
            return api;
        }

        /// <summary>
        /// Signs in through AccountLogic, as the program does, and answers the server's response.
        /// </summary>
        public static async Task<BaseResponse<LoginResponseBody>> SignInAsync(string email, string password)
        {
            BaseResponse<LoginResponseBody> response = null;
            AccountLogic.OnLoginDelegate onLogin = (s, e) => response = e.Response;
            AccountLogic.Instance.OnLogin += onLogin;
            try
            {
                await AccountLogic.Instance.LoginAsync(new AccountLogic.LoginExecutionArgs()
                {
                    Request = new BaseRequest<LoginRequestBody>() { Body = new LoginRequestBody() { Email = email, Password = password } }
                });
            }
            finally
            {
                AccountLogic.Instance.OnLogin -= onLogin;
            }
            return response;
        }

        /// <summary>
        /// Waits up to five seconds for a request that was sent without being awaited.
        /// </summary>
        public static async Task WaitUntilAsync(Func<bool> condition)
        {
            for (int i = 0; i < 100 && !condition(); i++)
            {
                await Task.Delay(50);
            }
            Assert.True(condition());
        }

        public void Dispose()
        {
            Server.Stop();
        }
    }
}
