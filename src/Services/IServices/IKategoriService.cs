/*
 * Extends IBaseService with Kategori lookups, Satici searches by distance, by IlIlce or by
 * keyword, and AltKategori linking; the result type T is chosen by the caller, and only the two
 * Satici_AltKategori_Dto methods take a token.
 */
using GardaNor.DAL.Dto.Requests;

namespace Gardanor.Mobile.Services.IServices;
public interface IKategoriService : IBaseService
{
    Task<T> GetAll_Kategori<T>();
    Task<T> GetAll_SaticilarByKategoriAndDistance<T>(KategoriDistanceDto dto);
    Task<T> GetAll_SaticilarByIlIlceAndKategori<T>(KategoriIlIlceDto dto);
    Task<T> GetAll_SaticilarByKeywordAndDistance<T>(KeywordDistanceDto dto);
    Task<T> GetKategoriById<T>(int id);

    Task<T> SaticiyaAltKategoriEkle<T>(Satici_AltKategori_Dto dto, string token);

    Task<T> SaticidanAltKategoriSil<T>(Satici_AltKategori_Dto dto, string token);
    Task<T> Get_AltKategoriByUser<T>(string userId);
    Task<T> GetAll_AltKategoriByKategori<T>(int kategoriId);
}
