/*
 * Extends IBaseService with a PttKayit upsert and lookups by il, ilce and mahalle; of these, only
 * GetIller takes no token.
 */
using GardaNor.DAL.Models;

namespace Gardanor.Mobile.Services.IServices;
public interface IPttService : IBaseService
{
    Task<T> UpsertKayit<T>(PttKayit kayit, string token);
    Task<T> GetIller<T>();
    Task<T> GetIlcelerByIlAdi<T>(string ilAdi, string token);
    Task<T> GetMahallelerByIlIlceAdi<T>(string ilAdi, string ilceAdi, string token);
}
