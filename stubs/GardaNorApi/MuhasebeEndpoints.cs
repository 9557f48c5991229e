// Stand-in for the Gardanor backend API: accounts (cari), locations, membership packages, subscriptions, orders,
// payment history and campaigns, as src/Services/MuhasebeService.cs calls them.
using GardaNor.DAL.Dto.Requests;
using GardaNor.DAL.Dto.Responses;
using GardaNor.DAL.Models;

namespace GardaNor.Api;

public static class MuhasebeEndpoints
{
    public static void Map(ApiRoutes api)
    {
        api.Get("muhasebe/Cari/GetCariById/{userId}", Guard.None, GetCariById);
        api.Post("muhasebe/Cari/CariGuncelle", Guard.Token, CariGuncelle);
        api.Post("muhasebe/Cari/UserLokasyonGuncelle", Guard.Token, UserLokasyonGuncelle);
        api.Post("muhasebe/Cari/MagazasLokasyonGuncelle", Guard.Token, MagazaLokasyonGuncelle);
        api.Get("muhasebe/uyelikpaket/GetAllUyelikPaket", Guard.Token, GetAllUyelikPaket);
        api.Get("muhasebe/Subscription/Get_BekleyenOdeme/{userId}", Guard.Token, BekleyenOdeme);
        api.Post("muhasebe/Subscription/UpsertSubscription", Guard.Token, UpsertSubscription);
        api.Post("muhasebe/Order/UpsertOrder", Guard.Token, UpsertOrder);
        api.Post("muhasebe/Order/OrderaSubscriptionEkle", Guard.Token, OrderaSubscriptionEkle);
        api.Get("muhasebe/Order/GetOrderById/{id}", Guard.Token, GetOrderById);
        api.Get("muhasebe/Order/OrderSubscriptionIptalEt/{id}", Guard.Token, OrderIptal);
        api.Post("muhasebe/Order/GetOrdersByUser", Guard.Token, GetOrdersByUser);
        api.Get("muhasebe/Order/GetActiveOrderWithSubscriptionsByUserId/{userId}", Guard.Token, ActiveOrder);
        api.Post("muhasebe/Transaction/GetAllTransActionsByUser", Guard.Token, Transactions);
        api.Post("muhasebe/kampanya/CheckKampanya", Guard.Token, CheckKampanya);
        api.Post("muhasebe/kampanya/Kampanya_UyelikBaslat/{orderId}", Guard.Token, KampanyaUyelikBaslat);
    }

    // ---------------------------------------------------------------- accounts

    private static IResult GetCariById(Call call)
    {
        var user = call.Store.FindUser(call.Route("userId"));
        return user == null ? Answer.Fail("Kullanıcı bulunamadı.") : Answer.Ok(Views.Cari(call, user));
    }

    private static IResult CariGuncelle(Call call)
    {
        var dto = call.Body<CariDto>();
        if (!call.IsSelf(dto.Id)) return Answer.Forbidden();
        var user = call.User!;
        var c = user.Cari ??= new CariDto();
        c.Id = user.Id;
        if (!string.IsNullOrWhiteSpace(dto.Ad)) user.Ad = dto.Ad.Trim();
        if (!string.IsNullOrWhiteSpace(dto.Soyad)) user.Soyad = dto.Soyad.Trim();
        c.CariAdi = dto.CariAdi;
        c.CariTipi = dto.CariTipi;
        c.CariEmail = dto.CariEmail;
        c.CariAdres = dto.CariAdres;
        c.CariIl = dto.CariIl;
        c.CariIlce = dto.CariIlce;
        c.CariMahalle = dto.CariMahalle;
        c.CariSabitTelefon = dto.CariSabitTelefon;
        c.CariVergiDairesi = dto.CariVergiDairesi;
        c.CariVergiNo = dto.CariVergiNo;
        c.IsProfilCari = dto.IsProfilCari;
        c.IsCariHizmetAktif = dto.IsCariHizmetAktif;
        // An account that becomes a provider account makes a buyer a seller.
        if (c.IsProfilCari && user.Role == "Alici") user.Role = "Satici";
        return Answer.Ok(Views.Cari(call, user), "Profil kaydedildi.");
    }

