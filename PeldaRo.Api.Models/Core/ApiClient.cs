/*
 * Sends API requests by POST, either typed or as a Hashtable, and appends an endpoint path to
 * Configuration.ApiUrl. The typed overload takes the path from the request body's namespace, and
 * the Hashtable overload takes it from an "apiName" entry. Both fill in Configuration.Token when
 * the caller gave none and then pass the JSON to ApiHelper.RequestAsync. The typed overload
 * deserializes the reply into a BaseResponse, and the Hashtable overload returns the raw JSON
 * text.
 */
using System.Collections;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using PeldaRo.Api.Models.Common;

namespace PeldaRo.Api.Models.Core
{
    public class ApiClient
    {
        public static async Task<BaseResponse<TResponseBody>> StartAsync<TRequestBody, TResponseBody>(BaseRequest<TRequestBody> request)
            where TRequestBody : class, IRequestBody, new()
            where TResponseBody : class, IResponseBody, new()
        {
            // Example: PeldaRo.Api.Models.Account.Login.LoginRequestBody becomes
            // Account.Login.LoginRequestBody.
            string apiName = typeof(TRequestBody).FullName.Replace($"{Constants.ModelNamespace}.", "");

            // This drops the class name, so Account.Login.LoginRequestBody leaves Account.Login. A
            // name with no dot leaves an empty folder and posts to ApiUrl itself.
            int lastIndexOf = apiName.LastIndexOf('.');
            string folderName = string.Empty;
            if (lastIndexOf >= 0)
            {
                folderName = apiName.Substring(0, lastIndexOf);
            }

            // The base URL is joined with no separator, so ApiUrl must end with a slash for
            // Account/Login to become a proper path segment.
            string apiUrl = $"{Configuration.ApiUrl}{folderName.Replace(".", "/")}";

            // Only a null, empty or whitespace token is replaced, so a token set by the caller
            // wins.
            if (string.IsNullOrWhiteSpace(request.Token))
            {
                request.Token = Configuration.Token;
            }

            string responseContent = await ApiHelper.RequestAsync(HttpMethod.Post, apiUrl, JsonConvert.SerializeObject(request), default);
            BaseResponse<TResponseBody> response = JsonConvert.DeserializeObject<BaseResponse<TResponseBody>>(responseContent);

            return response;
        }

        public static async Task<string> StartAsync(Hashtable request)
        {
            // The whole apiName becomes the path with no segment dropped, and it must be present.
            // The entry is then removed from the caller's table so it is not posted.
            string apiUrl = $"{Configuration.ApiUrl}{request["apiName"].ToString().Replace(".", "/")}";            
            request.Remove("apiName");
            // A Token key that is present, even with a null value, is left as it is.
            if (!request.ContainsKey("Token"))
            {
                request["Token"] = Configuration.Token;
            }

            return await ApiHelper.RequestAsync(HttpMethod.Post, apiUrl, JsonConvert.SerializeObject(request), default);
        }
    }
}
