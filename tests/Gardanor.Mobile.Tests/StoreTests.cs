using AngleSharp.Dom;
using Bunit;
using Xunit;
using GardaNor.DAL.Dto.Requests;
using GardaNor.DAL.Models;
using Gardanor.Mobile.Pages;
using Gardanor.Mobile.Services.IServices;
using Gardanor.Mobile.Shared;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using SkiaSharp;
using GardaNor.Api;
using Microsoft.Maui.Storage;
using Newtonsoft.Json;

namespace Gardanor.Mobile.Tests;

public abstract class StoreTest : AppTest
{
    protected static readonly TimeSpan Wait = TimeSpan.FromSeconds(5);
    protected const string Yilmaz = "5f2b7c1e-0a41-4d3b-9c61-1a2b3c4d5e01";
    protected const string Ozturk = "5f2b7c1e-0a41-4d3b-9c61-1a2b3c4d5e05";

    protected static IElement Button<T>(IRenderedComponent<T> cut, string text) where T : IComponent =>
        cut.FindAll("button").First(b => b.TextContent.Contains(text));

    /// <summary>Finds and acts in one dispatcher turn, so a render in between cannot make the handler stale.</summary>
    protected static void Act<T>(IRenderedComponent<T> cut, Action action) where T : IComponent => cut.InvokeAsync(action).Wait();

    protected static void Click<T>(IRenderedComponent<T> cut, string text) where T : IComponent => Act(cut, () => Button(cut, text).Click());

    protected static void Loaded<T>(IRenderedComponent<T> cut) where T : IComponent => cut.WaitForAssertion(
        () => Assert.All(cut.FindAll("div.loading-overlay"), d => Assert.Contains("display: none", d.GetAttribute("style"))), Wait);

    protected T Locked<T>(Func<ApiStore, T> read)
    {
        lock (Store.Gate)
        {
            return read(Store);
        }
    }

    /// <summary>A PNG of the given size in a new temp folder, set as the phone's camera/gallery photo.</summary>
    protected static void Photo(int w, int h)
    {
        var path = Path.Combine(Directory.CreateTempSubdirectory("t4-").FullName, $"{w}x{h}.png");
        using var bmp = new SKBitmap(w, h);
        bmp.Erase(SKColors.SteelBlue);
        using var png = bmp.Encode(SKEncodedImageFormat.Png, 100);
        File.WriteAllBytes(path, png.ToArray());
        Environment.SetEnvironmentVariable("GARDANOR_PHOTO", path);
    }

    protected (Picture Pic, SKImageInfo Size, string Type) Stored(string picId) => Locked(s =>
    {
        var pic = s.Pictures.Single(p => p.Id == picId);
        var img = s.Images[pic.PictureUrl];
        return (pic, SKBitmap.DecodeBounds(img.Data), img.ContentType);
    });

    /// <summary>Leaves the user's stored session with an access token that has expired, so the stand-in refuses its saves.</summary>
    protected void ExpireSession(UserData user)
    {
        lock (Store.Gate) user.AccessToken = Store.IssueTokens(Store.FindUser(user.UserId)!, TimeSpan.FromHours(-1)).Token!;
        SecureStorage.Default.SetAsync("UserData", JsonConvert.SerializeObject(user)).Wait();
    }

    protected static void Check<T>(IRenderedComponent<T> cut, string selector, bool on) where T : IComponent =>
        Act(cut, () => cut.Find(selector).Change(on));

    protected static void Pick<T>(IRenderedComponent<T> cut, int select, string value) where T : IComponent =>
        Act(cut, () => cut.FindAll("select")[select].Change(value));
}