    private static IResult UserLokasyonGuncelle(Call call)
    {
        var dto = call.Body<UserLokasyonDto>();
        if (!call.IsSelf(dto.Id)) return Answer.Forbidden();
        if (!ValidPoint(dto.Latitude, dto.Longitude)) return Answer.Fail("Konum geçersiz.");
        call.User!.Latitude = dto.Latitude;
        call.User.Longitude = dto.Longitude;
        return Answer.Ok(dto, "Konum kaydedildi.");
    }

    private static IResult MagazaLokasyonGuncelle(Call call)
    {
        var dto = call.Body<UserLokasyonDto>();
        if (!call.IsSelf(dto.Id)) return Answer.Forbidden();
        if (!ValidPoint(dto.Latitude, dto.Longitude)) return Answer.Fail("Konum geçersiz.");
        var m = call.Store.MagazaOf(call.User!.Id);
        if (m == null) return Answer.Fail("Mağaza bulunamadı. Önce mağaza ekleyiniz.");
        m.Latitude = dto.Latitude;
        m.Longitude = dto.Longitude;
        return Answer.Ok(m, "Mağaza konumu kaydedildi.");
    }

    private static bool ValidPoint(double lat, double lon) =>
        lat >= -90 && lat <= 90 && lon >= -180 && lon <= 180 && !(lat == 0 && lon == 0);

    // ---------------------------------------------------------------- membership

    private static IResult GetAllUyelikPaket(Call call)
    {
        var q = call.Query("isActive");
        bool? isActive = bool.TryParse(q, out var b) ? b : null;
        return Answer.Ok(call.Store.Paketler.Where(p => isActive == null || p.IsActive == isActive).OrderBy(p => p.SureAy).ToList());
    }

    private static IResult BekleyenOdeme(Call call)
    {
        if (!call.IsSelf(call.Route("userId"))) return Answer.Forbidden();
        var store = call.Store;
        var dto = new KategoriListDto();
        foreach (var k in store.KategorilerOfUser(call.User!.Id))
        {
            if (store.HasPaidSubscription(call.User.Id, k.Id)) dto.UyeKategoriList.Add(k);
            else dto.NonUyeKategoriList.Add(k);
        }
        return Answer.Ok(dto);
    }

    private static IResult UpsertSubscription(Call call)
    {
        var store = call.Store;
        var dto = call.Body<Subscription>();
        if (!call.IsSelf(dto.UserId)) return Answer.Forbidden();
        if (store.FindKategori(dto.KategoriId) == null) return Answer.Fail("Kategori bulunamadı.");
        var paket = store.FindPaket(dto.UyelikPaketId);
        if (paket == null || !paket.IsActive) return Answer.Fail("Üyelik paketi bulunamadı.");

        Subscription? s;
        if (dto.Id != 0)
        {
            s = store.Subscriptions.FirstOrDefault(x => x.Id == dto.Id);
            if (s == null) return Answer.Fail("Abonelik bulunamadı.");
            if (s.UserId != call.User!.Id) return Answer.Forbidden();
            if (s.IsActive) return Answer.Fail("Ödenmiş abonelik değiştirilemez.");
        }
        else
        {
            s = new Subscription { Id = store.NextSubscriptionId(), UserId = call.User!.Id };
            store.Subscriptions.Add(s);
        }
        s.KategoriId = dto.KategoriId;
        s.UyelikPaketId = dto.UyelikPaketId;
        s.Baslangic = dto.Baslangic == default ? ApiStore.NowTr : DateTime.SpecifyKind(dto.Baslangic, DateTimeKind.Unspecified);
        s.Bitis = null;
        // A subscription becomes active only when its order is paid (or a campaign covers it).
        s.IsActive = false;
        return Answer.Ok(Views.Subscription(store, s));
    }

    // ---------------------------------------------------------------- orders

    private static Order? OwnOrder(Call call, string routeName, out IResult? error)
    {
        error = null;
        if (!int.TryParse(call.Route(routeName), out var id)) { error = Answer.Fail("Sipariş bulunamadı."); return null; }
        var o = call.Store.Orders.FirstOrDefault(x => x.Id == id);
        if (o == null) { error = Answer.Fail("Sipariş bulunamadı."); return null; }
        if (o.UserId != call.User!.Id) { error = Answer.Forbidden(); return null; }
        return o;
    }

