/*
 * Client for the accounting, profile, membership, order, transaction and campaign endpoints of the
 * Gardanor API. Every method follows the same pattern: build one ApiRequest with an HTTP method, a
 * URL, an optional body and an optional token, then await the inherited SendAsync, which turns the
 * reply into T. Lookups by a single user or order id put the id in the path. GetOrdersByUser and
 * GetAllTransActionsByUser instead send a ByUserDto as a POST body. The methods keep no state of
 * their own, so they can be called in any order.
 */
using Microsoft.Extensions.Logging;
using GardaNor.DAL.Dto.Requests;
using GardaNor.DAL.Models;
using static GardaNor.DAL.SD;
using Gardanor.Mobile.Services.IServices;
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace Gardanor.Mobile.Services
{
    public class MuhasebeService : BaseService, IMuhasebeService
    {

        private readonly IHttpClientFactory _clientFactory;


        public MuhasebeService(IHttpClientFactory httpClient) : base(httpClient)
        {
            _clientFactory = httpClient;
        }

        #region CariApi

        /// <summary>
        /// The parameter is a user id, appended to the path as given, and the request carries no
        /// token, unlike the update calls below.
        /// </summary>
        public async Task<T> GetCariById<T>(string userId)
        {
            var apiRequest = new ApiRequest { ApiType = ApiType.GET, Url = "https://api.gardanor.example/api/v1/muhasebe/Cari/GetCariById/" + userId };
            return await SendAsync<T>(apiRequest);
        }

        public async Task<T> UpdateCari<T>(CariDto dto, string token)
        {
            var apiRequest = new ApiRequest { ApiType = ApiType.POST, Url = "https://api.gardanor.example/api/v1/muhasebe/Cari/CariGuncelle/", AccessToken = token, Data = dto };
            return await SendAsync<T>(apiRequest);
        }


        public async Task<T> UpdateProfile<T>(UserUpdateDto dto, string token)
        {
            // Although it sits in the Cari region, this call targets the identity prefix rather
            // than muhasebe.
            var apiRequest = new ApiRequest { ApiType = ApiType.POST, Url = "https://api.gardanor.example/api/v1/identity/profileupdate/", AccessToken = token, Data = dto };
            return await SendAsync<T>(apiRequest);
        }

     

        public async Task<T> UpdateUserLokasyon<T>(UserLokasyonDto dto, string token)
        {
            var apiRequest = new ApiRequest { ApiType = ApiType.POST, Url = "https://api.gardanor.example/api/v1/muhasebe/Cari/UserLokasyonGuncelle/", AccessToken = token, Data = dto };
            return await SendAsync<T>(apiRequest);
        }

        public async Task<T> UpdateMagazaLokasyon<T>(UserLokasyonDto dto, string token)
        {
            // Takes the same UserLokasyonDto as UpdateUserLokasyon; only the endpoint differs.
            var apiRequest = new ApiRequest { ApiType = ApiType.POST, Url = "https://api.gardanor.example/api/v1/muhasebe/Cari/MagazasLokasyonGuncelle/", AccessToken = token, Data = dto };
            return await SendAsync<T>(apiRequest);
        }

        #endregion
        #region Membership

        public async Task<T> GetAllSubscriptionsByUser<T>(string userId, string token)
        {
            var apiRequest = new ApiRequest { ApiType = ApiType.GET, Url = "https://api.gardanor.example/api/v1/muhasebe/Subscription/GetAllSubscriptionsByUser/" + userId, AccessToken = token };
            return await SendAsync<T>(apiRequest);
        }

        public async Task<T> GetAllUyelikPaket<T>(bool? isActive, string token)
        {
            // The nullable bool is interpolated, so true gives ?isActive=True, false gives
            // ?isActive=False, and null gives ?isActive= with an empty value.
            var apiRequest = new ApiRequest { ApiType = ApiType.GET, Url = "https://api.gardanor.example/api/v1/muhasebe/uyelikpaket/GetAllUyelikPaket" + $"?isActive={isActive}", AccessToken = token };
            return await SendAsync<T>(apiRequest);
        }


        public async Task<T> UpsertSubscription<T>(Subscription dto, string token)
        {
            var apiRequest = new ApiRequest { ApiType = ApiType.POST, Url = "https://api.gardanor.example/api/v1/muhasebe/Subscription/UpsertSubscription/", AccessToken = token, Data = dto };
            return await SendAsync<T>(apiRequest);
        }

        #endregion

        #region OrderApi

        public async Task<T> UpsertOrder<T>(Order dto, string token)
        {
            var apiRequest = new ApiRequest { ApiType = ApiType.POST, Url = "https://api.gardanor.example/api/v1/muhasebe/Order/UpsertOrder/", AccessToken = token, Data = dto };
            return await SendAsync<T>(apiRequest);
        }


        #endregion

        /// <summary>
        /// Declared outside the OrderApi region, but it uses the same Order endpoint prefix and
        /// posts its DTO with the token.
        /// </summary>
        public async Task<T> OrderaSubscriptionEkle<T>(OrderSubscriptionDto dto, string token)
        {
            var apiRequest = new ApiRequest { ApiType = ApiType.POST, Url = "https://api.gardanor.example/api/v1/muhasebe/Order/OrderaSubscriptionEkle/", AccessToken = token, Data = dto };
            return await SendAsync<T>(apiRequest);
        }

        public async Task<T> GetOrdersByUser<T>(ByUserDto dto, string token)

        {
            // This call only reads data, yet it is a POST because the ByUserDto filter travels in
            // the body rather than the path.
            var apiRequest = new ApiRequest { ApiType = ApiType.POST, Url = "https://api.gardanor.example/api/v1/muhasebe/Order/GetOrdersByUser/", AccessToken = token, Data = dto };
            return await SendAsync<T>(apiRequest);
        }

        public async Task<T> GetOrderById<T>(int orderId, string token)
        {
            var apiRequest = new ApiRequest { ApiType = ApiType.GET, Url = "https://api.gardanor.example/api/v1/muhasebe/Order/GetOrderById/" + orderId, AccessToken = token };
            return await SendAsync<T>(apiRequest);
        }

        public async Task<T> OrderSubscriptionIptalEt<T>(int orderId, string token)
        {
            // Uses a GET request with the int order id in the path and the token, and sends no
            // body.
            var apiRequest = new ApiRequest { ApiType = ApiType.GET, Url = "https://api.gardanor.example/api/v1/muhasebe/Order/OrderSubscriptionIptalEt/" + orderId, AccessToken = token };
            return await SendAsync<T>(apiRequest);
        }

        #region transactionapi


        public async Task<T> GetAllTransActionsByUser<T>(ByUserDto dto, string token)
        {
            var apiRequest = new ApiRequest { ApiType = ApiType.POST, Url = "https://api.gardanor.example/api/v1/muhasebe/Transaction/GetAllTransActionsByUser/", AccessToken = token, Data = dto };
            return await SendAsync<T>(apiRequest);
        }

        public async Task<T> Get_BekleyenOdeme<T>(string userId, string token)
        {
            // Although it sits in the transaction region, this call goes to the Subscription
            // endpoint with the user id in the path.
            var apiRequest = new ApiRequest { ApiType = ApiType.GET, Url = "https://api.gardanor.example/api/v1/muhasebe/Subscription/Get_BekleyenOdeme/" + userId, AccessToken = token };
            return await SendAsync<T>(apiRequest);
        }

        public async Task<T> GetActiveOrderWithSubscriptionsByUserId<T>(string userId, string token)
        {
            var apiRequest = new ApiRequest { ApiType = ApiType.GET, Url = "https://api.gardanor.example/api/v1/muhasebe/Order/GetActiveOrderWithSubscriptionsByUserId/" + userId, AccessToken = token };
            return await SendAsync<T>(apiRequest);
        }

        public async Task<T> CheckKampanya<T>(KampanyaDto dto, string token)
        {
            var apiRequest = new ApiRequest { ApiType = ApiType.POST, Url = "https://api.gardanor.example/api/v1/muhasebe/kampanya/CheckKampanya/", AccessToken = token, Data = dto };
            return await SendAsync<T>(apiRequest);
        }

        public async Task<T> Kampanya_UyelikBaslat<T>(string orderId, string token)
        {
            // This POST sets no Data; the order id, passed here as a string, travels only in the
            // path.
            var apiRequest = new ApiRequest { ApiType = ApiType.POST, Url = "https://api.gardanor.example/api/v1/muhasebe/kampanya/Kampanya_UyelikBaslat/" + orderId, AccessToken = token };
            return await SendAsync<T>(apiRequest);
        }

        public async Task<T> DeleteMembership<T>(string userId, string token)
        {
            // A POST with the user id in the path and no body object, sent to the identity prefix.
            var apiRequest = new ApiRequest { ApiType = ApiType.POST, Url = "https://api.gardanor.example/api/v1/identity/DeleteMembership/" + userId, AccessToken = token };
            return await SendAsync<T>(apiRequest);
        }

        public async Task<T> CheckTcKimlikNo<T>(TcKimlikNoDto dto) 
        {
            // The only POST in this class sent without a token; it carries just the TcKimlikNoDto
            // body.
            var apiRequest = new ApiRequest { ApiType = ApiType.POST, Url = "https://api.gardanor.example/api/v1/identity/CheckTcKimlikNo/" ,  Data = dto };
            return await SendAsync<T>(apiRequest);
        }


        #endregion



    }




}
