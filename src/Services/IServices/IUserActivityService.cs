/*
 * Internal contract that records a UserCallActivity with a token.
 */
using GardaNor.DAL.Models;

namespace Gardanor.Mobile.Services.IServices;
internal interface IUserActivityService : IBaseService
{
    Task<T> AddUserActivity<T>(UserCallActivity dto, string token);
}
