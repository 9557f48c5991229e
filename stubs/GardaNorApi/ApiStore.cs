// Stand-in for the Gardanor backend API: the in-memory state (users, accounts, stores, pictures, categories,
// packages, campaigns, orders, subscriptions, address lists, SMS codes, refresh tokens), seeded at start from
// seed.json. Registered as a singleton; tests read it from factory.Services.
using System.Collections.Concurrent;
using System.Globalization;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using GardaNor.DAL.Dto.Requests;
using GardaNor.DAL.Dto.Responses;
using GardaNor.DAL.Models;
using Newtonsoft.Json;

namespace GardaNor.Api;

/// <summary>A user of the stand-in (what the identity service and the account tables hold).</summary>
public class StoredUser
{
    public string Id { get; set; } = Guid.NewGuid().ToString();
    /// <summary>10 digits starting with 5 (the app's masked GSM box gives it so).</summary>
    public string Gsm { get; set; } = "";
    public string Ad { get; set; } = "";
    public string Soyad { get; set; } = "";
    /// <summary>"Alici" or "Satici" (the token's role claim).</summary>
    public string Role { get; set; } = "Alici";
    /// <summary>Last location the phone reported (registration, Anasayfa).</summary>
    public double? Latitude { get; set; }
    public double? Longitude { get; set; }
    public bool IsActive { get; set; } = true;
    public bool IsIletisimIzin { get; set; }
    /// <summary>False until the first SMS code of the user has been confirmed.</summary>
    public bool IsVerified { get; set; }
    public DateTime CreatedAt { get; set; } = ApiStore.NowTr;
    /// <summary>The account (cari) fields; Id/Ad/Soyad/Gsm are taken from the user when answered.</summary>
    public CariDto Cari { get; set; } = new CariDto();
}

public class RefreshTokenRecord
{
    public string Token { get; set; } = "";
    public string UserId { get; set; } = "";
    public DateTime ExpiresUtc { get; set; }
}

public class StoredImage
{
    public byte[] Data { get; set; } = Array.Empty<byte>();
    public string ContentType { get; set; } = "image/png";
}

public class ApiStore
{
    public const string DefaultApiKey = "gardanor-local-key";
    public const string DefaultJwtKey = "gardanor-stand-in-jwt-signing-key-0123456789abcdef";
    public const string NoAvatarFile = "no_avatar.png";
    public const double DefaultSearchDistanceKm = 25;
    public const int MaxPicturesPerUser = 14;
    public static readonly TimeSpan RouteLifetime = TimeSpan.FromHours(48);

    /// <summary>The app's clock: UTC+3 (DateTime.UtcNow.AddHours(3)), without a zone mark on the wire.</summary>
    public static DateTime NowTr => DateTime.SpecifyKind(DateTime.UtcNow.AddHours(3), DateTimeKind.Unspecified);

    /// <summary>Every read and write of the state below happens under this lock.</summary>
    public object Gate { get; } = new object();

    public string ApiKey { get; }
    public TokenService Tokens { get; }

    public List<Kategori> Kategoriler { get; } = new();
    /// <summary>Display order of the categories (seed "Sira"), by category id.</summary>
    public Dictionary<int, int> KategoriSira { get; } = new();
    public List<AltKategori> AltKategoriler { get; } = new();
    public List<UyelikPaket> Paketler { get; } = new();
    public List<Kampanya> Kampanyalar { get; } = new();
    /// <summary>Ids of campaigns that are no longer valid.</summary>
    public HashSet<int> PasifKampanyaIds { get; } = new();
    public List<string> Iller { get; } = new();
    public Dictionary<string, List<string>> Ilceler { get; } = new();
    /// <summary>Neighbourhoods by "il|ilce".</summary>
    public Dictionary<string, List<string>> Mahalleler { get; } = new();

    public List<StoredUser> Users { get; } = new();
    /// <summary>The last SMS code drawn per GSM (10 digits, e.g. "5321000001"), removed once used.</summary>
    public ConcurrentDictionary<string, string> SmsCodes { get; } = new();
    /// <summary>The subcategory ids each user (seller) offers, by user id.</summary>
    public Dictionary<string, HashSet<int>> SaticiAltKategorileri { get; } = new();
    public List<Magaza> Magazalar { get; } = new();
    /// <summary>Pictures; PictureUrl holds the file name under /pictures/ (answers make it absolute), PictureData is not kept.</summary>
    public List<Picture> Pictures { get; } = new();
    /// <summary>Image bytes served at /pictures/{name}, by file name.</summary>
    public ConcurrentDictionary<string, StoredImage> Images { get; } = new(StringComparer.OrdinalIgnoreCase);
    public List<Order> Orders { get; } = new();
    public List<Subscription> Subscriptions { get; } = new();
    /// <summary>Subscription ids attached to each order (OrderaSubscriptionEkle), by order id.</summary>
    public Dictionary<int, List<int>> OrderSubscriptions { get; } = new();
    public Dictionary<string, RefreshTokenRecord> RefreshTokens { get; } = new();