public class StoreJobTests : StoreTest
{
    [Fact]
    public void MyStore_adds_store_edits_description_and_saves_location()
    {
        var identity = Services.GetRequiredService<IIdentityService>();
        Assert.True(identity.RegisterStep1(new UserDto { Gsm = "5329990001", Ad = "YENİ", Soyad = "SATICI", Latitude = 40, Longitude = 29 }).Result.Success);
        var user = SignIn("5329990001");
        ExpireSession(user);
        var refused = Render<MyStore>();
        refused.WaitForAssertion(() => Button(refused, "Magaza Ekle"), Wait);
        Assert.Empty(refused.FindAll("div.col-3 button"));
        Click(refused, "Magaza Ekle");
        Loaded(refused);
        Assert.Null(Locked(s => s.MagazaOf(user.UserId)));

        user = SignIn("5329990001");
        var cut = Render<MyStore>();
        cut.WaitForAssertion(() => Button(cut, "Magaza Ekle"), Wait);
        Click(cut, "Magaza Ekle");
        cut.WaitForAssertion(() => cut.Find("textarea"), Wait);
        Assert.Equal("Henüz Bir Açıklama Eklenmedi!", Locked(s => s.MagazaOf(user.UserId)!.MagazaAciklama));

        Act(cut, () => cut.Find("textarea").Change("Çatı ve cephe işleri."));
        Act(cut, () => cut.Find("form").Submit());
        cut.WaitForAssertion(() => Assert.Equal("Çatı ve cephe işleri.", cut.Find("p.text-black").TextContent), Wait);
        Assert.Equal("Çatı ve cephe işleri.", Locked(s => s.MagazaOf(user.UserId)!.MagazaAciklama));
        cut.WaitForAssertion(() => Assert.Contains("İşlem Başarılı !", Alerts()), Wait);

        Assert.Contains("display: none", cut.Find("div.map-overlay").GetAttribute("style"));
        Click(cut, "Mağaza Konumunu Ayarla");
        cut.WaitForAssertion(() => Assert.Contains("display: flex", cut.Find("div.map-overlay").GetAttribute("style")), Wait);
        cut.WaitForAssertion(() => Assert.StartsWith("Enlem: 41", cut.Find("p.konum").TextContent), Wait);
        Click(cut, "Mağaza Konumunu Kaydet");
        cut.WaitForAssertion(() => Assert.Contains("Mağaza Konumu Kaydedildi.", Alerts()), Wait);
        Assert.Equal((41.0082, 28.9784), Locked(s => (s.MagazaOf(user.UserId)!.Latitude, s.MagazaOf(user.UserId)!.Longitude)));

        ExpireSession(user);
        var stale = Render<MyStore>();
        stale.WaitForAssertion(() => Button(stale, "Mağaza Konumunu Ayarla"), Wait);
        Act(stale, () => stale.Find("div.col-3 button").Click());
        Act(stale, () => stale.Find("form").Submit());
        Loaded(stale);
        Assert.Equal("Çatı ve cephe işleri.", Locked(s => s.MagazaOf(user.UserId)!.MagazaAciklama));
    }

    [Fact]
    public void MyPictures_lists_sets_profile_deletes_and_uploads_a_scaled_photo()
    {
        SignIn("5321000001");
        var ids = Locked(s => s.Pictures.Where(p => p.UserId == Yilmaz).Select(p => p.Id).ToList());
        var cut = Render<MyStore>();
        cut.WaitForAssertion(() => Assert.Contains("Fotoğraflarım (3 / 14)", cut.Markup), Wait);
        Assert.Equal(1, cut.FindAll("p.text-success").Count(p => p.TextContent.Contains("Profil Fotoğrafı")));
        Assert.Single(cut.FindAll("p.text-danger"), p => p.TextContent.Contains("Onay Bekliyor"));

        Click(cut, "Profil Resmi Yap");
        cut.WaitForAssertion(() => Assert.True(Locked(s => s.Pictures.Single(p => p.Id == ids[1]).IsProfilePicture)), Wait);
        Assert.False(Locked(s => s.Pictures.Single(p => p.Id == ids[0]).IsProfilePicture));

        Act(cut, () => cut.FindAll("div.col-12.rounded-1").Single(d => d.TextContent.Contains("Onay Bekliyor")).QuerySelector("button.btn-danger")!.Click());
        cut.WaitForAssertion(() => Assert.Contains("Fotoğraflarım (2 / 14)", cut.Markup), Wait);
        Assert.DoesNotContain(ids[2], Locked(s => s.Pictures.Select(p => p.Id).ToList()));

        Photo(1200, 800);
        Click(cut, "Yeni Ekle");
        cut.WaitForAssertion(() => Assert.Contains("display: flex", cut.FindAll("div.loading-overlay").Single(d => d.TextContent.Contains("KAPAT")).GetAttribute("style")), Wait);
        Click(cut, "Fotoğraf Seçin");
        cut.WaitForAssertion(() => cut.Find("img.sf-image-editor-image"), Wait);
        Click(cut, "Yükle");
        Assert.True(SpinWait.SpinUntil(() => CurrentUri.EndsWith("/mystore"), Wait));
        var added = Locked(s => s.Pictures.Single(p => p.UserId == Yilmaz && !ids.Contains(p.Id)).Id);
        var (pic, size, _) = Stored(added);
        Assert.False(pic.IsApproved);
        Assert.Equal((500, 333), (size.Width, size.Height));

        var reloaded = Render<MyStore>();
        reloaded.WaitForAssertion(() => Assert.Contains("Fotoğraflarım (3 / 14)", reloaded.Markup), Wait);
        Assert.Contains(reloaded.FindAll("div.col-12.rounded-1"), d => d.TextContent.Contains("Onay Bekliyor") && d.QuerySelector("img")!.GetAttribute("src")!.EndsWith(pic.PictureUrl));
    }

