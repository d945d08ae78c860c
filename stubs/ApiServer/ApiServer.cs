// Stands in for the maker's web API: serves the endpoints the project calls, over HttpListener, in
// the wire format ApiClient uses, and computes every answer from ApiData and the request.
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PeldaRo.Api.Models;
using PeldaRo.Api.Models.Account.Check;
using PeldaRo.Api.Models.Account.Login;
using PeldaRo.Api.Models.Account.Logout;
using PeldaRo.Api.Models.Account.UpdatePwd;
using PeldaRo.Api.Models.Common;
using PeldaRo.Api.Models.CustomerLogs.Add;
using PeldaRo.Api.Models.CustomerTransaction.Add;
using PeldaRo.Api.Models.File.Get;
using PeldaRo.Api.Models.Library;
using EnumsList = PeldaRo.Api.Models.Enums.List;
using FileList = PeldaRo.Api.Models.File.List;
using PurchasedList = PeldaRo.Api.Models.PurchasedFiles.GetFileList;
using TransactionList = PeldaRo.Api.Models.CustomerTransaction.GetFileList;
using VehicleList = PeldaRo.Api.Models.Vehicle.List;

namespace PeldaRo.ApiServer
{
    public class ApiServer
    {
        #region "Properties"

        /// <summary>
        /// The state the answers are computed from; it changes as requests arrive.
        /// </summary>
        public ApiData Data { get; }

        /// <summary>
        /// Tokens handed out by Account/Login, with their customers.
        /// </summary>
        private readonly Dictionary<string, Customer> tokens = new Dictionary<string, Customer>();

        /// <summary>
        /// Endpoints by name ("Account/Login"): each takes the request's JSON and answers a response.
        /// </summary>
        private readonly Dictionary<string, Func<string, BaseResponse>> endpoints = new Dictionary<string, Func<string, BaseResponse>>();

        private HttpListener listener;
        private string basePath;

        #endregion
        #region "Methods"

        public ApiServer(ApiData data)
        {
            Data = data;
            Serve<LoginRequestBody>(Login, false);
            Serve<LogoutRequestBody>((request, customer) =>
            {
                tokens.Remove(request.Token);
                return Answer(new LogoutResponseBody());
            });
            Serve<UpdatePwdRequestBody>(UpdatePwd);
            Serve<CheckRequestBody>((request, customer) => customer.VINs.Contains(request.Body.VIN)
                ? Answer(new CheckResponseBody())
                : Refuse("This VIN is not registered to your account!"));
            Serve<EnumsList.ListRequestBody>((request, customer) => Answer(Page<EnumsList.ListResponseBody, EnumsList.EnumsItem>(request.Body,
                Data.Enums.Where(item => item.ParentCode == request.Body.ParentCode)
                    .Select(item => new EnumsList.EnumsItem() { Code = item.Code, Name = item.Name }))));
            Serve<VehicleList.ListRequestBody>((request, customer) => Answer(Page<VehicleList.ListResponseBody, VehicleList.VehicleItem>(request.Body,
                Data.Vehicles.Where(item => request.Body.catId == 0 || item.Module?.Id == request.Body.catId
                    || item.Brand?.Id == request.Body.catId || item.Model?.Id == request.Body.catId))));
            Serve<FileList.ListRequestBody>(ListFiles);
            Serve<GetRequestBody>(GetFile);
            Serve<PurchasedList.ListRequestBody>((request, customer) => Answer(Page<PurchasedList.ListResponseBody, PurchasedList.FileItem>(request.Body,
                Data.Files.Where(file => file.Price > 0 && Matches(request.Body.CalibrationNumber, file.CalibrationNumber))
                    .Select(file => new PurchasedList.FileItem() { Id = file.Id, Name = file.Name, Price = file.Price, Action = HasBought(customer, file), CustomerId = customer.Id }))));
            Serve<CustomerTransactionRequestBody>((request, customer) =>
            {
                request.Body.id = Data.Transactions.Count == 0 ? 1 : Data.Transactions.Max(item => item.id) + 1;
                Data.Transactions.Add(request.Body);
                return Answer(JObject.FromObject(request.Body).ToObject<CustomerTransactionResponseBody>());
            });
            Serve<TransactionList.ListRequestBody>((request, customer) => Answer(Page<TransactionList.ListResponseBody, TransactionList.FileItem>(request.Body,
                Data.Transactions.Where(item => item.customer_id == customer.Id).Select(item => new TransactionList.FileItem()
                {
                    Id = item.id,
                    FileName = Data.Files.FirstOrDefault(file => file.Id == item.file_id)?.Name,
                    Amount = item.amount.ToString(CultureInfo.InvariantCulture),
                    Type = item.type,
                    PaymentId = item.transaction_token,
                    TransactionDate = item.transaction_start_date,
                    Status = item.status
                }))));
            Serve<CustomerLogsRequestBody>((request, customer) =>
            {
                if (request.Body.customer_id == 0)
                {
                    request.Body.customer_id = customer.Id;
                }
                Data.Logs.Add(request.Body);
                return Answer(JObject.FromObject(request.Body).ToObject<CustomerLogsResponseBody>());
            });
        }

