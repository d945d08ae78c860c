// Stands in for the PayPal SDK's payment API: Create makes no network call and nothing is ever
// paid; the approval link sends the user to the payment's cancel_url.
using System;
using System.Collections.Generic;

namespace PayPal.Api
{
    /// <summary>
    /// The access token and settings a call is made with.
    /// </summary>
    public class APIContext
    {
        public APIContext(string accessToken)
        {
            AccessToken = accessToken;
        }

        public string AccessToken { get; }

        public Dictionary<string, string> Config { get; set; }
    }

    public class Payer
    {
        public string payment_method { get; set; }
    }

    public class Amount
    {
        public string currency { get; set; }
        public string total { get; set; }
    }

    public class Transaction
    {
        public Amount amount { get; set; }
    }

    public class RedirectUrls
    {
        public string return_url { get; set; }
        public string cancel_url { get; set; }
    }

    public class Links
    {
        public string href { get; set; }
        public string rel { get; set; }
    }

    public class Payment
    {
        public string id { get; set; }
        public string state { get; set; }
        public string intent { get; set; }
        public Payer payer { get; set; }
        public List<Transaction> transactions { get; set; }
        public RedirectUrls redirect_urls { get; set; }
        public List<Links> links { get; set; }

        /// <summary>
        /// Answers the payment with a new id, state "created" and an "approval_url" link to its
        /// cancel_url, as an unpaid payment.
        /// </summary>
        public Payment Create(APIContext apiContext)
        {
            id = $"PAYID-{Guid.NewGuid():N}";
            state = "created";
            links = new List<Links>() { new Links() { rel = "approval_url", href = redirect_urls.cancel_url } };
            return this;
        }
    }
}
