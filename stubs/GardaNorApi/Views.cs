// Stand-in for the Gardanor backend API: how stored records are answered (copies of the GardaNor.DAL types with
// their related objects and absolute picture addresses filled in).
using GardaNor.DAL.Dto.Requests;
using GardaNor.DAL.Models;

namespace GardaNor.Api;

public static class Views
{
    /// <summary>The user's account as CariDto: Id/Ad/Soyad/Gsm from the user, the account fields, profile picture
    /// (approved profile picture, else the blank avatar), store view count, and the route when it is active.</summary>
    public static CariDto Cari(Call call, StoredUser user, double? distanceKm = null)
    {
        var store = call.Store;
        var c = user.Cari ?? new CariDto();
        var m = store.MagazaOf(user.Id);
        var profilePic = store.Pictures.FirstOrDefault(p => p.UserId == user.Id && p.IsProfilePicture && p.IsApproved);
        var dto = new CariDto
        {
            Id = user.Id,
            Ad = user.Ad,
            Soyad = user.Soyad,
            Gsm = user.Gsm,
            CariAdi = c.CariAdi,
            CariTipi = c.CariTipi,
            CariEmail = c.CariEmail,
            CariAdres = c.CariAdres,
            CariIl = c.CariIl,
            CariIlce = c.CariIlce,
            CariMahalle = c.CariMahalle,
            CariSabitTelefon = c.CariSabitTelefon,
            CariVergiDairesi = c.CariVergiDairesi,
            CariVergiNo = c.CariVergiNo,
            IsProfilCari = c.IsProfilCari,
            IsCariHizmetAktif = c.IsCariHizmetAktif,
            ProfilePicUrl = call.PictureUrl(profilePic?.PictureUrl ?? ApiStore.NoAvatarFile),
        };
        dto.Puan = c.Puan;
        dto.GoruntulenmeSay = m == null ? 0 : Convert.ToInt32(m.GoruntulenmeSay);
        if (distanceKm.HasValue)
        {
            // Under 1 km the app shows metres (whole metres), else km with two decimals.
            dto.AliciyaMesafe = distanceKm.Value < 1 ? Math.Round(distanceKm.Value, 3) : Math.Round(distanceKm.Value, 2);
        }
        if (m != null && ApiStore.IsRouteActive(m))
        {
            dto.KalkisSehir = m.KalkisSehir;
            dto.VarisSehir = m.VarisSehir;
            dto.AraSehirler = string.Join(",", ApiStore.SplitCities(m.AraSehirler));
        }
        return dto;
    }

    public static AltKategori AltKategori(ApiStore store, AltKategori a) => new AltKategori
    {
        Id = a.Id,
        AltKategoriAdi = a.AltKategoriAdi,
        KategoriId = a.KategoriId,
        Kategori = store.FindKategori(a.KategoriId)!,
    };

    public static Picture Picture(Call call, Picture p) => new Picture
    {
        Id = p.Id,
        UserId = p.UserId,
        PictureUrl = call.PictureUrl(p.PictureUrl),
        IsApproved = p.IsApproved,
        IsProfilePicture = p.IsProfilePicture,
    };

    public static Subscription Subscription(ApiStore store, Subscription s) => new Subscription
    {
        Id = s.Id,
        UserId = s.UserId,
        KategoriId = s.KategoriId,
        Kategori = store.FindKategori(s.KategoriId)!,
        UyelikPaketId = s.UyelikPaketId,
        Paket = store.FindPaket(s.UyelikPaketId)!,
        Baslangic = s.Baslangic,
        Bitis = s.Bitis,
        IsActive = s.IsActive,
    };

    public static Order Order(ApiStore store, Order o) => new Order
    {
        Id = o.Id,
        UserId = o.UserId,
        Tutar = o.Tutar,
        Tarih = o.Tarih,
        IsOdendi = o.IsOdendi,
        IsIptal = o.IsIptal,
        IsIade = o.IsIade,
        KampanyaId = o.KampanyaId,
        Kampanya = o.KampanyaId == null ? null! : store.Kampanyalar.FirstOrDefault(k => k.Id == o.KampanyaId)!,
    };

    public static List<Subscription> SubscriptionsOf(ApiStore store, Order o) =>
        store.OrderSubscriptions.TryGetValue(o.Id, out var ids)
            ? store.Subscriptions.Where(s => ids.Contains(s.Id)).Select(s => Subscription(store, s)).ToList()
            : new List<Subscription>();
}
