// Stand-in for the Gardanor backend API: stores (upsert, view count), the carriers' routes (departure and arrival
// cities, carriers for a pair) and the pictures a store shows, as src/Services/MagazaService.cs calls them.
using GardaNor.DAL.Models;

namespace GardaNor.Api;

public static class MagazaEndpoints
{
    public static void Map(ApiRoutes api)
    {
        api.Post("magaza/UpsertMagaza", Guard.Token, UpsertMagaza);
        api.Get("magaza/GetMagazaByUser/{userId}", Guard.None, GetMagazaByUser);
        api.Get("magaza/MagazaGoruntulenmeSay/{id}", Guard.None, GoruntulenmeSay);
        api.Get("magaza/KalkisSehirListele", Guard.None, KalkisSehirListele);
        api.Get("magaza/VarisSehirlerByKalkisSehir/{sehir?}", Guard.None, VarisSehirler);
        api.Get("magaza/GetTasiyicilarByKalkisVaris", Guard.None, Tasiyicilar);
        api.Get("picture/GetAllPicsByUser/{userId}", Guard.None, c => PicsByUser(c, approvedOnly: false));
        api.Get("picture/GetApprovedPicsByUser/{userId}", Guard.None, c => PicsByUser(c, approvedOnly: true));
        api.Get("picture/ChangeProfilePic/{picId}", Guard.Token, ChangeProfilePic);
    }

    private static IResult UpsertMagaza(Call call)
    {
        var store = call.Store;
        var dto = call.Body<Magaza>();
        if (!call.IsSelf(dto.UserId)) return Answer.Forbidden();
        var userId = call.User!.Id;

        Magaza? m;
        if (dto.Id != 0)
        {
            m = store.Magazalar.FirstOrDefault(x => x.Id == dto.Id);
            if (m == null) return Answer.Fail("Mağaza bulunamadı.");
            if (m.UserId != userId) return Answer.Forbidden();
        }
        else
        {
            // One store per user: a second insert updates the existing one.
            m = store.MagazaOf(userId);
        }

        bool on = dto.IsTasimaAktif == true;
        var kalkis = (dto.KalkisSehir ?? "").Trim();
        var varis = (dto.VarisSehir ?? "").Trim();
        var ara = ApiStore.SplitCities(dto.AraSehirler);
        if (on)
        {
            if (kalkis.Length == 0 || varis.Length == 0) return Answer.Fail("Kalkış ve varış şehri seçilmelidir.");
            if (ApiStore.TrEquals(kalkis, varis)) return Answer.Fail("Kalkış ve varış şehri aynı olamaz.");
            if (ara.Any(a => ApiStore.TrEquals(a, kalkis) || ApiStore.TrEquals(a, varis))) return Answer.Fail("Kalkış veya varış şehri ara durak olamaz.");
            if (ara.Count > 3) return Answer.Fail("En fazla 3 ara şehir seçilebilir.");
        }

        bool isNew = m == null;
        if (m == null)
        {
            m = new Magaza { Id = store.NextMagazaId(), UserId = userId };
            m.GoruntulenmeSay = 0;
            store.Magazalar.Add(m);
        }
        bool wasActive = ApiStore.IsRouteActive(m);
        bool routeChanged = !ApiStore.TrEquals(m.KalkisSehir, kalkis) || !ApiStore.TrEquals(m.VarisSehir, varis)
                            || !ApiStore.SplitCities(m.AraSehirler).SequenceEqual(ara);

        // The location is left as it is: it has its own call (muhasebe/Cari/MagazasLokasyonGuncelle).
        m.MagazaAciklama = dto.MagazaAciklama ?? m.MagazaAciklama ?? "";
        if (on)
        {
            // Turning transport on, posting a new route, or saving again after the 48 h ran out starts the 48 h now;
            // saving the store with its active route unchanged (e.g. from /mystore) keeps the activation time.
            if (!wasActive || routeChanged || dto.TasimaAktivasyonTarih == null)
            {
                m.TasimaAktivasyonTarih = ApiStore.NowTr;
            }
            m.IsTasimaAktif = true;
            m.KalkisSehir = kalkis;
            m.VarisSehir = varis;
            m.AraSehirler = string.Join(",", ara);
        }
        else
        {
            m.IsTasimaAktif = false;
            m.TasimaAktivasyonTarih = null;
            m.KalkisSehir = "";
            m.VarisSehir = "";
            m.AraSehirler = "";
        }
        return Answer.Ok(m, isNew ? "Mağaza oluşturuldu." : "Mağaza güncellendi.");
    }

