/*
 * Extends IBaseService with Picture calls with a caller-chosen result type; GetAllPictures takes a
 * nullable approval filter.
 */
using GardaNor.DAL.Models;

namespace Gardanor.Mobile.Services.IServices;
public interface IImageService : IBaseService
{
    Task<T> UpsertPicture<T>(Picture picture);
    Task<T> DeletePicture<T>(string id);
    Task<T> GetPicturesByUser<T>(string userId);
    Task<T> GetAllPictures<T>(bool? isApproved);
}
