// Stand-in for the Gardanor backend API: categories, the subcategories sellers offer, and the seller searches
// (by distance, by province/district keyword), as src/Services/KategoriService.cs calls them.
using GardaNor.DAL.Dto.Requests;
using GardaNor.DAL.Models;

namespace GardaNor.Api;

public static class KategoriEndpoints
{
    public static void Map(ApiRoutes api)
    {
        api.Get("kategori/GetAll_Kategori", Guard.None, GetAllKategori);
        api.Get("kategori/GetKategoriById/{id}", Guard.None, GetKategoriById);
        api.Get("kategori/GetAll_AltKategoriByKategori/{id}", Guard.None, GetAltKategoriByKategori);
        api.Get("kategori/Get_AltKategoriByUser/{userId}", Guard.None, GetAltKategoriByUser);
        api.Post("kategori/SaticiyaAltKategoriEkle", Guard.Token, AltKategoriEkle);
        api.Post("kategori/SaticidanAltKategoriSil", Guard.Token, AltKategoriSil);
        api.Post("kategori/GetAll_SaticilarByKategoriAndDistance", Guard.None, SaticilarByDistance);
        api.Post("kategori/GetAll_AlicilarByIlIlceAndKategori", Guard.None, SaticilarByIlIlce);
    }

    private static IResult GetAllKategori(Call call) => Answer.Ok(call.Store.KategorilerSirali().ToList());

    private static int RouteInt(Call call, string name) =>
        int.TryParse(call.Route(name), out var v) ? v : throw new BadRequestException($"{name} bir sayı olmalı.");

    private static IResult GetKategoriById(Call call)
    {
        var k = call.Store.FindKategori(RouteInt(call, "id"));
        return k == null ? Answer.Fail("Kategori bulunamadı.") : Answer.Ok(k);
    }

    private static IResult GetAltKategoriByKategori(Call call)
    {
        var store = call.Store;
        var id = RouteInt(call, "id");
        if (store.FindKategori(id) == null) return Answer.Fail("Kategori bulunamadı.");
        return Answer.Ok(store.AltKategoriler.Where(a => a.KategoriId == id).Select(a => Views.AltKategori(store, a)).ToList());
    }

    private static IResult GetAltKategoriByUser(Call call)
    {
        var store = call.Store;
        var user = store.FindUser(call.Route("userId"));
        if (user == null) return Answer.Fail("Kullanıcı bulunamadı.");
        var ids = store.AltKategoriIdsOf(user.Id);
        return Answer.Ok(store.AltKategoriler.Where(a => ids.Contains(a.Id)).Select(a => Views.AltKategori(store, a)).ToList());
    }

    private static IResult AltKategoriEkle(Call call)
    {
        var dto = call.Body<Satici_AltKategori_Dto>();
        if (!call.IsSelf(dto.UserId)) return Answer.Forbidden();
        var alt = call.Store.AltKategoriler.FirstOrDefault(a => a.Id == dto.AltKategoriId);
        if (alt == null) return Answer.Fail("Alt kategori bulunamadı.");
        call.Store.AltKategoriIdsOf(call.User!.Id).Add(alt.Id);
        return Answer.Ok(Views.AltKategori(call.Store, alt), "Hizmet eklendi.");
    }

    private static IResult AltKategoriSil(Call call)
    {
        var dto = call.Body<Satici_AltKategori_Dto>();
        if (!call.IsSelf(dto.UserId)) return Answer.Forbidden();
        var set = call.Store.AltKategoriIdsOf(call.User!.Id);
        if (!set.Remove(dto.AltKategoriId)) return Answer.Fail("Bu hizmet zaten ekli değil.");
        return Answer.Ok(null, "Hizmet kaldırıldı.");
    }

    /// <summary>Sellers that can be listed under the category: with a store, service switch on, offering one of its
    /// subcategories, with a paid subscription for it that has not ended.</summary>
    private static IEnumerable<StoredUser> SaticilarOf(ApiStore store, int kategoriId) =>
        store.Users.Where(u => u.IsActive
                               && store.MagazaOf(u.Id) != null
                               && u.Cari != null && u.Cari.IsCariHizmetAktif
                               && store.OffersKategori(u.Id, kategoriId)
                               && store.HasPaidSubscription(u.Id, kategoriId));

    private static IResult SaticilarByDistance(Call call)
    {
        var store = call.Store;
        var dto = call.Body<KategoriDistanceDto>();
        if (store.FindKategori(dto.KategoriId) == null) return Answer.Fail("Kategori bulunamadı.");

        // The buyer's point: the one sent, else the buyer's last known location.
        double lat = Convert.ToDouble((object?)dto.AliciLat), lon = Convert.ToDouble((object?)dto.AliciLong);
        if (lat == 0 && lon == 0)
        {
            var buyer = store.FindUser(dto.UserId);
            if (buyer?.Latitude == null || buyer.Longitude == null) return Answer.Fail("Konum bilgisi alınamadı.");
            lat = buyer.Latitude.Value;
            lon = buyer.Longitude.Value;
        }
        double radius = Convert.ToDouble((object?)dto.Distance);
        if (radius <= 0) radius = ApiStore.DefaultSearchDistanceKm;

        var list = new List<(StoredUser User, double Km)>();
        foreach (var u in SaticilarOf(store, dto.KategoriId))
        {
            var pos = store.PositionOf(u);
            if (pos == null) continue;
            var km = ApiStore.HaversineKm(lat, lon, pos.Value.Lat, pos.Value.Lon);
            if (km <= radius) list.Add((u, km));
        }
        var result = list.OrderBy(x => x.Km).Select(x => Views.Cari(call, x.User, x.Km)).ToList();
        return Answer.Ok(result);
    }

    private static IResult SaticilarByIlIlce(Call call)
    {
        var store = call.Store;
        var dto = call.Body<KategoriIlIlceDto>();
        if (string.IsNullOrWhiteSpace(dto.Ililce)) return Answer.Fail("Aranacak il veya ilçe giriniz.");
        if (store.FindKategori(dto.KategoriId) == null) return Answer.Fail("Kategori bulunamadı.");
        var keyword = dto.Ililce.Trim();
        var result = SaticilarOf(store, dto.KategoriId)
            .Where(u => ApiStore.TrContains(u.Cari.CariIl, keyword) || ApiStore.TrContains(u.Cari.CariIlce, keyword))
            .Select(u => Views.Cari(call, u))
            .OrderBy(c => c.CariIl, StringComparer.Create(ApiStore.Tr, true))
            .ThenBy(c => c.CariIlce, StringComparer.Create(ApiStore.Tr, true))
            .ThenBy(c => c.CariAdi, StringComparer.Create(ApiStore.Tr, true))
            .ToList();
        return Answer.Ok(result);
    }
}