    private static IResult UpsertOrder(Call call)
    {
        var store = call.Store;
        var dto = call.Body<Order>();
        if (!call.IsSelf(dto.UserId)) return Answer.Forbidden();
        if (dto.Tutar < 0) return Answer.Fail("Tutar geçersiz.");
        Order? o;
        if (dto.Id != 0)
        {
            o = store.Orders.FirstOrDefault(x => x.Id == dto.Id);
            if (o == null) return Answer.Fail("Sipariş bulunamadı.");
            if (o.UserId != call.User!.Id) return Answer.Forbidden();
            if (o.IsOdendi || o.IsIptal) return Answer.Fail("Kapanmış sipariş değiştirilemez.");
        }
        else
        {
            o = new Order { Id = store.NextOrderId(), UserId = call.User!.Id };
            store.Orders.Add(o);
            store.OrderSubscriptions[o.Id] = new List<int>();
        }
        o.Tutar = dto.Tutar;
        o.Tarih = dto.Tarih == default ? ApiStore.NowTr : DateTime.SpecifyKind(dto.Tarih, DateTimeKind.Unspecified);
        return Answer.Ok(Views.Order(store, o));
    }

    private static IResult OrderaSubscriptionEkle(Call call)
    {
        var store = call.Store;
        var dto = call.Body<OrderSubscriptionDto>();
        var o = store.Orders.FirstOrDefault(x => x.Id == dto.OrderId);
        var s = store.Subscriptions.FirstOrDefault(x => x.Id == dto.SubscriptionId);
        if (o == null) return Answer.Fail("Sipariş bulunamadı.");
        if (s == null) return Answer.Fail("Abonelik bulunamadı.");
        if (o.UserId != call.User!.Id || s.UserId != call.User.Id) return Answer.Forbidden();
        if (o.IsOdendi || o.IsIptal) return Answer.Fail("Kapanmış siparişe abonelik eklenemez.");
        // A subscription belongs to one order.
        foreach (var list in store.OrderSubscriptions.Values) list.Remove(s.Id);
        if (!store.OrderSubscriptions.TryGetValue(o.Id, out var ids)) store.OrderSubscriptions[o.Id] = ids = new List<int>();
        ids.Add(s.Id);
        return Answer.Ok(dto);
    }

    private static IResult GetOrderById(Call call)
    {
        var o = OwnOrder(call, "id", out var error);
        return o == null ? error! : Answer.Ok(Views.Order(call.Store, o));
    }

    private static IResult OrderIptal(Call call)
    {
        var store = call.Store;
        var o = OwnOrder(call, "id", out var error);
        if (o == null) return error!;
        if (o.IsOdendi) return Answer.Fail("Ödenmiş sipariş iptal edilemez.");
        if (o.IsIptal) return Answer.Fail("Sipariş zaten iptal edilmiş.");
        o.IsIptal = true;
        // The order's subscriptions are cancelled with it (removed: they were never active).
        if (store.OrderSubscriptions.TryGetValue(o.Id, out var ids))
        {
            store.Subscriptions.RemoveAll(s => ids.Contains(s.Id) && !s.IsActive);
            ids.Clear();
        }
        return Answer.Ok(Views.Order(store, o), "Sipariş iptal edildi.");
    }

    private static IEnumerable<Order> OrdersFor(Call call, ByUserDto dto) =>
        call.Store.Orders.Where(o => o.UserId == call.User!.Id
                                     && (dto.IsIptal == null || o.IsIptal == dto.IsIptal)
                                     && (dto.IsIade == null || o.IsIade == dto.IsIade))
            .OrderByDescending(o => o.Tarih).ThenByDescending(o => o.Id);

    private static IResult GetOrdersByUser(Call call)
    {
        var dto = call.Body<ByUserDto>();
        if (!call.IsSelf(dto.UserId)) return Answer.Forbidden();
        return Answer.Ok(OrdersFor(call, dto).Select(o => Views.Order(call.Store, o)).ToList());
    }

