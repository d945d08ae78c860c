/*
 * Creates a PayPal sale payment for an amount and currency and returns the URL where the payer
 * approves it. The constructor stores a transaction reference that is appended to both redirect
 * URLs, so the return handler can tell which transaction came back. CreatePayment fetches an OAuth
 * token, wraps it in an API context with the same config dictionary, submits the payment and picks
 * out the approval link.
 */
using PayPal.Api;
using PayPal;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Payment = PayPal.Api.Payment;

namespace PeldaRo.WinForm
{
    public class PayPalPayment
    {
        /// <summary>
        /// Set once in the constructor and used only as the query value of the return and cancel
        /// URLs.
        /// </summary>
        private string TransactionUniqueRef;
        private string clientId = "YOUR_PAYPAL_CLIENT_ID";
        private string clientSecret = "YOUR_PAYPAL_CLIENT_SECRET";
        public PayPalPayment(string transactionUniqueRef)
        {
            this.TransactionUniqueRef = transactionUniqueRef;
        }

        public string CreatePayment(double amount, string currency)
        {
            var config = new Dictionary<string, string>();
            config.Add("mode", "live");// we have multiple modes like "live / Sandbox"

            var oAuthToken = new OAuthTokenCredential(clientId, clientSecret, config).GetAccessToken();

            var apiContext = new APIContext(oAuthToken)
            {
                Config = config
            };

            var payment = new Payment()
            {
                intent = "sale",
                payer = new Payer()
                {
                    payment_method = "paypal"
                },
                transactions = new List<Transaction>()
            {
                 new Transaction()
                 {
                     amount = new Amount()
                     {
                         currency = currency,
                         total = amount.ToString("0.00", CultureInfo.InvariantCulture)
                     }
                 }
            },
                redirect_urls = new RedirectUrls()
                {
                    return_url = "https://shop.example/Manager/CustomerTransaction/HandleTransaction?transactionToken=" + TransactionUniqueRef,
                    cancel_url = "https://shop.example/Manager/CustomerTransaction/HandleTransaction?transactionToken=" + TransactionUniqueRef
                }
            };
            var createdPayment = payment.Create(apiContext);
            // Returns null when no link has rel "approval_url".
            return createdPayment.links.FirstOrDefault(x => x.rel.Equals("approval_url"))?.href;
        }
    }
}
