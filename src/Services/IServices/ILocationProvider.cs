/*
 * Contract with one asynchronous method that returns a LocationParameter.
 */
using GardaNor.DAL.Dto;

namespace Gardanor.Mobile.Services.IServices;
public interface ILocationProvider
{
    Task<LocationParameter> GetLocation();
}
