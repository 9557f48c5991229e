using Bunit;
using Xunit;
using AngleSharp.Dom;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Storage;

namespace Gardanor.Mobile.Tests;

public class SearchJobTests : AppTest
{
    private static readonly TimeSpan Wait = TimeSpan.FromSeconds(5);

    private IRenderedComponent<Pages.SaticiListele> Open(string query)
    {
        Services.GetRequiredService<NavigationManager>().NavigateTo("/SaticiListele?" + query);
        return Render<Pages.SaticiListele>();
    }

    private static string[] Cards(IRenderedComponent<Pages.SaticiListele> cut) =>
        cut.Find(".loading-overlay").GetAttribute("style")!.Contains("none") ? cut.FindAll("div.row.mb-3 label.form-label[style*='font-size: 10px; font-weight: bold; margin']").Select(l => l.TextContent).ToArray() : [];

    [Fact]
    public void NearbySellersNearestFirst_SliderResearches_CallAndWhatsApp()
    {
        SignIn("5551112233");
        var cut = Open("Id=1&IsNakliye=0");
        cut.WaitForAssertion(() => Assert.Equal(new[] { "YILMAZ TADİLAT", "DEMİR TESİSAT", "KAYA YAPI LTD. ŞTİ." }, Cards(cut)), Wait);
        Assert.Contains("Km", cut.Find("div.col-3.text-center label").TextContent);
        Assert.False(string.IsNullOrEmpty(SecureStorage.Default.GetAsync("SearchHistory").Result));

        cut.Find("input[type=range]").Change("5");
        cut.WaitForAssertion(() => Assert.Equal(new[] { "YILMAZ TADİLAT" }, Cards(cut)), Wait);

        var output = Phone(async () =>
        {
            await cut.InvokeAsync(() => cut.Find("button.btn-call").ClickAsync(new()));
            await cut.InvokeAsync(() => cut.Find("a:has(img[src*=Whatsapp])").ClickAsync(new()));
        });
        Assert.Contains("PhoneDialer.Open +905321000001", output);
        Assert.Contains("whatsapp://send?", output);
        Assert.Contains("phone=+905321000001", output);
    }

    [Fact]
    public void KeywordSearchMatchesDistrict_EmptyKeywordWarns()
    {
        var cut = Open("Id=1&IsNakliye=0");
        cut.WaitForAssertion(() => Assert.Equal(3, Cards(cut).Length), Wait);
        cut.Find("button.btn-search").Click();
        cut.WaitForAssertion(() => Assert.Contains("Arama yapmak için bir kelime yazın", Alerts()), Wait);

        cut.Find("input.form-control-lg").Change("kağıthane");
        cut.Find("button.btn-search").Click();
        cut.WaitForAssertion(() => Assert.Equal(new[] { "DEMİR TESİSAT" }, Cards(cut)), Wait);
        Assert.DoesNotContain("Km", cut.Find("div.col-3.text-center").TextContent);
        Assert.Empty(cut.FindAll("input[type=range]"));
    }

    [Fact]
    public void CityToCityFindsActiveCarriers()
    {
        var cut = Open("IsNakliye=1&Id=26");
        cut.WaitForAssertion(() => Assert.Equal(new[] { "", "İstanbul" },
            cut.FindAll("select")[0].QuerySelectorAll("option").Select(o => o.GetAttribute("value"))), Wait);
        cut.FindAll("select")[0].Change("İstanbul");
        cut.WaitForAssertion(() => Assert.Contains("Ankara", cut.FindAll("select")[1].TextContent), Wait);
        cut.FindAll("select")[1].Change("Ankara");
        cut.WaitForAssertion(() => Assert.Equal(new[] { "ÖZTÜRK NAKLİYAT" }, Cards(cut)), Wait);
        Assert.Contains("Kocaeli", cut.Find("ul").TextContent);
        Assert.Equal("İstanbul", SecureStorage.Default.GetAsync("KalkisSehirStr").Result);
    }

    [Fact]
    public void StoredHistoryIsShownWithoutNewSearch()
    {
        SignIn("5551112233");
        var first = Open("Id=1&IsNakliye=0");
        first.WaitForAssertion(() => Assert.Equal(3, Cards(first).Length), Wait);
        first.Find("input[type=range]").Change("5");
        first.WaitForAssertion(() => Assert.Single(Cards(first)), Wait);

        var cut = Open("Id=1&IsNakliye=0");
        cut.WaitForAssertion(() => Assert.Equal(new[] { "YILMAZ TADİLAT" }, Cards(cut)), Wait);
    }

