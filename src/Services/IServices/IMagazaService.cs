/*
 * Extends IBaseService with Magaza calls: the upsert and the profile-picture change take a token,
 * while the lookups by user, the picture lists, MagazaGoruntulenmeSay and the Kalkis/Varis city
 * queries take none.
 */
using GardaNor.DAL.Models;

namespace Gardanor.Mobile.Services.IServices;
public interface IMagazaService : IBaseService
{
    Task<T> UpsertMagaza<T>(Magaza dto, string token);
    Task<T> GetMagazaByUser<T>(string userId);
    Task<T> MagazaGoruntulenmeSay<T>(int magazaId);
    Task<T> GetPictursByUser<T>(string userId);
    Task<T> GetApprovedPictursByUser<T>(string userId);
    Task<T> ChageProfilePic<T>(string picId, string token);
    Task<T> GetTasiyicilarByKalkisVaris<T>(string kalkisSehir, string varisSehir);
    Task<T> KalkisSehirListele<T>();
    Task<T> VarisSehirlerByKalkisSehir<T>(string kalkisSehir);
}