    [Fact]
    public void NakliyeAyar_switch_on_route_saved_and_48h_dial()
    {
        var user = SignIn("5321000001");
        var cut = Render<NakliyeAyar>();
        Loaded(cut);
        Assert.Empty(cut.FindAll("select"));
        Check(cut, "input.e-switch", true);
        cut.WaitForAssertion(() => Assert.Contains("% 100", cut.Find("div.sf-progressbar").TextContent), Wait);
        Pick(cut, 0, "İstanbul");
        Pick(cut, 1, "Ankara");
        Check(cut, "input[type=checkbox][value=Kocaeli]", true);
        Click(cut, "Kaydet");
        cut.WaitForAssertion(() => Assert.Contains(" Bu ilan 48 saat süre ile geçerli kalacaktır.", Alerts()), Wait);
        var m = Locked(s => s.MagazaOf(Yilmaz)!);
        Assert.Equal((true, "İstanbul", "Ankara", "Kocaeli"), (m.IsTasimaAktif, m.KalkisSehir, m.VarisSehir, m.AraSehirler));
        Assert.InRange(m.TasimaAktivasyonTarih!.Value, DateTime.UtcNow.AddHours(3).AddMinutes(-1), DateTime.UtcNow.AddHours(3).AddMinutes(1));

        lock (Store.Gate)
        {
            m.TasimaAktivasyonTarih = m.TasimaAktivasyonTarih.Value.AddHours(-12);
        }
        var later = Render<NakliyeAyar>();
        Loaded(later);
        later.WaitForAssertion(() => Assert.Contains("% 75", later.Find("div.sf-progressbar").TextContent), Wait);
        Assert.Equal("Ankara", later.FindAll("select")[1].QuerySelector("option[selected]")!.TextContent);

        ExpireSession(user);
        var stale = Render<NakliyeAyar>();
        stale.WaitForAssertion(() => Assert.Equal(2, stale.FindAll("select").Count), Wait);
        Click(stale, "Kaydet");
        Loaded(stale);
    }

    [Fact]
    public void Deneme_route_renders_an_empty_page()
    {
        Services.GetRequiredService<NavigationManager>().NavigateTo("/deneme");
        var cut = Render<Main>();
        cut.WaitForAssertion(() => Assert.Equal("", cut.FindComponent<Deneme>().Markup), Wait);
        Assert.DoesNotContain("Aradığınız sayfa bulunamadı.", cut.Markup);
    }
}

public class StoreRuleTests : StoreTest
{
    [Fact]
    public void MyStore_description_saved_after_the_location_keeps_the_new_location()
    {
        SignIn("5321000001");
        var cut = Render<MyStore>();
        cut.WaitForAssertion(() => Button(cut, "Mağaza Konumunu Ayarla"), Wait);
        Click(cut, "Mağaza Konumunu Ayarla");
        cut.WaitForAssertion(() => Assert.StartsWith("Enlem: 41", cut.Find("p.konum").TextContent), Wait);
        Click(cut, "Mağaza Konumunu Kaydet");
        cut.WaitForAssertion(() => Assert.Contains("Mağaza Konumu Kaydedildi.", Alerts()), Wait);

        Act(cut, () => cut.Find("button.btn-success.mb-1").Click());
        Act(cut, () => cut.Find("textarea").Change("Boya ve badana."));
        Act(cut, () => cut.Find("form").Submit());
        cut.WaitForAssertion(() => Assert.Equal("Boya ve badana.", Locked(s => s.MagazaOf(Yilmaz)!.MagazaAciklama)), Wait);
        Assert.Equal((41.0082, 28.9784), Locked(s => (s.MagazaOf(Yilmaz)!.Latitude, s.MagazaOf(Yilmaz)!.Longitude)));
    }

