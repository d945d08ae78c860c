/*
 * Process-wide static settings shared by every caller. ApiClient reads ApiUrl and Token from here.
 * ApiUrl starts empty and must be set to an absolute base URL before any request.
 */
using System.Net;
using System.Text;

namespace PeldaRo.Api.Models.Common
{
    public static class Configuration
    {
        public static CookieContainer MyCookieContainer { get; set; } = new CookieContainer();
        
        public static Encoding MyEncoding { get; set; } = Encoding.UTF8;
        
        public static string ApiUrl { get; set; } = "";

        public static string ApiVersion { get; set; } = "1.0";

        public static string Token { get; set; } = string.Empty;
    }
}
