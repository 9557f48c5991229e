/*
 * Talks to PayTR directly over HTTP instead of going through BaseService and ApiRequest. GetBIN
 * signs a BIN lookup with HMAC-SHA256 and posts it. The two payment methods copy fields of a
 * prepared request object into a form post and deserialize the JSON reply into SyncMode_Response.
 * Each call creates and disposes its own HttpClient. The reply body is deserialized whatever the
 * HTTP status code is, and text that is not JSON makes Json.NET throw.
 */
using Gardanor.Mobile.Services.IServices;
using GardaNor.DAL.Dto.Payment.PayTr;
using GardaNor.DAL;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace Gardanor.Mobile.Services
{
    public class PayTrService : IPayTrService
    {

        public async Task<BinResponse> GetBIN(string binNumber)
        {
            Int32 merchantId = 123456;
            String key = "PAYTR_MERCHANT_KEY";
            String salt = "PAYTR_MERCHANT_SALT";
            
            // The signed text is the BIN, then the merchant id as decimal digits, then the salt,
            // joined with no separator. For example, a BIN of "454360" gives "454360" followed by
            // the merchant id digits and the salt.
            String hashStr = binNumber + merchantId + salt;
            // The HMAC key is the UTF-8 bytes of key; the using declaration disposes the object
            // when the method ends.
            using var hmac = new System.Security.Cryptography.HMACSHA256(System.Text.Encoding.UTF8.GetBytes(key));

            // The 32-byte HMAC-SHA256 digest is Base64-encoded into a 44-character token.
            String paytr_token = Convert.ToBase64String(hmac.ComputeHash(System.Text.Encoding.UTF8.GetBytes(hashStr)));
            var postData = new Dictionary<String, String>
                {
                    {"merchant_id", merchantId.ToString()},
                    {"bin_number", binNumber},
                    {"paytr_token", paytr_token},
                };

            using var client = new HttpClient();
            // FormUrlEncodedContent form-encodes each pair, so the '+', '/' and '=' characters of
            // the Base64 token are percent-escaped on the wire.
            var content = new FormUrlEncodedContent(postData);
            var response = await client.PostAsync("https://www.paytr.com/odeme/api/bin-detail", content);
            var binResponse = await response.Content.ReadAsStringAsync();

            return JsonConvert.DeserializeObject<BinResponse>(binResponse);

        }




        public async Task<SyncMode_Response> MakePaymentWithDirectApi(Request_PayTr request)

        {

            using var client = new HttpClient();
            // This header is set on the request message itself, so the
            // DefaultRequestHeaders.Clear() below, which only touches the client's defaults,
            // leaves it in place.
            using var hhtp_request = new HttpRequestMessage();


            hhtp_request.Headers.Add("Accept", "application/json");
            hhtp_request.RequestUri = new Uri(SD.PaytrPostUrl);
            client.DefaultRequestHeaders.Clear();

            // Every value passes through string interpolation, so a null field is sent as an empty
            // value and a bool field as "True" or "False". The paytr_token is taken from the
            // request as given, and no hash is computed in this method.
            var postData = new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>("merchant_id", $"{request.merchant_id}"),
                new KeyValuePair<string, string>("merchant_key", $"{request.merchant_key}"),
                new KeyValuePair<string, string>("merchant_salt", $"{request.merchant_salt}"),
                new KeyValuePair<string, string>("cc_owner", $"{request.cc_owner}"),
                new KeyValuePair<string, string>("card_number", $"{request.card_number}"),
                new KeyValuePair<string, string>("expiry_month", $"{request.expiry_month}"),
                new KeyValuePair<string, string>("expiry_year", $"{request.expiry_year}"),
                new KeyValuePair<string, string>("cvv", $"{request.cvv}"),
                new KeyValuePair<string, string>("email", $"{request.email}"),
                new KeyValuePair<string, string>("payment_amount", $"{request.payment_amount}"),
                new KeyValuePair<string, string>("merchant_oid", $"{request.merchant_oid}"),
                new KeyValuePair<string, string>("user_name", $"{request.user_name}"),
                new KeyValuePair<string, string>("user_address", $"{request.user_address}"),
                new KeyValuePair<string, string>("user_phone", $"{request.user_phone}"),
                new KeyValuePair<string, string>("merchant_ok_url", $"{request.merchant_ok_url}"),
                new KeyValuePair<string, string>("merchant_fail_url", $"{request.merchant_fail_url}"),
                new KeyValuePair<string, string>("card_type", $"{request.card_type}"),
                new KeyValuePair<string, string>("debug_on", $"{request.debug_on}"),
                new KeyValuePair<string, string>("test_mode", $"{request.test_mode}"),
                new KeyValuePair<string, string>("non_3d", $"{request.non_3d}"),
                new KeyValuePair<string, string>("non3d_test_failed", $"{request.non3d_test_failed}"),
                new KeyValuePair<string, string>("installment_count", $"{request.installment_count}"),
                new KeyValuePair<string, string>("payment_type", $"{request.payment_type}"),
                new KeyValuePair<string, string>("currency", $"{request.currency}"),
                new KeyValuePair<string, string>("user_basket", $"{request.user_basket}"),
                new KeyValuePair<string, string>("user_ip", $"{request.user_ip}"),
                new KeyValuePair<string, string>("paytr_token", $"{request.paytr_token}"),
                new KeyValuePair<string, string>("sync_mode", $"{request.sync_mode}")
            };

            // The content and method are read only when SendAsync runs, so setting the content
            // before the method is harmless.
            hhtp_request.Content = new FormUrlEncodedContent(postData);

            hhtp_request.Method = HttpMethod.Post;

            // The using declarations dispose the response, the request message and the client when
            // the method returns.
            using var httpResponse = await client.SendAsync(hhtp_request);

            var responseData = await httpResponse.Content.ReadAsStringAsync();

            return JsonConvert.DeserializeObject<SyncMode_Response>(responseData);
        }


        /// <summary>
        /// Follows the same flow as MakePaymentWithDirectApi, but posts to the iframe token URL
        /// without card fields and reads the reply into the same SyncMode_Response type.
        /// </summary>
        public async Task<SyncMode_Response> MakePaymentWithIFrame(IFRequest_PayTr request)
        {
            using var client = new HttpClient();
            using var hhtp_request = new HttpRequestMessage();


            hhtp_request.Headers.Add("Accept", "application/json");
            hhtp_request.RequestUri = new Uri(SD.PaytrIframeTokenUrl);
            client.DefaultRequestHeaders.Clear();

            // no_installment is always sent as "1" regardless of the request, while
            // installment_count and max_installment still come from the request object.
            var postData = new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>("merchant_id", $"{request.merchant_id}"),
                new KeyValuePair<string, string>("merchant_key", $"{request.merchant_key}"),
                new KeyValuePair<string, string>("merchant_salt", $"{request.merchant_salt}"),
                new KeyValuePair<string, string>("email", $"{request.email}"),
                new KeyValuePair<string, string>("payment_amount", $"{request.payment_amount}"),
                new KeyValuePair<string, string>("merchant_oid", $"{request.merchant_oid}"),
                new KeyValuePair<string, string>("user_name", $"{request.user_name}"),
                new KeyValuePair<string, string>("user_address", $"{request.user_address}"),
                new KeyValuePair<string, string>("user_phone", $"{request.user_phone}"),
                new KeyValuePair<string, string>("merchant_ok_url", $"{request.merchant_ok_url}"),
                new KeyValuePair<string, string>("merchant_fail_url", $"{request.merchant_fail_url}"),
                new KeyValuePair<string, string>("card_type", $"{request.card_type}"),
                new KeyValuePair<string, string>("debug_on", $"{request.debug_on}"),
                new KeyValuePair<string, string>("test_mode", $"{request.test_mode}"),
                new KeyValuePair<string, string>("installment_count", $"{request.installment_count}"),
                new KeyValuePair<string, string>("currency", $"{request.currency}"),
                new KeyValuePair<string, string>("user_basket", $"{request.user_basket}"),
                new KeyValuePair<string, string>("user_ip", $"{request.user_ip}"),
                new KeyValuePair<string, string>("paytr_token", $"{request.paytr_token}"),
                new KeyValuePair<string, string>("no_installment", "1"),
                new KeyValuePair<string, string>("timeout_limit", $"{request.timeout_limit}"),
                new KeyValuePair<string, string>("lang", $"{request.lang}"),
                new KeyValuePair<string, string>("max_installment", $"{request.max_installment}")
            };

            hhtp_request.Content = new FormUrlEncodedContent(postData);

            hhtp_request.Method = HttpMethod.Post;

            using var httpResponse = await client.SendAsync(hhtp_request);

            var responseData = await httpResponse.Content.ReadAsStringAsync();

            return JsonConvert.DeserializeObject<SyncMode_Response>(responseData);
        }


    }
}