    private int _nextMagazaId = 1, _nextOrderId = 1, _nextSubscriptionId = 1;

    public ApiStore(IConfiguration configuration, IWebHostEnvironment environment)
    {
        ApiKey = Setting(configuration, "ApiKey", DefaultApiKey);
        Tokens = new TokenService(Setting(configuration, "JwtKey", DefaultJwtKey));
        Images[NoAvatarFile] = new StoredImage { Data = Png.Solid(160, 160, 200, 200, 200) };
        Seed(LoadSeedText(environment.ContentRootPath));
    }

    private static string Setting(IConfiguration c, string key, string fallback)
    {
        var v = c[key];
        return string.IsNullOrWhiteSpace(v) ? fallback : v;
    }

    // ---------------------------------------------------------------- seed

    private static string LoadSeedText(string contentRoot)
    {
        foreach (var dir in new[] { AppContext.BaseDirectory, contentRoot })
        {
            var path = Path.Combine(dir ?? "", "seed.json");
            if (File.Exists(path)) return File.ReadAllText(path, Encoding.UTF8);
        }
        using var stream = typeof(ApiStore).Assembly.GetManifestResourceStream("GardaNor.Api.seed.json")
            ?? throw new FileNotFoundException("seed.json not found beside the stand-in");
        using var reader = new StreamReader(stream, Encoding.UTF8);
        return reader.ReadToEnd();
    }

    private class SeedFile
    {
        public List<SeedKategori> Kategoriler { get; set; } = new();
        public List<AltKategori> AltKategoriler { get; set; } = new();
        public List<UyelikPaket> UyelikPaketler { get; set; } = new();
        public List<SeedKampanya> Kampanyalar { get; set; } = new();
        public List<string> Iller { get; set; } = new();
        public Dictionary<string, List<string>> Ilceler { get; set; } = new();
        public List<SeedMahalleler> Mahalleler { get; set; } = new();
        public List<SeedUser> Kullanicilar { get; set; } = new();
    }
    private class SeedKategori : Kategori { public int Sira { get; set; } }
    private class SeedKampanya : Kampanya { public bool IsActive { get; set; } = true; }
    private class SeedMahalleler { public string Il { get; set; } = ""; public string Ilce { get; set; } = ""; public List<string> Mahalleler { get; set; } = new(); }
    private class SeedMagaza
    {
        public string? MagazaAciklama { get; set; }
        public int GoruntulenmeSay { get; set; }
        public double? Latitude { get; set; }
        public double? Longitude { get; set; }
        public bool IsTasimaAktif { get; set; }
        public string? KalkisSehir { get; set; }
        public string? VarisSehir { get; set; }
        public string? AraSehirler { get; set; }
        /// <summary>Hours before the stand-in's start at which the route was activated.</summary>
        public double? TasimaAktivasyonSaatOnce { get; set; }
    }
    private class SeedAbonelik { public int KategoriId { get; set; } public int UyelikPaketId { get; set; } public int BaslangicGunOnce { get; set; } }
    private class SeedResim { public bool IsApproved { get; set; } public bool IsProfilePicture { get; set; } }
    private class SeedUser
    {
        public string Id { get; set; } = "";
        public string Gsm { get; set; } = "";
        public string Ad { get; set; } = "";
        public string Soyad { get; set; } = "";
        public string Role { get; set; } = "Alici";
        public double? Latitude { get; set; }
        public double? Longitude { get; set; }
        public CariDto? Cari { get; set; }
        public SeedMagaza? Magaza { get; set; }
        public List<int> AltKategoriIdler { get; set; } = new();
        public List<SeedAbonelik> Abonelikler { get; set; } = new();
        public List<SeedResim> Resimler { get; set; } = new();
    }

