/*
 * Posts a UserCallActivity record with the caller's token to the activity endpoint through the
 * inherited SendAsync and returns the reply as T.
 */
using GardaNor.DAL.Dto.Requests;
using GardaNor.DAL.Models;
using static GardaNor.DAL.SD;
using Gardanor.Mobile.Services.IServices;
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace Gardanor.Mobile.Services
{
    /// <summary>
    /// Declared internal, so only code in this assembly can name it, unlike the public services
    /// beside it.
    /// </summary>
    internal class UserActivityService : BaseService, IUserActivityService
    {
        private readonly IHttpClientFactory _clientFactory;


        public UserActivityService(IHttpClientFactory httpClient) : base(httpClient)
        {
            _clientFactory = httpClient;
        }

        public async Task<T> AddUserActivity<T>(UserCallActivity dto, string token)
        {
            var apiRequest = new ApiRequest { ApiType = ApiType.POST, Url = "https://api.gardanor.example/api/v1/activity/AddUserActivity/", Data = dto , AccessToken = token };
            return await SendAsync<T>(apiRequest);
        }
    }
}
