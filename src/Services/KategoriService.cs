using GardaNor.DAL.Dto.Requests;
using GardaNor.DAL;
using Gardanor.Mobile.Services.IServices;

namespace Gardanor.Mobile.Services
{
    public class KategoriService : BaseService, IKategoriService
    {
        private readonly IHttpClientFactory _clientFactory;
        public KategoriService(IHttpClientFactory httpClient) : base(httpClient)
        {
            this._clientFactory = httpClient;
        }

        public async Task<T> GetAll_Kategori<T>()
        {
            return await SendAsync<T>(new ApiRequest()
            {
                ApiType = SD.ApiType.GET,
                Url = "https://api.platform.example/api/v1/kategori/GetAll_Kategori/"
            });
        }

        public async Task<T> GetAll_SaticilarByKategoriAndDistance<T>(KategoriDistanceDto dto)
        {
            ApiRequest apiRequest = new ApiRequest()
            {
                ApiType = SD.ApiType.POST,
                Url = "https://api.platform.example/api/v1/kategori/GetAll_SaticilarByKategoriAndDistance/",
                Data = dto
            };
            return await SendAsync<T>(apiRequest);
        }

        public async Task<T> GetAll_SaticilarByIlIlceAndKategori<T>(KategoriIlIlceDto dto)
        {
            ApiRequest apiRequest = new ApiRequest()
            {
                ApiType = SD.ApiType.POST,
                Url = "https://api.platform.example/api/v1/kategori/GetAll_AlicilarByIlIlceAndKategori/",
                Data = dto
            };
            return await SendAsync<T>(apiRequest);

        }

        public async Task<T> GetAll_SaticilarByKeywordAndDistance<T>(KeywordDistanceDto dto)
        {
            ApiRequest apiRequest = new ApiRequest()
            {
                ApiType = SD.ApiType.POST,
                Url = "https://api.platform.example/api/v1/kategori/GetAll_AlicilarByKeywordAndDistance/",
                Data = dto
            };
            return await SendAsync<T>(apiRequest);

        }

        public async Task<T> GetKategoriById<T>(int id)
        {
            return await SendAsync<T>(new ApiRequest()
            {
                ApiType = SD.ApiType.GET,
                Url = "https://api.platform.example/api/v1/kategori/GetKategoriById/" + id
            });

        }

        public async Task<T> SaticiyaAltKategoriEkle<T>(Satici_AltKategori_Dto dto, string token)
        {
            ApiRequest apiRequest = new ApiRequest()
            {
                ApiType = SD.ApiType.POST,
                Url = "https://api.platform.example/api/v1/kategori/SaticiyaAltKategoriEkle/",
                Data = dto,
                AccessToken = token
            };
            return await SendAsync<T>(apiRequest);
        }

        public async Task<T> SaticidanAltKategoriSil<T>(Satici_AltKategori_Dto dto, string token)
        {
            ApiRequest apiRequest = new ApiRequest()
            {
                ApiType = SD.ApiType.POST,
                Url = "https://api.platform.example/api/v1/kategori/SaticidanAltKategoriSil/",
                Data = dto,
                AccessToken = token
            };
            return await SendAsync<T>(apiRequest);
        }

        public async Task<T> Get_AltKategoriByUser<T>(string userId)
        {
            return await SendAsync<T>(new ApiRequest()
            {
                ApiType = SD.ApiType.GET,
                Url = "https://api.platform.example/api/v1/kategori/Get_AltKategoriByUser/" + userId
            });

        }
        public async Task<T> GetAll_AltKategoriByKategori<T>(int kategoriId)
        {
            return await SendAsync<T>(new ApiRequest()
            {
                ApiType = SD.ApiType.GET,
                Url = "https://api.platform.example/api/v1/kategori/GetAll_AltKategoriByKategori/" + kategoriId
            });
        }
    }

}