    [Fact]
    public void MyPictures_refuses_a_15th_photo_until_one_is_deleted()
    {
        SignIn("5321000001");
        lock (Store.Gate)
        {
            for (int i = 0; i < 11; i++)
            {
                Store.Pictures.Add(new Picture { Id = Guid.NewGuid().ToString(), UserId = Yilmaz, PictureUrl = "x.png", IsApproved = true });
            }
        }
        var cut = Render<MyPictures>();
        cut.WaitForAssertion(() => Assert.Contains("Fotoğraflarım (14 / 14)", cut.Markup), Wait);
        var panel = () => cut.FindAll("div.loading-overlay").Single(d => d.TextContent.Contains("KAPAT")).GetAttribute("style");
        Click(cut, "Yeni Ekle");
        cut.WaitForAssertion(() => Assert.Contains("En fazla 14 adet fotoğraf yüklenebilir.", Alerts()), Wait);
        Assert.Contains("display: none", panel());

        Act(cut, () => cut.FindAll("button.btn-danger").Last().Click());
        cut.WaitForAssertion(() => Assert.Contains("Fotoğraflarım (13 / 14)", cut.Markup), Wait);
        Click(cut, "Yeni Ekle");
        cut.WaitForAssertion(() => Assert.Contains("display: flex", panel()), Wait);
        Assert.Single(Alerts());
    }

    [Fact]
    public void EditImage_scales_the_longer_side_to_500_and_sends_small_photos_unchanged()
    {
        SignIn("5321000003");
        var uid = "5f2b7c1e-0a41-4d3b-9c61-1a2b3c4d5e03";
        var cut = Render<_EditImage>();
        var shapes = new[] { (700, 1500, 233, 500, "image/jpeg"), (1500, 600, 500, 200, "image/jpeg"), (800, 800, 500, 500, "image/jpeg"), (400, 300, 400, 300, "image/png") };
        foreach (var (w, h, ew, eh, type) in shapes)
        {
            var before = Locked(s => s.Pictures.Where(p => p.UserId == uid).Select(p => p.Id).ToList());
            Photo(w, h);
            var shown = cut.FindAll("img.sf-image-editor-image").Select(i => i.GetAttribute("src")).SingleOrDefault();
            Click(cut, "Fotoğraf Seçin");
            cut.WaitForAssertion(() => Assert.NotEqual(shown, cut.Find("img.sf-image-editor-image").GetAttribute("src")), Wait);
            Click(cut, "Yükle");
            cut.WaitForAssertion(() => Assert.Equal(before.Count + 1, Locked(s => s.Pictures.Count(p => p.UserId == uid))), Wait);
            var (_, size, stored) = Stored(Locked(s => s.Pictures.Single(p => p.UserId == uid && !before.Contains(p.Id)).Id));
            Assert.Equal((ew, eh, type), (size.Width, size.Height, stored));
        }
    }

