/*
 * Sends PttKayit records and reads Il, Ilce and Mahalle lists through the ptt endpoints of the
 * Gardanor API. Each method builds one ApiRequest and returns whatever the inherited SendAsync
 * makes of the reply as T. GetIller is the only call sent without a token.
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
    public class PttService : BaseService, IPttService
    {
        private readonly IHttpClientFactory _clientFactory;


        public PttService(IHttpClientFactory httpClient) : base(httpClient)
        {
            _clientFactory = httpClient;
        }

        public async Task<T> UpsertKayit<T>(PttKayit  dto, string token)
        {
            var apiRequest = new ApiRequest { ApiType = ApiType.POST, Url = "https://api.gardanor.example/api/v1/ptt/UpsertKayit/", Data = dto, AccessToken = token };
            return await SendAsync<T>(apiRequest);
        }

        public async Task<T> GetIller<T>()
        {
            var apiRequest = new ApiRequest { ApiType = ApiType.GET , Url = "https://api.gardanor.example/api/v1/ptt/GetIller/" };
            return  await SendAsync<T>(apiRequest);
        }

        public async Task<T> GetIlcelerByIlAdi<T>(string ilAdi, string token)
        {
            // The il name is appended to the path as given, so spaces or '/' in it reach the URL
            // unchanged by this code.
            var apiRequest = new ApiRequest { ApiType = ApiType.GET , Url = "https://api.gardanor.example/api/v1/ptt/GetIlcelerByIlAdi/" + ilAdi , AccessToken = token };
            return await SendAsync<T>(apiRequest);

        }

        public async Task<T> GetMahallelerByIlIlceAdi<T>(string ilAdi, string ilceAdi, string token)
        {
            // The query puts ilceAdi before ilAdi and keeps the slash before '?'. For example,
            // "Izmir" and "Bornova" give
            // .../GetMahallelerByIlIlceAdi/?ilceAdi=Bornova&ilAdi=Izmir.
            var apiRequest = new ApiRequest { ApiType = ApiType.GET , Url = "https://api.gardanor.example/api/v1/ptt/GetMahallelerByIlIlceAdi/" + "?ilceAdi=" + ilceAdi + "&ilAdi=" + ilAdi, AccessToken = token };
            return await SendAsync<T>(apiRequest);
        }
    }
}