    [Fact]
    public void DistanceSearchAfterAClearedKeywordShowsAndRestoresDistances()
    {
        SignIn("5551112233");
        var first = Open("Id=1&IsNakliye=0");
        first.WaitForAssertion(() => Assert.Equal(3, Cards(first).Length), Wait);
        first.InvokeAsync(() => first.Find("input.form-control-lg").Change("kağıthane")).Wait();
        first.InvokeAsync(() => first.Find("button.btn-search").Click()).Wait();
        first.WaitForAssertion(() => Assert.Equal(new[] { "DEMİR TESİSAT" }, Cards(first)), Wait);
        first.InvokeAsync(() => first.Find("input.form-control-lg").Change("")).Wait();
        first.InvokeAsync(() => first.Find("input[type=range]").Change("5")).Wait();
        first.WaitForAssertion(() => Assert.Equal(new[] { "YILMAZ TADİLAT" }, Cards(first)), Wait);
        Assert.Contains("Km", first.Find("div.col-3.text-center label").TextContent);

        var cut = Open("Id=1&IsNakliye=0");
        cut.WaitForAssertion(() => Assert.Equal(new[] { "YILMAZ TADİLAT" }, Cards(cut)), Wait);
        Assert.Contains("Km", cut.Find("div.col-3.text-center label").TextContent);
        Assert.Single(cut.FindAll("input[type=range]"));
    }

    [Fact]
    public void CityToCityAfterRestoringALocationSearchListsDepartureCities()
    {
        SignIn("5551112233");
        var first = Open("IsNakliye=1&Id=26");
        first.WaitForAssertion(() => Assert.Equal(2, first.FindAll("select")[0].QuerySelectorAll("option").Length), Wait);
        first.InvokeAsync(() => first.FindAll("div.my-2").First(d => d.TextContent.Contains("Konuma göre Ara")).ClickAsync(new())).Wait();
        first.WaitForAssertion(() => Assert.Single(Cards(first)), Wait);

        var cut = Open("IsNakliye=1&Id=26");
        cut.WaitForAssertion(() => Assert.Single(Cards(cut)), Wait);
        cut.InvokeAsync(() => cut.FindAll("div.my-2").First(d => d.TextContent.Contains("Şehirden Şehire Ara")).ClickAsync(new())).Wait();
        cut.WaitForAssertion(() => Assert.Equal(new[] { "", "İstanbul" },
            cut.FindAll("select")[0].QuerySelectorAll("option").Select(o => o.GetAttribute("value"))), Wait);
        cut.InvokeAsync(() => cut.FindAll("select")[0].Change("İstanbul")).Wait();
        cut.WaitForAssertion(() => Assert.Contains("Ankara", cut.FindAll("select")[1].TextContent), Wait);
        cut.InvokeAsync(() => cut.FindAll("select")[1].Change("Ankara")).Wait();
        cut.WaitForAssertion(() => Assert.Single(Cards(cut)), Wait);

        var back = Open("IsNakliye=1&Id=26");
        back.WaitForAssertion(() => Assert.Equal("İstanbul", back.FindAll("select")[0].QuerySelector("option[selected]")?.TextContent), Wait);
    }

    [Fact]
    public void TransportSearchRefusesMissingOrSameCity()
    {
        var cut = Open("IsNakliye=1&Id=26");
        cut.WaitForAssertion(() => Assert.Equal(2, cut.FindAll("select")[0].QuerySelectorAll("option").Length), Wait);
        cut.WaitForAssertion(() => Assert.Contains("none", cut.Find(".loading-overlay").GetAttribute("style")), Wait);
        cut.FindAll("select")[1].Change("");
        cut.FindAll("select")[0].Change("İstanbul");
        cut.WaitForAssertion(() => Assert.Contains("Ankara", cut.FindAll("select")[1].TextContent), Wait);
        cut.FindAll("select")[1].Change("İstanbul");
        cut.WaitForAssertion(() => Assert.Equal(new[] { "Kalkış ve varış şehirlerini seçin!",
            "Kalkış ve varış şehirleri aynı olamaz. Aynı şehir içinde bir hizmet aramak için konuma göre arama yapın." }, Alerts()), Wait);
        Assert.Empty(Cards(cut));
        Assert.Null(SecureStorage.Default.GetAsync("SearchHistory").Result);
    }
}