    private void Seed(string json)
    {
        var seed = JsonConvert.DeserializeObject<SeedFile>(json) ?? new SeedFile();
        foreach (var k in seed.Kategoriler)
        {
            Kategoriler.Add(new Kategori { Id = k.Id, KategoriAdi = k.KategoriAdi, KategoriPicUrl = k.KategoriPicUrl, IsActive = k.IsActive });
            KategoriSira[k.Id] = k.Sira;
            if (!string.IsNullOrWhiteSpace(k.KategoriPicUrl))
            {
                Images[k.KategoriPicUrl] = new StoredImage { Data = Png.Placeholder(k.KategoriPicUrl) };
            }
        }
        foreach (var a in seed.AltKategoriler)
        {
            AltKategoriler.Add(new AltKategori { Id = a.Id, AltKategoriAdi = a.AltKategoriAdi, KategoriId = a.KategoriId });
        }
        Paketler.AddRange(seed.UyelikPaketler);
        foreach (var k in seed.Kampanyalar)
        {
            Kampanyalar.Add(new Kampanya { Id = k.Id, KampanyaKodu = k.KampanyaKodu, IndirimTutar = k.IndirimTutar });
            if (!k.IsActive) PasifKampanyaIds.Add(k.Id);
        }
        Iller.AddRange(seed.Iller);
        foreach (var kv in seed.Ilceler) Ilceler[kv.Key] = kv.Value;
        foreach (var m in seed.Mahalleler) Mahalleler[m.Il + "|" + m.Ilce] = m.Mahalleler;

        var now = NowTr;
        foreach (var su in seed.Kullanicilar)
        {
            var user = new StoredUser
            {
                Id = su.Id,
                Gsm = su.Gsm,
                Ad = su.Ad,
                Soyad = su.Soyad,
                Role = su.Role,
                Latitude = su.Latitude,
                Longitude = su.Longitude,
                IsActive = true,
                IsVerified = true,
                CreatedAt = now.AddDays(-90),
                Cari = su.Cari ?? new CariDto(),
            };
            user.Cari.Id = user.Id;
            Users.Add(user);
            SaticiAltKategorileri[user.Id] = new HashSet<int>(su.AltKategoriIdler);

            if (su.Magaza != null)
            {
                var m = new Magaza
                {
                    Id = _nextMagazaId++,
                    UserId = user.Id,
                    MagazaAciklama = su.Magaza.MagazaAciklama ?? "",
                    Latitude = su.Magaza.Latitude,
                    Longitude = su.Magaza.Longitude,
                    KalkisSehir = su.Magaza.KalkisSehir ?? "",
                    VarisSehir = su.Magaza.VarisSehir ?? "",
                    AraSehirler = su.Magaza.AraSehirler ?? "",
                };
                m.GoruntulenmeSay = su.Magaza.GoruntulenmeSay;
                m.IsTasimaAktif = su.Magaza.IsTasimaAktif;
                m.TasimaAktivasyonTarih = su.Magaza.IsTasimaAktif && su.Magaza.TasimaAktivasyonSaatOnce.HasValue
                    ? now.AddHours(-su.Magaza.TasimaAktivasyonSaatOnce.Value)
                    : null;
                Magazalar.Add(m);
            }

            if (su.Abonelikler.Count > 0)
            {
                var subs = new List<Subscription>();
                foreach (var sa in su.Abonelikler)
                {
                    var paket = Paketler.First(p => p.Id == sa.UyelikPaketId);
                    var start = now.AddDays(-sa.BaslangicGunOnce);
                    subs.Add(new Subscription
                    {
                        Id = _nextSubscriptionId++,
                        UserId = user.Id,
                        KategoriId = sa.KategoriId,
                        UyelikPaketId = sa.UyelikPaketId,
                        Baslangic = start,
                        Bitis = start.AddMonths(paket.SureAy),
                        IsActive = true,
                    });
                }
                Subscriptions.AddRange(subs);
                var order = new Order
                {
                    Id = _nextOrderId++,
                    UserId = user.Id,
                    Tutar = subs.Sum(s => Paketler.First(p => p.Id == s.UyelikPaketId).Fiyat),
                    Tarih = subs.Min(s => s.Baslangic),
                    IsOdendi = true,
                };
                Orders.Add(order);
                OrderSubscriptions[order.Id] = subs.Select(s => s.Id).ToList();
            }

            for (int i = 0; i < su.Resimler.Count; i++)
            {
                var id = DeterministicGuid(user.Id + "/" + i);
                var file = id + ".png";
                Images[file] = new StoredImage { Data = Png.Placeholder(file, 320) };
                Pictures.Add(new Picture
                {
                    Id = id,
                    UserId = user.Id,
                    PictureUrl = file,
                    IsApproved = su.Resimler[i].IsApproved,
                    IsProfilePicture = su.Resimler[i].IsProfilePicture,
                });
            }
        }
    }

