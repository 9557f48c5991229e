// Stand-in for the Gardanor backend API: the address lists (provinces, districts, neighbourhoods) that
// src/Services/PttService.cs reads for ProfilGuncelle and NakliyeAyar, from the seed; answers List<string>.
namespace GardaNor.Api;

public static class PttEndpoints
{
    public static void Map(ApiRoutes api)
    {
        api.Get("ptt/GetIller", Guard.None, GetIller);
        api.Get("ptt/GetIlcelerByIlAdi/{ilAdi?}", Guard.Token, GetIlceler);
        api.Get("ptt/GetMahallelerByIlIlceAdi", Guard.Token, GetMahalleler);
    }

    private static List<string> Sorted(IEnumerable<string> names) =>
        names.OrderBy(n => n, StringComparer.Create(ApiStore.Tr, true)).ToList();

    private static IResult GetIller(Call call) => Answer.Ok(Sorted(call.Store.Iller));

    private static string? FindIl(ApiStore store, string? il) =>
        string.IsNullOrWhiteSpace(il) ? null : store.Iller.FirstOrDefault(x => ApiStore.TrEquals(x, il));

    private static IResult GetIlceler(Call call)
    {
        var store = call.Store;
        var il = FindIl(store, call.Route("ilAdi"));
        if (il == null) return Answer.Fail("İl bulunamadı.");
        var key = store.Ilceler.Keys.FirstOrDefault(k => ApiStore.TrEquals(k, il));
        return Answer.Ok(key == null ? new List<string>() : Sorted(store.Ilceler[key]));
    }

    private static IResult GetMahalleler(Call call)
    {
        var store = call.Store;
        var il = FindIl(store, call.Query("ilAdi"));
        var ilce = call.Query("ilceAdi");
        if (il == null) return Answer.Fail("İl bulunamadı.");
        if (string.IsNullOrWhiteSpace(ilce)) return Answer.Fail("İlçe seçiniz.");
        var ilceKey = store.Ilceler.Keys.FirstOrDefault(k => ApiStore.TrEquals(k, il));
        var ilceler = ilceKey == null ? new List<string>() : store.Ilceler[ilceKey];
        if (ilceler.Count > 0 && !ilceler.Any(x => ApiStore.TrEquals(x, ilce))) return Answer.Fail("İlçe bulunamadı.");
        var key = store.Mahalleler.Keys.FirstOrDefault(k => ApiStore.TrEquals(k, il + "|" + ilce.Trim()));
        return Answer.Ok(key == null ? new List<string>() : Sorted(store.Mahalleler[key]));
    }
}