        /// <summary>
        /// Listens on the prefix, for example http://127.0.0.1:5080/api/, on a background thread.
        /// </summary>
        public void Start(string prefix)
        {
            basePath = new Uri(prefix).AbsolutePath;
            listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            new Thread(Listen) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            listener.Close();
        }

        /// <summary>
        /// Answers one request at a time, so the state needs no lock.
        /// </summary>
        private void Listen()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    // The listener was stopped.
                    return;
                }
                string apiName = context.Request.Url.AbsolutePath.Substring(basePath.Length).Trim('/');
                try
                {
                    string json;
                    using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                    {
                        json = reader.ReadToEnd();
                    }
                    if (endpoints.TryGetValue(apiName, out var endpoint))
                    {
                        byte[] answer = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(endpoint(json)));
                        context.Response.ContentType = "application/json";
                        context.Response.OutputStream.Write(answer, 0, answer.Length);
                    }
                    else
                    {
                        context.Response.StatusCode = 404;
                    }
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine($"{apiName}: {ex}");
                    context.Response.StatusCode = 500;
                }
                context.Response.Close();
            }
        }

        /// <summary>
        /// Serves TRequest's endpoint, named from its namespace as ApiClient names it. The token is
        /// checked first (unless signedIn is false), then the request's DataAnnotations.
        /// </summary>
        private void Serve<TRequest>(Func<BaseRequest<TRequest>, Customer, BaseResponse> handler, bool signedIn = true)
            where TRequest : class, IRequestBody, new()
        {
            string apiName = typeof(TRequest).Namespace.Replace($"{Constants.ModelNamespace}.", "").Replace('.', '/');
            endpoints[apiName] = json =>
            {
                var request = JsonConvert.DeserializeObject<BaseRequest<TRequest>>(json);
                Customer customer = null;
                if (signedIn && (request.Token == null || !tokens.TryGetValue(request.Token, out customer)))
                {
                    return new BaseResponse() { Code = "UNLOGIN", Message = "Please sign in first!" };
                }
                var results = new List<ValidationResult>();
                if (!Validator.TryValidateObject(request, new ValidationContext(request), results, true)
                    || !Validator.TryValidateObject(request.Body, new ValidationContext(request.Body), results, true))
                {
                    return Refuse(results[0].ErrorMessage);
                }
                return handler(request, customer);
            };
        }

        private BaseResponse Login(BaseRequest<LoginRequestBody> request, Customer signedIn)
        {
            var customer = Data.Customers.FirstOrDefault(item => string.Equals(item.Email, request.Body.Email, StringComparison.OrdinalIgnoreCase));
            if (customer == null || SHA256.ToHash(request.Body.Password + customer.Salt) != customer.PasswordHash)
            {
                return Refuse("Wrong Email or Password!");
            }
            string token = Guid.NewGuid().ToString("N");
            tokens[token] = customer;
            return Answer(new LoginResponseBody() { Token = token });
        }

        private BaseResponse UpdatePwd(BaseRequest<UpdatePwdRequestBody> request, Customer customer)
        {
            if (SHA256.ToHash(request.Body.OldPassword + customer.Salt) != customer.PasswordHash)
            {
                return Refuse("Your old password is wrong!");
            }
            customer.PasswordHash = SHA256.ToHash(request.Body.NewPassword + customer.Salt);
            return Answer(new UpdatePwdResponseBody());
        }

        /// <summary>
        /// The files matching the filters that are given, that the customer may flash: free ones and
        /// those the customer has bought.
        /// </summary>
        private BaseResponse ListFiles(BaseRequest<FileList.ListRequestBody> request, Customer customer)
        {
            var body = request.Body;
            return Answer(Page<FileList.ListResponseBody, FileList.FileItem>(body, Data.Files
                .Where(file => Matches(body.Type, file.Type) && Matches(body.SpecialFunction, file.SpecialFunction)
                    && Matches(body.CalibrationNumber, file.CalibrationNumber) && IsFreeOrBought(customer, file))
                .Select(file => new FileList.FileItem() { Id = file.Id, Type = file.Type, Name = file.Name })));
        }

        /// <summary>
        /// Count bytes of a free or bought file from Pos (4096 when Count is 0) as Base64, with the next Pos; Count 0 at the end.
        /// </summary>
        private BaseResponse GetFile(BaseRequest<GetRequestBody> request, Customer customer)
        {
            var file = Data.Files.FirstOrDefault(item => item.Id == request.Body.Id);
            if (file == null)
            {
                return Refuse("File doesn't exist!");
            }
            if (!IsFreeOrBought(customer, file))
            {
                return Refuse("You haven't bought this file!");
            }
            byte[] content = File.ReadAllBytes(Path.Combine(Data.Folder, file.Path));
            int pos = (int)Math.Min(request.Body.Pos, content.Length);
            int count = Math.Min(request.Body.Count == 0 ? 4096 : request.Body.Count, content.Length - pos);
            return Answer(new GetResponseBody()
            {
                Base64PartialContent = Convert.ToBase64String(content, pos, count),
                Pos = pos + count,
                Count = count,
                TotalBytes = content.Length
            });
        }

        private static bool Matches(string filter, string value)
        {
            return string.IsNullOrEmpty(filter) || filter == value;
        }

        /// <summary>
        /// The rule of File/List and File/Get: a free file, or one the customer has a completed transaction for.
        /// </summary>
        private bool IsFreeOrBought(Customer customer, StoredFile file)
        {
            return file.Price == 0 || HasBought(customer, file);
        }

        private bool HasBought(Customer customer, StoredFile file)
        {
            return Data.Transactions.Any(item => item.customer_id == customer.Id && item.file_id == file.Id && item.status == "completed");
        }

        /// <summary>
        /// One page of the items: PageIndex counts from 0, and PageSize 0 lists all.
        /// </summary>
        private static TBody Page<TBody, TItem>(PageRequestBody request, IEnumerable<TItem> items)
            where TBody : PageResponseBody<TItem>, new()
            where TItem : class, new()
        {
            var all = items.ToList();
            int size = request.PageSize > 0 ? request.PageSize : Math.Max(all.Count, 1);
            return new TBody()
            {
                TotalNum = all.Count,
                TotalPage = (all.Count + size - 1) / size,
                DataList = all.Skip(request.PageIndex * size).Take(size).ToList()
            };
        }

        private static BaseResponse Answer<TBody>(TBody body) where TBody : class, new()
        {
            return new BaseResponse<TBody>() { Code = "OK", Body = body };
        }

        private static BaseResponse Refuse(string message)
        {
            return new BaseResponse() { Code = "NG", Message = message };
        }

        #endregion
    }
}