    [Fact]
    public void EditImage_refuses_upload_without_a_photo_or_a_user_or_of_a_broken_file()
    {
        SignIn("5321000003");
        var cut = Render<_EditImage>();
        Click(cut, "Fotoğraf Seçin");
        Assert.Empty(cut.FindAll("img.sf-image-editor-image"));
        Click(cut, "Yükle");
        cut.WaitForAssertion(() => Assert.Contains("Fotoğraf Yok. Kamera ile çekin ya da galeriden yükleyin.", Alerts()), Wait);
        Assert.Empty(Locked(s => s.Pictures.Where(p => p.UserId == "5f2b7c1e-0a41-4d3b-9c61-1a2b3c4d5e03").ToList()));

        var broken = Path.Combine(Directory.CreateTempSubdirectory("t4-").FullName, "bozuk.jpg");
        File.WriteAllText(broken, "bozuk");
        SecureStorage.Default.Remove("UserData");
        foreach (var photo in new Action[] { () => Environment.SetEnvironmentVariable("GARDANOR_PHOTO", broken), () => Photo(400, 300) })
        {
            var shown = cut.FindAll("img.sf-image-editor-image").Select(i => i.GetAttribute("src")).SingleOrDefault();
            photo();
            Click(cut, "Fotoğraf Seçin");
            cut.WaitForAssertion(() => Assert.NotEqual(shown, cut.Find("img.sf-image-editor-image").GetAttribute("src")), Wait);
            Click(cut, "Yükle");
            cut.WaitForAssertion(() => Assert.Equal("Fotoğraf Yüklenemedi ", Alerts().Last()), Wait);
            Loaded(cut);
        }
        Assert.Empty(Locked(s => s.Pictures.Where(p => p.UserId == "5f2b7c1e-0a41-4d3b-9c61-1a2b3c4d5e03").ToList()));
    }

    [Fact]
    public void NakliyeAyar_refuses_empty_stopover_endpoint_same_city_and_four_stopovers()
    {
        SignIn("5321000001");
        var cut = Render<NakliyeAyar>();
        Loaded(cut);
        Check(cut, "input.e-switch", true);
        cut.WaitForAssertion(() => Assert.Equal(82, cut.FindAll("select")[1].QuerySelectorAll("option").Length), Wait);
        void Save(string error)
        {
            Click(cut, "Kaydet");
            cut.WaitForAssertion(() => Assert.Equal(error, Alerts().Last()), Wait);
            Assert.NotEqual(true, Locked(s => s.MagazaOf(Yilmaz)!.IsTasimaAktif));
        }
        Save("Varış ve Kalkış Şehir Seçmelisiniz.");
        Pick(cut, 0, "İstanbul");
        Pick(cut, 1, "Ankara");
        Check(cut, "input[type=checkbox][value=Ankara]", true);
        Save("Kalkış veya Varış Noktasını ara durak olarak seçemezsiniz.");
        Check(cut, "input[type=checkbox][value=Ankara]", false);
        Pick(cut, 1, "İstanbul");
        Save("Kalkış veya Varış Noktası Aynı Şehir Olamaz.");
        Pick(cut, 1, "Ankara");
        foreach (var il in new[] { "Kocaeli", "Sakarya", "Bolu", "Düzce" })
        {
            Check(cut, $"input[type=checkbox][value={il}]", true);
        }
        Save("Varış noktanızdan başka en fazla 3 ara şehir seçebilirsiniz.");
        Check(cut, "input[type=checkbox][value=Düzce]", false);
        Click(cut, "Kaydet");
        cut.WaitForAssertion(() => Assert.Equal("Kocaeli,Sakarya,Bolu", Locked(s => s.MagazaOf(Yilmaz)!.AraSehirler)), Wait);
    }

    [Fact]
    public void NakliyeAyar_switch_off_clears_the_route_and_saves()
    {
        SignIn("5321000005");
        var cut = Render<NakliyeAyar>();
        cut.WaitForAssertion(() => Assert.Equal("İstanbul", cut.FindAll("select")[0].QuerySelector("option[selected]")!.TextContent), Wait);
        Check(cut, "input.e-switch", false);
        cut.WaitForAssertion(() => Assert.Contains("Nakliye bilgileri sıfırlandı.", Alerts()), Wait);
        var m = Locked(s => s.MagazaOf(Ozturk)!);
        Assert.Equal((false, "", "", "", (DateTime?)null), (m.IsTasimaAktif, m.KalkisSehir, m.VarisSehir, m.AraSehirler, m.TasimaAktivasyonTarih));
        Assert.Empty(cut.FindAll("select"));

        Check(cut, "input.e-switch", true);
        Assert.Equal(2, cut.FindAll("select").Count);
        Assert.All(cut.FindAll("select"), s => Assert.Null(s.QuerySelector("option[selected]:not([value=''])")));
        Assert.Empty(cut.FindAll("input[type=checkbox][checked]:not(.e-switch)"));
    }
}
