using GardaNor.DAL.Dto.Requests;
using GardaNor.DAL.Dto.Responses;
using Gardanor.Mobile.Services.IServices;
using Newtonsoft.Json;
using System.Net.Http.Headers;
using System.Text;
using static GardaNor.DAL.SD;

namespace Gardanor.Mobile.Services
{
    /// <summary>
    /// Sends an ApiRequest through an IHttpClientFactory client and reads the reply as T. The
    /// services name this namespace with a using of their own.
    /// </summary>
    public class BaseService : IBaseService
    {
        /// <summary>
        /// The key the pictures storage expects in the "ApiKey" header; the host sets it from its
        /// configuration.
        /// </summary>
        public static string ApiKey { get; set; }

        public ResponseDto responseModel { get; set; }
        public IHttpClientFactory httpClient { get; set; }

        public BaseService(IHttpClientFactory httpClient)
        {
            this.responseModel = new ResponseDto();
            this.httpClient = httpClient;
        }

        public Task<T> SendAsync<T>(ApiRequest apiRequest)
        {
            return Send<T>(apiRequest, null);
        }

        public Task<T> SendWithApiKeyAsync<T>(ApiRequest apiRequest)
        {
            return Send<T>(apiRequest, ApiKey);
        }

        private async Task<T> Send<T>(ApiRequest apiRequest, string apiKey)
        {
            try
            {
                var client = httpClient.CreateClient("GardanorAPI");
                var message = new HttpRequestMessage();
                message.Headers.Add("Accept", "application/json");
                message.RequestUri = new Uri(apiRequest.Url);
                if (apiRequest.Data != null)
                {
                    message.Content = new StringContent(JsonConvert.SerializeObject(apiRequest.Data), Encoding.UTF8, "application/json");
                }
                if (!string.IsNullOrEmpty(apiRequest.AccessToken))
                {
                    message.Headers.Authorization = new AuthenticationHeaderValue("Bearer", apiRequest.AccessToken);
                }
                if (apiKey != null)
                {
                    message.Headers.Add("ApiKey", apiKey);
                }
                message.Method = apiRequest.ApiType switch
                {
                    ApiType.POST => HttpMethod.Post,
                    ApiType.PUT => HttpMethod.Put,
                    ApiType.DELETE => HttpMethod.Delete,
                    _ => HttpMethod.Get,
                };
                var apiResponse = await client.SendAsync(message);
                var apiContent = await apiResponse.Content.ReadAsStringAsync();
                return JsonConvert.DeserializeObject<T>(apiContent);
            }
            catch (Exception e)
            {
                var dto = new ResponseDto
                {
                    DisplayMessage = "Hata",
                    ErrorMessages = new List<string> { e.Message },
                    IsSuccess = false
                };
                return JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(dto));
            }
        }
    }
}