public class ProfileJobTests : AppTest
{
    private static readonly TimeSpan Wait = TimeSpan.FromSeconds(5);
    private const string U = "5f2b7c1e-0a41-4d3b-9c61-1a2b3c4d5e0";

    [Fact]
    public void ProfileShowsStoreAccountPicturesServices_CountsView()
    {
        var cut = Render<Pages.ProfilGoruntule>(p => p.Add(x => x.UserId, U + "1"));
        cut.WaitForAssertion(() => Assert.Contains("YILMAZ TADİLAT", cut.Markup), Wait);
        string[] approved, profile;
        lock (Store.Gate)
        {
            approved = Store.Pictures.Where(p => p.UserId == U + "1" && p.IsApproved).Select(p => p.PictureUrl).ToArray();
            profile = Store.Pictures.Where(p => p.UserId == U + "1" && p.IsProfilePicture).Select(p => p.PictureUrl).ToArray();
            Assert.Equal(38, Store.Magazalar.Single(m => m.UserId == U + "1").GoruntulenmeSay);
        }
        Assert.EndsWith("/" + profile.Single(), cut.Find("img[width='131']").GetAttribute("src"));
        Assert.Contains("38", cut.Find(".fs-10px").TextContent);
        Assert.Contains("20 yıllık tecrübe", cut.Markup);
        Assert.Contains("MEHMET  YILMAZ", cut.Markup);
        Assert.Equal(2, cut.FindAll("ul.list").Count);
        Assert.DoesNotContain(cut.FindAll("button"), b => b.TextContent == "Nakliye");

        cut.InvokeAsync(() => cut.FindAll("button").First(b => b.TextContent == "Galeri").ClickAsync(new())).Wait();
        Assert.Equal(approved, cut.FindAll("img.card-img-top").Select(i => i.GetAttribute("src")!.Split('/').Last()));
        cut.InvokeAsync(() => cut.Find("a:has(img.card-img-top)").ClickAsync(new())).Wait();
        Assert.Contains("flex", cut.Find(".map-overlay").GetAttribute("style"));
        Assert.EndsWith("/" + approved[0], cut.Find(".map-overlay img").GetAttribute("src"));
        cut.InvokeAsync(() => cut.Find(".x-button").ClickAsync(new())).Wait();
        Assert.Contains("none", cut.Find(".map-overlay").GetAttribute("style"));

        Assert.Contains("PhoneDialer.Open +905321000001", Phone(() => cut.InvokeAsync(() => cut.Find("button.btn-primary").ClickAsync(new()))));

        var carrier = Render<Pages.ProfilGoruntule>(p => p.Add(x => x.UserId, U + "5"));
        carrier.WaitForAssertion(() => carrier.FindAll("button").First(b => b.TextContent == "Nakliye").Click(), Wait);
        Assert.Contains("Kocaeli", carrier.Markup);
        Assert.Contains("Ankara", carrier.Markup);
    }

    private IRenderedComponent<Pages.ProfilGuncelle> OpenProfileForm()
    {
        var cut = Render<Pages.ProfilGuncelle>();
        cut.WaitForAssertion(() => Assert.Equal("ZEYNEP", Field(cut, "Adınız").GetAttribute("value")), Wait);
        return cut;
    }

    private static IElement Field(IRenderedComponent<Pages.ProfilGuncelle> cut, string label)
    {
        var e = cut.FindAll("span").First(s => s.TextContent.Trim() == label).NextElementSibling;
        while (!e!.HasAttribute("data-sf-standin")) e = e.NextElementSibling;
        return e;
    }

    private static void Activate(IRenderedComponent<Pages.ProfilGuncelle> cut)
    {
        cut.Find("button.btn-warning").Click();
        cut.WaitForAssertion(() => Assert.Contains("none", cut.Find(".loading-overlay").GetAttribute("style")), Wait);
        Field(cut, "Şirket Türü").Change("Şahıs Şirketi");
        cut.WaitForAssertion(() => Assert.Contains("Doğum Yılınız", cut.Markup), Wait);
    }

    private void Verify(IRenderedComponent<Pages.ProfilGuncelle> cut, int alerts)
    {
        cut.FindAll("button").First(b => b.TextContent.Contains("TC Kimlik No Doğrula")).Click();
        cut.WaitForAssertion(() => Assert.Equal(alerts, Alerts().Count), Wait);
    }

