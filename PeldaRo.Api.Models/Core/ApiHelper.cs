/*
 * Performs one HTTP call with a UTF-8 JSON body and returns the response text. Each call creates
 * and disposes its own handler, client and request message. Transport errors, cancellation and
 * non-success status codes are caught and returned as a JSON string with Code "Error" and the
 * exception message. ApiClient therefore deserializes failures like any other reply.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace PeldaRo.Api.Models.Core
{
    public class ApiHelper
    {
        static Encoding Encoding = Encoding.UTF8;
                
        public static async Task<string> RequestAsync(HttpMethod apiMethod, string apiUrl, string apiRequest, CancellationToken cancellationToken)
        {            
            using (HttpClientHandler clientHandler = new HttpClientHandler())
            {                
                using (HttpClient client = new HttpClient(clientHandler))
                {
                    using (HttpRequestMessage request = new HttpRequestMessage())
                    {
                        request.Method = apiMethod;
                        request.Headers.Accept.Add(MediaTypeWithQualityHeaderValue.Parse("application/json"));
                        // This runs before the try block, so a relative or malformed URL, such as
                        // one built from an empty ApiUrl, throws to the caller instead of becoming
                        // an Error reply.
                        request.RequestUri = new Uri(apiUrl, UriKind.Absolute);
                        request.Content = new StringContent(apiRequest, Encoding, "application/json");

                        HttpResponseMessage response = null;
                        try
                        {
                            response = await client.SendAsync(request, HttpCompletionOption.ResponseContentRead, cancellationToken).ConfigureAwait(false);
                            // Any non-2xx status throws here. The catch then reports it as an
                            // Error reply, and the server's own response body is not returned.
                            response.EnsureSuccessStatusCode();

                            return await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                        }
                        catch (Exception ex)
                        {
                            // The message is escaped by the serializer, so a quote, backslash or
                            // line break in it keeps the JSON valid.
                            return JsonConvert.SerializeObject(new { Code = "Error", Message = ex.Message });
                        }
                        finally
                        {
                            if (response != null)
                            {
                                response.Dispose();
                            }
                        }
                    }
                }
            }
        }
    }
}