    private static IResult ActiveOrder(Call call)
    {
        if (!call.IsSelf(call.Route("userId"))) return Answer.Forbidden();
        var store = call.Store;
        var o = store.Orders.Where(x => x.UserId == call.User!.Id && !x.IsOdendi && !x.IsIptal)
            .OrderByDescending(x => x.Id).FirstOrDefault();
        if (o == null) return Answer.Fail("Ödeme bekleyen sipariş yok.");
        return Answer.Ok(new ActiveOrderWithSubscriptionsDto { ActiveOrder = Views.Order(store, o), Subscriptions = Views.SubscriptionsOf(store, o) });
    }

    private static IResult Transactions(Call call)
    {
        var dto = call.Body<ByUserDto>();
        if (!call.IsSelf(dto.UserId)) return Answer.Forbidden();
        var store = call.Store;
        var list = OrdersFor(call, dto).Where(o => o.IsOdendi)
            .Select(o => new TosDto { Order = Views.Order(store, o), Subscriptions = Views.SubscriptionsOf(store, o) })
            .Where(t => t.Subscriptions.Count > 0)
            .ToList();
        return Answer.Ok(list);
    }

    // ---------------------------------------------------------------- campaigns

    private static IResult CheckKampanya(Call call)
    {
        var store = call.Store;
        var dto = call.Body<KampanyaDto>();
        if (!call.IsSelf(dto.UserId)) return Answer.Forbidden();
        var code = (dto.KampanyaKodu ?? "").Trim();
        var k = store.Kampanyalar.FirstOrDefault(x => string.Equals(x.KampanyaKodu, code, StringComparison.OrdinalIgnoreCase));
        if (k == null || store.PasifKampanyaIds.Contains(k.Id)) return Answer.Fail("Kampanya kodu geçersiz.");
        var userId = call.User!.Id;
        var open = store.Orders.Where(o => o.UserId == userId && !o.IsOdendi && !o.IsIptal).OrderByDescending(o => o.Id).FirstOrDefault();
        if (open == null) return Answer.Fail("Kampanya uygulanacak sipariş bulunamadı.");
        if (open.KampanyaId != null) return Answer.Fail("Bu siparişe daha önce kampanya uygulanmış.");
        // Used: on any order of the user that was not cancelled.
        if (store.Orders.Any(o => o.UserId == userId && !o.IsIptal && o.KampanyaId == k.Id)) return Answer.Fail("Kampanya kodu daha önce kullanılmış.");
        open.KampanyaId = k.Id;
        // The order's Tutar is what is still due.
        open.Tutar = Math.Max(0m, open.Tutar - k.IndirimTutar);
        return Answer.Ok(new Kampanya { Id = k.Id, KampanyaKodu = k.KampanyaKodu, IndirimTutar = k.IndirimTutar }, "Kampanya uygulandı.");
    }

    private static IResult KampanyaUyelikBaslat(Call call)
    {
        var store = call.Store;
        var o = OwnOrder(call, "orderId", out var error);
        if (o == null) return error!;
        if (o.IsOdendi) return Answer.Fail("Sipariş zaten ödenmiş.");
        if (o.IsIptal) return Answer.Fail("Sipariş iptal edilmiş.");
        var k = o.KampanyaId == null ? null : store.Kampanyalar.FirstOrDefault(x => x.Id == o.KampanyaId);
        if (k == null) return Answer.Fail("Siparişe uygulanmış kampanya yok.");
        if (o.Tutar > 0) return Answer.Fail("Kampanya sipariş tutarını karşılamıyor; kalan tutar ödenmelidir.");
        var subs = store.OrderSubscriptions.TryGetValue(o.Id, out var ids)
            ? store.Subscriptions.Where(s => ids.Contains(s.Id)).ToList()
            : new List<Subscription>();
        if (subs.Count == 0) return Answer.Fail("Siparişte abonelik yok.");
        var now = ApiStore.NowTr;
        foreach (var s in subs)
        {
            var paket = store.FindPaket(s.UyelikPaketId);
            s.Baslangic = now;
            s.Bitis = now.AddMonths(paket?.SureAy ?? 1);
            s.IsActive = true;
        }
        o.IsOdendi = true;
        return Answer.Ok(new ActiveOrderWithSubscriptionsDto { ActiveOrder = Views.Order(store, o), Subscriptions = Views.SubscriptionsOf(store, o) },
            "Üyelik başlatıldı.");
    }
}