    [Fact]
    public void BuyerSavesActivatesSellerAndSavesSellerForm()
    {
        var user = SignIn("5551112233");
        var cut = OpenProfileForm();
        Field(cut, "Adınız").Change("AYŞE");
        cut.Find("form").Submit();
        cut.WaitForAssertion(() => Assert.Equal(new[] { "Profil Kaydedildi. !" }, Alerts()), Wait);
        lock (Store.Gate) Assert.Equal("AYŞE", Store.Users.Single(u => u.Id == user.UserId).Ad);

        Activate(cut);
        Field(cut, "Adınız").Change("AYŞE");
        Field(cut, "Doğum Yılınız").Change("1990");
        Field(cut, "Vergi No / TC No").Change("12345678950");
        Verify(cut, 2);
        Assert.Equal("Profil Bilgilerinizi Kaydedebilirsiniz.", Alerts()[1]);
        Assert.Contains("Dogrulandı", cut.Markup);
        Field(cut, "İl").Change("İstanbul");
        cut.WaitForAssertion(() => Assert.Contains("Kadıköy", Field(cut, "İlçe").TextContent), Wait);
        Field(cut, "İlçe").Change("Kadıköy");
        cut.WaitForAssertion(() => Assert.False(Field(cut, "Mahalle").HasAttribute("disabled")), Wait);
        var mahalle = Field(cut, "Mahalle").QuerySelectorAll("option")[1].GetAttribute("value")!;
        Field(cut, "Mahalle").Change(mahalle);
        Field(cut, "Adres").Change("Moda Cad. 1");
        cut.Find("input.e-switch").Change(true);
        cut.WaitForAssertion(() => { lock (Store.Gate) Assert.True(Store.Users.Single(u => u.Id == user.UserId).Cari.IsCariHizmetAktif); }, Wait);
        cut.Find("form").Submit();

        cut.WaitForAssertion(() => Assert.EndsWith("/MyServices", CurrentUri), Wait);
        lock (Store.Gate)
        {
            var u = Store.Users.Single(u => u.Id == user.UserId);
            Assert.Equal("Satici", u.Role);
            Assert.Equal(("Şahıs Şirketi", "AYŞE ARSLAN", "12345678950", "İstanbul", "Kadıköy", mahalle, "Moda Cad. 1", true),
                (u.Cari.CariTipi, u.Cari.CariAdi, u.Cari.CariVergiNo, u.Cari.CariIl, u.Cari.CariIlce, u.Cari.CariMahalle, u.Cari.CariAdres, u.Cari.IsCariHizmetAktif));
        }
        Assert.Contains("\"Role\":\"Satici\"", SecureStorage.Default.GetAsync("UserData").Result);
        cut.InvokeAsync(() => cut.FindAll("button").First(b => b.TextContent == "Hesabı Sil").ClickAsync(new())).Wait();
        Assert.EndsWith("/Uyeliksil", CurrentUri);
    }

