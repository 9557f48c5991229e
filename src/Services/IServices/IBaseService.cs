/*
 * Contract with two methods that send an ApiRequest for a caller-chosen T, plus a settable
 * ResponseDto.
 */
using GardaNor.DAL.Dto.Requests;
using GardaNor.DAL.Dto.Responses;

namespace Gardanor.Mobile.Services.IServices;
public interface IBaseService
{
    ResponseDto responseModel { get; set; }
    Task<T> SendAsync<T>(ApiRequest apiRequest);
    Task<T> SendWithApiKeyAsync<T>(ApiRequest apiRequest);
}
