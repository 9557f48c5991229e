/*
 * Internal IBaseService extension covering Cari, profile, location, subscription, order,
 * transaction, Kampanya and membership calls, each with a result type T chosen by the caller.
 * Every method except GetCariById and CheckTcKimlikNo takes a token string as its last argument.
 */
using GardaNor.DAL.Dto.Requests;
using GardaNor.DAL.Models;

namespace Gardanor.Mobile.Services.IServices;
internal interface IMuhasebeService : IBaseService
{
    Task<T> GetCariById<T>(string userId);
    Task<T> UpdateCari<T>(CariDto dto, string token);
    Task<T> UpdateProfile<T>(UserUpdateDto dto, string token);
    Task<T> UpdateUserLokasyon<T>(UserLokasyonDto dto, string token);
    Task<T> UpdateMagazaLokasyon<T>(UserLokasyonDto dto, string token);
    Task<T> GetAllSubscriptionsByUser<T>(string userId, string token);
    /// <summary>
    /// The isactive filter is a nullable bool, so callers may pass null as well as true or false.
    /// </summary>
    Task<T> GetAllUyelikPaket<T>(bool? isactive, string token);
    Task<T> UpsertSubscription<T>(Subscription subscription, string token);
    Task<T> UpsertOrder<T>(Order order, string token);
    Task<T> OrderaSubscriptionEkle<T>(OrderSubscriptionDto dto, string token);
    Task<T> GetOrdersByUser<T>(ByUserDto dto, string token);
    Task<T> GetOrderById<T>(int orderId, string token);
    Task<T> OrderSubscriptionIptalEt<T>(int orderId, string token);
    Task<T> GetAllTransActionsByUser<T>(ByUserDto dto, string token);
    Task<T> Get_BekleyenOdeme<T>(string userId, string token);
    Task<T> GetActiveOrderWithSubscriptionsByUserId<T>(string userId, string token);
    Task<T> CheckKampanya<T>(KampanyaDto dto, string token);
    /// <summary>
    /// Unlike GetOrderById and OrderSubscriptionIptalEt, this method takes the order id as a string
    /// rather than an int.
    /// </summary>
    Task<T> Kampanya_UyelikBaslat<T>(string orderId, string token);
    Task<T> DeleteMembership<T>(string userId, string token);
    Task<T> CheckTcKimlikNo<T>(TcKimlikNoDto dto);
}