    [Fact]
    public void TcCheckRefusesMissingShortOrInvalidAndSaveNeedsIt()
    {
        var user = SignIn("5551112233");
        var cut = OpenProfileForm();
        Activate(cut);
        Verify(cut, 1);
        Field(cut, "Doğum Yılınız").Change("199");
        Field(cut, "Vergi No / TC No").Change("12345678951");
        Verify(cut, 2);
        Field(cut, "Doğum Yılınız").Change("1990");
        Verify(cut, 3);
        cut.Find("form").Submit();
        cut.WaitForAssertion(() => Assert.Equal(4, Alerts().Count), Wait);
        Assert.Equal(new[] { "Ad, Soyad, TC. Kimlik No ve Doğum Tarihini Kontrol Edin.", "Doğum Tarihini Kontrol Edin.",
            "Ad, Soyad, TC. Kimlik No ve Doğum Tarihini Kontrol Edin.", "Doğrulama Yapın." }, Alerts());
        Assert.DoesNotContain("Dogrulandı", cut.Markup);
        Assert.DoesNotContain("/MyServices", CurrentUri);
        lock (Store.Gate) Assert.Null(Store.Users.Single(u => u.Id == user.UserId).Cari.CariVergiNo);

        Field(cut, "Vergi No / TC No").Change("1234567895O");
        Verify(cut, 5);
        Assert.Equal("Ad, Soyad, TC. Kimlik No ve Doğum Tarihini Kontrol Edin.", Alerts()[4]);
        Field(cut, "Şirket Türü").Change("Tüzel Şirket");
        Field(cut, "İl").Change("İstanbul");
        cut.WaitForAssertion(() => Assert.Contains("Kadıköy", Field(cut, "İlçe").TextContent), Wait);
        Field(cut, "İlçe").Change("Kadıköy");
        Field(cut, "İl").Change("Ankara");
        cut.WaitForAssertion(() => Assert.Contains("Çankaya", Field(cut, "İlçe").TextContent), Wait);
        GardaNor.Api.StoredUser stored;
        lock (Store.Gate) Store.Users.Remove(stored = Store.FindUser(user.UserId)!);
        cut.Find("form").Submit();
        cut.WaitForAssertion(() => Assert.Equal("Profil Kaydedilemedi. !", Alerts()[5]), Wait);
        Assert.DoesNotContain("/MyServices", CurrentUri);
        var refused = Render<Pages.ProfilGuncelle>();
        refused.WaitForAssertion(() => Assert.Contains("none", refused.Find(".loading-overlay").GetAttribute("style")), Wait);
        refused.Find("button.btn-warning").Click();
        refused.WaitForAssertion(() => Assert.Equal("Profil Kaydedilemedi. !", Alerts()[6]), Wait);
        Assert.DoesNotContain("Fatura Bilgileri", refused.Markup);
        lock (Store.Gate) Store.Users.Add(stored);
        cut.Find("form").Submit();
        cut.WaitForAssertion(() => Assert.EndsWith("/MyServices", CurrentUri), Wait);
        lock (Store.Gate) Assert.Equal(("Ankara", null), (stored.Cari.CariIl, stored.Cari.CariIlce));

        SignIn("5321000003");
        var company = Render<Pages.ProfilGuncelle>();
        company.WaitForAssertion(() => Assert.Contains("Fatura Bilgileri", company.Markup), Wait);
        Field(company, "Şirket Türü").Change("Şahıs Şirketi");
        company.WaitForAssertion(() => Assert.Contains("TC Kimlik No Doğrula", company.Markup), Wait);
        Assert.DoesNotContain("Dogrulandı", company.Markup);
        Field(company, "Doğum Yılınız").Change("1990");
        Field(company, "Vergi No / TC No").Change("12345678950");
        Verify(company, 9);
        Assert.Contains("Dogrulandı", company.Markup);
        Field(company, "Şirket Türü").Change("Tüzel Şirket");
        Field(company, "Vergi No / TC No").Change("1234567890");
        Field(company, "Şirket Türü").Change("Şahıs Şirketi");
        company.WaitForAssertion(() => Assert.Contains("TC Kimlik No Doğrula", company.Markup), Wait);
    }

    [Fact]
    public void DeleteNeedsEvetThenDeletesAccountAndSignsOut()
    {
        var user = SignIn("5551112233");
        AnswerDialogs(true);
        var cut = Render<Pages.UyelikSil>();
        cut.Find("button.btn-danger").Click();
        cut.Find("input").Change("hayır");
        cut.Find("button.btn-danger").Click();
        cut.WaitForAssertion(() => Assert.Equal(new[] { "Onay Boş Olamaz.", "Onay için Evet Yazılmalıdır" }, Alerts()), Wait);

        cut.Find("input").Change("EVET");
        cut.Find("button.btn-danger").Click();
        cut.WaitForAssertion(() => Assert.EndsWith("/Register", CurrentUri), Wait);
        lock (Store.Gate) Assert.DoesNotContain(Store.Users, u => u.Id == user.UserId);
        Assert.Null(SecureStorage.Default.GetAsync("UserData").Result);
    }

    [Fact]
    public async Task CancelledDeleteDialogDeletesNothing()
    {
        var user = SignIn("5551112233");
        AnswerDialogs(false);
        var cut = Render<Pages.UyelikSil>();
        cut.Find("input").Change("EVET");
        await cut.Find("button.btn-danger").ClickAsync(new());
        Assert.Contains(Alerts(), a => a!.StartsWith("Üyeliğinizi sildiğinizde"));
        lock (Store.Gate) Assert.Contains(Store.Users, u => u.Id == user.UserId);
        Assert.NotNull(SecureStorage.Default.GetAsync("UserData").Result);
        Assert.DoesNotContain("/Register", CurrentUri);
    }
}
