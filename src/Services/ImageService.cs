using GardaNor.DAL.Dto.Requests;
using GardaNor.DAL.Models;
using GardaNor.DAL;
using Gardanor.Mobile.Services.IServices;
using System.Net.Http.Headers;

namespace Gardanor.Mobile.Services
{
    public class ImageService : BaseService, IImageService
    {
        private readonly IHttpClientFactory _clientFactory;
        public ImageService(IHttpClientFactory httpClient) : base(httpClient)
        {
            this._clientFactory = httpClient;
        }

        public async Task<T> UpsertPicture<T>(Picture picture)
        {
            ApiRequest apiRequest = new ApiRequest()
            {
                ApiType = SD.ApiType.POST,
                Url = "https://storage.platform.example/api/v1/pictures/UpsertPicture/",
                Data = picture
            };
            return await SendWithApiKeyAsync<T>(apiRequest);
        }
        public async Task<T> DeletePicture<T>(string id)
        {
            ApiRequest apiRequest = new ApiRequest()
            {
                ApiType = SD.ApiType.DELETE,
                Url = "https://storage.platform.example/api/v1/pictures/DeletePicture/" + id
            };
            return await SendWithApiKeyAsync<T>(apiRequest);
        }
        public async Task<T> GetPicturesByUser<T>(string userId)
        {
            ApiRequest apiRequest = new ApiRequest()
            {
                ApiType = SD.ApiType.GET,
                Url = "https://storage.platform.example/api/v1/pictures/GetPicturesByUser/" + userId
            };
            return await SendWithApiKeyAsync<T>(apiRequest);
        }

        public async Task<T> GetAllPictures<T>(bool? isApproved)
        {
            ApiRequest apiRequest = new ApiRequest()
            {
                ApiType = SD.ApiType.GET,
                Url = "https://storage.platform.example/api/v1/pictures/GetAllPictures/?isApproved=" + isApproved
            };
            return await SendWithApiKeyAsync<T>(apiRequest);
        }
    }
}