    private static IResult GetMagazaByUser(Call call)
    {
        var user = call.Store.FindUser(call.Route("userId"));
        // No store (or no such user): Result null.
        return Answer.Ok(user == null ? null : call.Store.MagazaOf(user.Id));
    }

    private static IResult GoruntulenmeSay(Call call)
    {
        if (!int.TryParse(call.Route("id"), out var id)) return Answer.Fail("Mağaza bulunamadı.");
        var m = call.Store.Magazalar.FirstOrDefault(x => x.Id == id);
        if (m == null) return Answer.Fail("Mağaza bulunamadı.");
        m.GoruntulenmeSay = Convert.ToInt32(m.GoruntulenmeSay) + 1;
        return Answer.Ok(m.GoruntulenmeSay);
    }

    /// <summary>Stores of carriers whose route is active.</summary>
    private static IEnumerable<(StoredUser User, Magaza Magaza)> ActiveCarriers(ApiStore store) =>
        store.Magazalar.Where(ApiStore.IsRouteActive)
            .Select(m => (User: store.FindUser(m.UserId)!, Magaza: m))
            .Where(x => x.User != null && x.User.IsActive);

    private static List<DropdownItem> Dropdown(IEnumerable<string> cities) =>
        cities.Select(c => c.Trim())
            .DistinctBy(ApiStore.TrLower)
            .OrderBy(c => c, StringComparer.Create(ApiStore.Tr, true))
            .Select(c => new DropdownItem { Text = c, Value = c })
            .ToList();

    private static IResult KalkisSehirListele(Call call) =>
        Answer.Ok(Dropdown(ActiveCarriers(call.Store).Select(x => x.Magaza.KalkisSehir)));

    private static IResult VarisSehirler(Call call)
    {
        var kalkis = call.Route("sehir");
        if (string.IsNullOrWhiteSpace(kalkis)) return Answer.Fail("Kalkış şehri seçiniz.");
        var cities = ActiveCarriers(call.Store)
            .Where(x => ApiStore.TrEquals(x.Magaza.KalkisSehir, kalkis))
            .SelectMany(x => ApiStore.SplitCities(x.Magaza.AraSehirler).Append(x.Magaza.VarisSehir))
            .Where(c => !ApiStore.TrEquals(c, kalkis));
        return Answer.Ok(Dropdown(cities));
    }

    private static IResult Tasiyicilar(Call call)
    {
        var kalkis = call.Query("kalkisSehir");
        var varis = call.Query("varisSehir");
        if (string.IsNullOrWhiteSpace(kalkis) || string.IsNullOrWhiteSpace(varis)) return Answer.Fail("Kalkış ve varış şehirlerini seçin.");
        if (ApiStore.TrEquals(kalkis, varis)) return Answer.Fail("Kalkış ve varış şehirleri aynı olamaz.");
        var result = ActiveCarriers(call.Store)
            .Where(x => ApiStore.TrEquals(x.Magaza.KalkisSehir, kalkis)
                        && (ApiStore.TrEquals(x.Magaza.VarisSehir, varis) || ApiStore.SplitCities(x.Magaza.AraSehirler).Any(a => ApiStore.TrEquals(a, varis))))
            .OrderByDescending(x => x.Magaza.TasimaAktivasyonTarih)
            .Select(x => Views.Cari(call, x.User))
            .ToList();
        return Answer.Ok(result);
    }

    private static IResult PicsByUser(Call call, bool approvedOnly)
    {
        var user = call.Store.FindUser(call.Route("userId"));
        if (user == null) return Answer.Fail("Kullanıcı bulunamadı.");
        var pics = call.Store.Pictures.Where(p => p.UserId == user.Id && (!approvedOnly || p.IsApproved))
            .Select(p => Views.Picture(call, p)).ToList();
        return Answer.Ok(pics);
    }

    private static IResult ChangeProfilePic(Call call)
    {
        var id = call.Route("picId");
        var pic = call.Store.Pictures.FirstOrDefault(p => string.Equals(p.Id, id, StringComparison.OrdinalIgnoreCase));
        if (pic == null) return Answer.Fail("Fotoğraf bulunamadı.");
        if (pic.UserId != call.User!.Id) return Answer.Forbidden();
        foreach (var p in call.Store.Pictures.Where(p => p.UserId == pic.UserId)) p.IsProfilePicture = false;
        pic.IsProfilePicture = true;
        return Answer.Ok(Views.Picture(call, pic), "Profil fotoğrafı değiştirildi.");
    }
}