    private static string DeterministicGuid(string text) =>
        new Guid(MD5.HashData(Encoding.UTF8.GetBytes(text))).ToString();

    // ---------------------------------------------------------------- ids

    public int NextMagazaId() => _nextMagazaId++;
    public int NextOrderId() => _nextOrderId++;
    public int NextSubscriptionId() => _nextSubscriptionId++;

    // ---------------------------------------------------------------- lookups

    /// <summary>10 digits starting with 5, from any spelling ("0532 ...", "+90 532 ...", "(532) 123-45-67");
    /// null when it is not a GSM number.</summary>
    public static string? NormalizeGsm(string? gsm)
    {
        if (string.IsNullOrWhiteSpace(gsm)) return null;
        var digits = new string(gsm.Where(char.IsDigit).ToArray());
        if (digits.Length == 12 && digits.StartsWith("90")) digits = digits[2..];
        if (digits.Length == 11 && digits.StartsWith("0")) digits = digits[1..];
        return digits.Length == 10 && digits[0] == '5' ? digits : null;
    }

    public StoredUser? FindUser(string? id) =>
        string.IsNullOrWhiteSpace(id) ? null : Users.FirstOrDefault(u => string.Equals(u.Id, id.Trim(), StringComparison.OrdinalIgnoreCase));

    public StoredUser? FindUserByGsm(string? gsm)
    {
        var n = NormalizeGsm(gsm);
        return n == null ? null : Users.FirstOrDefault(u => u.Gsm == n);
    }

    public Magaza? MagazaOf(string userId) => Magazalar.FirstOrDefault(m => m.UserId == userId);

    public Kategori? FindKategori(int id) => Kategoriler.FirstOrDefault(k => k.Id == id);

    public UyelikPaket? FindPaket(int id) => Paketler.FirstOrDefault(p => p.Id == id);

    public IEnumerable<Kategori> KategorilerSirali() =>
        Kategoriler.OrderBy(k => KategoriSira.TryGetValue(k.Id, out var s) ? s : int.MaxValue).ThenBy(k => k.Id);

    public HashSet<int> AltKategoriIdsOf(string userId)
    {
        if (!SaticiAltKategorileri.TryGetValue(userId, out var set))
        {
            set = new HashSet<int>();
            SaticiAltKategorileri[userId] = set;
        }
        return set;
    }

    /// <summary>The categories of the subcategories the user offers.</summary>
    public List<Kategori> KategorilerOfUser(string userId)
    {
        var ids = AltKategoriIdsOf(userId);
        var katIds = AltKategoriler.Where(a => ids.Contains(a.Id)).Select(a => a.KategoriId).ToHashSet();
        return KategorilerSirali().Where(k => katIds.Contains(k.Id)).ToList();
    }

    /// <summary>The user offers at least one subcategory of the category.</summary>
    public bool OffersKategori(string userId, int kategoriId)
    {
        var ids = AltKategoriIdsOf(userId);
        return AltKategoriler.Any(a => a.KategoriId == kategoriId && ids.Contains(a.Id));
    }

    /// <summary>A paid (activated) subscription for the category that has not ended.</summary>
    public bool HasPaidSubscription(string userId, int kategoriId)
    {
        var now = NowTr;
        return Subscriptions.Any(s => s.UserId == userId && s.KategoriId == kategoriId && s.IsActive && (s.Bitis == null || s.Bitis > now));
    }

    /// <summary>Transport switch on, both ends set, activated less than 48 h ago.</summary>
    public static bool IsRouteActive(Magaza m)
    {
        if (!(m.IsTasimaAktif == true) || string.IsNullOrWhiteSpace(m.KalkisSehir) || string.IsNullOrWhiteSpace(m.VarisSehir)) return false;
        if (m.TasimaAktivasyonTarih == null) return false;
        var elapsed = NowTr - m.TasimaAktivasyonTarih.Value;
        return elapsed >= TimeSpan.FromMinutes(-5) && elapsed < RouteLifetime;
    }

    public static List<string> SplitCities(string? joined) =>
        string.IsNullOrWhiteSpace(joined)
            ? new List<string>()
            : joined.Split(',', StringSplitOptions.TrimEntries | StringSplitOptions.RemoveEmptyEntries).ToList();

