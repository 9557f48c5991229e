/*
 * Wraps the store and picture endpoints of the Gardanor API. Each method only builds an ApiRequest
 * with an HTTP method, a URL and, where needed, a body and bearer token, then awaits the inherited
 * SendAsync, which decides how T is produced from the reply. Ids and city names are concatenated
 * into the URL as given, with no encoding in this class. Only UpsertMagaza and ChageProfilePic
 * attach a token.
 */
using GardaNor.DAL.Dto.Requests;
using GardaNor.DAL.Models;
using static GardaNor.DAL.SD;
using Gardanor.Mobile.Services.IServices;
using System;
using System.Net.Http;
using System.Security.Policy;
using System.Threading.Tasks;

namespace Gardanor.Mobile.Services
{
    public class MagazaService : BaseService, IMagazaService
    {
        private readonly IHttpClientFactory _clientFactory;


        public MagazaService(IHttpClientFactory httpClient) : base(httpClient)
        {
            _clientFactory = httpClient;
        }

        public async Task<T> UpsertMagaza<T>(Magaza dto, string token)
        {

            // The whole Magaza object is sent as the POST body, together with the caller's token.
            var apiRequest = new ApiRequest { ApiType = ApiType.POST, Url = "https://api.gardanor.example/api/v1/magaza/UpsertMagaza/", Data = dto, AccessToken = token };
            return await SendAsync<T>(apiRequest);
        }

        public async Task<T> GetMagazaByUser<T>(string userId)
        {
            var apiRequest = new ApiRequest { ApiType = ApiType.GET, Url = "https://api.gardanor.example/api/v1/magaza/GetMagazaByUser/" + userId };
            return await SendAsync<T>(apiRequest);
        }

        public async Task<T> MagazaGoruntulenmeSay<T>(int magazaId)
        {
            // The int id is appended as decimal digits; for example, 42 gives
            // .../MagazaGoruntulenmeSay/42.
            var apiRequest = new ApiRequest { ApiType = ApiType.GET, Url = "https://api.gardanor.example/api/v1/magaza/MagazaGoruntulenmeSay/" + magazaId };
            return await SendAsync<T>(apiRequest);
        }

       

        public async Task<T> GetPictursByUser<T>(string userId)
        {
            // Uses the same user-id path pattern as GetApprovedPictursByUser below, but calls the
            // picture endpoint instead of the magaza one.
            var apiRequest = new ApiRequest { ApiType = ApiType.GET, Url = "https://api.gardanor.example/api/v1/picture/GetAllPicsByUser/" + userId };
            return await SendAsync<T>(apiRequest);
        }

        public async Task<T> GetApprovedPictursByUser<T>(string userId)
        {
            var apiRequest = new ApiRequest { ApiType = ApiType.GET, Url = "https://api.gardanor.example/api/v1/picture/GetApprovedPicsByUser/" + userId };
            return await SendAsync<T>(apiRequest);
        }

        public async Task<T> ChageProfilePic<T>(string picId, string token)
        {
            // The profile picture is changed with a GET request that carries the picture id in the
            // path and the token, and has no body.
            var apiRequest = new ApiRequest { ApiType = ApiType.GET, Url = "https://api.gardanor.example/api/v1/picture/ChangeProfilePic/" + picId, AccessToken = token };
            return await SendAsync<T>(apiRequest);
        }

        public async Task<T> GetTasiyicilarByKalkisVaris<T>(string kalkisSehir, string varisSehir)
        {
            // Both cities go into the query string. For example, "Izmir" and "Ankara" give
            // ?kalkisSehir=Izmir&varisSehir=Ankara. A null city becomes an empty value, because
            // string concatenation treats null as "".
            var apiRequest = new ApiRequest { ApiType = ApiType.GET, Url = "https://api.gardanor.example/api/v1/magaza/GetTasiyicilarByKalkisVaris?kalkisSehir=" + kalkisSehir + "&varisSehir=" + varisSehir };
            return await SendAsync<T>(apiRequest);
        }

        public async Task<T> KalkisSehirListele<T>()
        {
            var apiRequest = new ApiRequest { ApiType = ApiType.GET, Url = "https://api.gardanor.example/api/v1/magaza/KalkisSehirListele/" };
            return await SendAsync<T>(apiRequest);
        }

        public async Task<T> VarisSehirlerByKalkisSehir<T>(string sehir)
        {
            // The departure city is a path segment here, while GetTasiyicilarByKalkisVaris sends
            // it as a query parameter.
            var apiRequest = new ApiRequest { ApiType = ApiType.GET, Url = "https://api.gardanor.example/api/v1/magaza/VarisSehirlerByKalkisSehir/" + sehir };
            return await SendAsync<T>(apiRequest);
        }
    }
}
