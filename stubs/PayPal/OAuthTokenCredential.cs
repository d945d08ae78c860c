// Stands in for the PayPal SDK's sign-in: no network call is made, and the token is one of its own.
using System;
using System.Collections.Generic;

namespace PayPal
{
    /// <summary>
    /// The shop's client credentials; GetAccessToken answers a token made here.
    /// </summary>
    public class OAuthTokenCredential
    {
        private readonly string clientId;

        public OAuthTokenCredential(string clientId, string clientSecret, Dictionary<string, string> config)
        {
            this.clientId = clientId;
        }

        public string GetAccessToken()
        {
            return $"Bearer STANDIN-{clientId}-{Guid.NewGuid():N}";
        }
    }
}