    // ---------------------------------------------------------------- Turkish text

    public static readonly CultureInfo Tr = CultureInfo.GetCultureInfo("tr-TR");

    /// <summary>Lower case by Turkish rules (I→ı, İ→i) whatever the globalization mode.</summary>
    public static string TrLower(string? s)
    {
        if (string.IsNullOrEmpty(s)) return "";
        var sb = new StringBuilder(s.Length);
        foreach (var c in s.Trim())
        {
            sb.Append(c switch { 'I' => 'ı', 'İ' => 'i', _ => char.ToLowerInvariant(c) });
        }
        return sb.ToString();
    }

    public static bool TrEquals(string? a, string? b) => TrLower(a) == TrLower(b);

    public static bool TrContains(string? text, string? keyword) =>
        !string.IsNullOrEmpty(keyword) && TrLower(text).Contains(TrLower(keyword), StringComparison.Ordinal);

    public static int TrCompare(string? a, string? b) => string.Compare(a, b, Tr, CompareOptions.IgnoreCase);

    // ---------------------------------------------------------------- geography

    /// <summary>Great-circle (haversine) distance in km.</summary>
    public static double HaversineKm(double lat1, double lon1, double lat2, double lon2)
    {
        const double R = 6371.0;
        double dLat = (lat2 - lat1) * Math.PI / 180, dLon = (lon2 - lon1) * Math.PI / 180;
        double a = Math.Sin(dLat / 2) * Math.Sin(dLat / 2) +
                   Math.Cos(lat1 * Math.PI / 180) * Math.Cos(lat2 * Math.PI / 180) * Math.Sin(dLon / 2) * Math.Sin(dLon / 2);
        return 2 * R * Math.Asin(Math.Min(1, Math.Sqrt(a)));
    }

    /// <summary>Where a seller is: the store location, else the user's last location.</summary>
    public (double Lat, double Lon)? PositionOf(StoredUser user)
    {
        var m = MagazaOf(user.Id);
        if (m?.Latitude != null && m.Longitude != null) return (m.Latitude.Value, m.Longitude.Value);
        if (user.Latitude != null && user.Longitude != null) return (user.Latitude.Value, user.Longitude.Value);
        return null;
    }

    // ---------------------------------------------------------------- tokens

    /// <summary>A new access token (24 h unless given) and refresh token for the user; the refresh token is kept.</summary>
    public AuthenticationResult IssueTokens(StoredUser user, TimeSpan? lifetime = null)
    {
        var refresh = TokenService.CreateRefreshToken();
        RefreshTokens[refresh] = new RefreshTokenRecord
        {
            Token = refresh,
            UserId = user.Id,
            ExpiresUtc = DateTime.UtcNow.Add(TokenService.RefreshTokenLifetime),
        };
        return new AuthenticationResult
        {
            Success = true,
            Token = Tokens.CreateAccessToken(user, lifetime ?? TokenService.AccessTokenLifetime),
            RefreshToken = refresh,
        };
    }

    /// <summary>Draws a 6-digit code for the GSM, keeps it and writes the "SMS" to standard output.</summary>
    public string SendSmsCode(string gsm)
    {
        var code = RandomNumberGenerator.GetInt32(0, 1_000_000).ToString("D6");
        SmsCodes[gsm] = code;
        Console.WriteLine($"SMS to {gsm}: {code}");
        return code;
    }

    // ---------------------------------------------------------------- removal

    /// <summary>Removes the user and everything of theirs.</summary>
    public void RemoveUser(StoredUser user)
    {
        Users.Remove(user);
        SmsCodes.TryRemove(user.Gsm, out _);
        SaticiAltKategorileri.Remove(user.Id);
        Magazalar.RemoveAll(m => m.UserId == user.Id);
        foreach (var p in Pictures.Where(p => p.UserId == user.Id).ToList())
        {
            Images.TryRemove(p.PictureUrl ?? "", out _);
            Pictures.Remove(p);
        }
        foreach (var o in Orders.Where(o => o.UserId == user.Id).ToList())
        {
            OrderSubscriptions.Remove(o.Id);
            Orders.Remove(o);
        }
        Subscriptions.RemoveAll(s => s.UserId == user.Id);
        foreach (var key in RefreshTokens.Where(kv => kv.Value.UserId == user.Id).Select(kv => kv.Key).ToList())
        {
            RefreshTokens.Remove(key);
        }
    }
}
