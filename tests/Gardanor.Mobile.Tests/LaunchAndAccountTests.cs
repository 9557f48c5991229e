using Bunit;
using Xunit;
using GardaNor.DAL;
using GardaNor.DAL.Dto.Requests;
using GardaNor.DAL.Dto.Responses;
using GardaNor.DAL.Models;
using Gardanor.Mobile.Helpers;
using Gardanor.Mobile.Pages;
using Gardanor.Mobile.Services.IServices;
using Gardanor.Mobile.Shared;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Storage;
using Newtonsoft.Json;

namespace Gardanor.Mobile.Tests;

public abstract class AccountTest : AppTest
{
    protected static readonly TimeSpan Expired = TimeSpan.FromHours(-1);
    protected static readonly TimeSpan Wait = TimeSpan.FromSeconds(5);

    protected static UserData? Stored() =>
        SecureStorage.Default.GetAsync("UserData").Result is { } s ? JsonConvert.DeserializeObject<UserData>(s) : null;

    protected UserRow User(string gsm)
    {
        lock (Store.Gate)
        {
            var u = Store.FindUserByGsm(gsm)!;
            return new(u.Id, u.Role, u.Latitude, u.Longitude);
        }
    }

    /// <summary>Puts a session of the stand-in's own tokens in the phone's storage, as an earlier login left it.</summary>
    protected UserData StoreSession(string gsm, TimeSpan lifetime, bool knownRefresh = true)
    {
        AuthenticationResult r;
        lock (Store.Gate)
        {
            var u = Store.FindUserByGsm(gsm)!;
            r = Store.IssueTokens(u, lifetime);
            if (!knownRefresh) Store.RefreshTokens.Remove(r.RefreshToken);
        }
        var data = new UserData { UserName = gsm, AccessToken = r.Token, RefreshToken = r.RefreshToken, Role = User(gsm).Role, UserId = User(gsm).Id };
        SecureStorage.Default.SetAsync("UserData", JsonConvert.SerializeObject(data)).Wait();
        return data;
    }

    /// <summary>Polls a check: navigations and storage writes made after an await cause no render to wait on.</summary>
    protected static void Eventually(Action check)
    {
        var until = DateTime.UtcNow + Wait;
        while (true)
        {
            try { check(); return; }
            catch (Exception) when (DateTime.UtcNow < until) { Thread.Sleep(20); }
        }
    }

    protected void GoTo(string uri) => Services.GetRequiredService<NavigationManager>().NavigateTo(uri);

    protected bool ValidForStandIn(string? token)
    {
        lock (Store.Gate) return Store.Tokens.ValidateAndGetUserId(token, checkLifetime: true) != null;
    }

    protected record UserRow(string Id, string Role, double? Lat, double? Lon);
}

public class AccountJobTests : AccountTest
{
    [Fact]
    public void AppLaunch_ExpiredTokenIsRefreshedThenAnasayfa()
    {
        var old = StoreSession("5321000002", Expired);
        Render<AppLaunch>();
        Eventually(() => Assert.EndsWith("/Anasayfa", CurrentUri));
        var now = Stored()!;
        Assert.NotEqual(old.AccessToken, now.AccessToken);
        Assert.True(ValidForStandIn(now.AccessToken));
        Assert.Equal(("Satici", old.UserId), (now.Role, now.UserId));
    }

    [Fact]
    public void Anasayfa_CategoriesAuthLinksLocationAndCall()
    {
        var guest = Render<AnaSayfa>();
        guest.WaitForAssertion(() => Assert.NotEmpty(guest.FindAll("a[href^='/SaticiListele?IsNakliye=0'] img")), Wait);
        var imgs = guest.FindAll($"a[href^='/SaticiListele?'] img[src^='{SD.PictureUrl}']").Select(i => i.GetAttribute("src"));
        Assert.Equal(new[] { "26", "6", "16", "1", "2", "3", "4" }, imgs.Select(s => s!.Replace(SD.PictureUrl + "kategori_", "").Replace(".png", "")));
        Assert.Contains("Kaydol", guest.Markup);
        Assert.Contains("Giriş Yap", guest.Markup);
        Assert.DoesNotContain("Hizmet Veren Hesabını Etkinleştir", guest.Markup);

        SignIn("5551112233");
        Environment.SetEnvironmentVariable("GARDANOR_LOCATION", "40.9901,29.0302");
        var buyer = Render<AnaSayfa>();
        Eventually(() => Assert.Equal(40.9901, User("5551112233").Lat));
        Assert.Equal(29.0302, User("5551112233").Lon);
        buyer.WaitForAssertion(() => Assert.Contains("Hizmet Veren Hesabını Etkinleştir", buyer.Markup), Wait);
        Assert.DoesNotContain("Kaydol", buyer.Markup);

        Assert.Contains("PhoneDialer.Open +905550000000", Phone(() => buyer.InvokeAsync(() => buyer.FindAll("p.specialParagraph").Single(p => p.TextContent == "Bize Ulaşın").ClickAsync(new()))));
    }

    [Fact]
    public void NavMenu_GuestLinksSellerMenuBadgeAndNakliye()
    {
        var guest = Render<NavMenu>();
        Assert.NotNull(guest.Find("a[href='/Register']"));
        Assert.NotNull(guest.Find("a[href='/Login']"));
        Assert.Empty(guest.FindAll("a[href='/MyServices']"));
        JSInterop.VerifyInvoke("customJsInterop.initialize");

        SignIn("5321000006");
        var seller = Render<NavMenu>();
        seller.WaitForAssertion(() => Assert.Contains("(3) Ödeme", seller.Find("a[href='/NewSubscription']").TextContent), Wait);
        foreach (var href in new[] { "/MyServices", "/MyStore", "/MySubscriptions", "/MyOrders", "/Logout" })
            Assert.NotNull(seller.Find($"a[href='{href}']"));
        Assert.Empty(seller.FindAll("a[href='/NakliyeAyar']"));
        Assert.Empty(seller.FindAll("a[href='/Register']"));

        SignIn("5321000005");
        var carrier = Render<NavMenu>();
        carrier.WaitForAssertion(() => Assert.NotNull(carrier.Find("a[href='/NakliyeAyar']")), Wait);
        Assert.Empty(carrier.FindAll("a[href='/NewSubscription']"));

        SignIn("5551112233");
        var buyer = Render<NavMenu>();
        buyer.WaitForAssertion(() => Assert.NotNull(buyer.Find("a[href='/Logout']")), Wait);
        Assert.Empty(buyer.FindAll("a[href='/MyServices']"));
    }

    [Fact]
    public void Register_NewBuyerGetsCodeAndIsSignedIn()
    {
        var cut = Render<Register>();
        cut.Find("input[data-mask]").Change("0 (544) 999-88-77");
        var names = cut.FindAll("input[data-sf-standin='SfTextBox']");
        names[0].Input("selin");
        names[1].Input("yıldız");
        cut.Find("#kckkChkbx").Change(true);
        cut.Find("form").Submit();

        cut.WaitForAssertion(() => cut.Find("input[data-mask='000-000']"), Wait);
        string code;
        lock (Store.Gate) code = Store.SmsCodes["5449998877"];
        cut.Find("input[data-mask='000-000']").Change(code[..3] + "-" + code[3..]);
        cut.Find("form").Submit();

        Eventually(() => Assert.EndsWith("/anasayfa", CurrentUri));
        var u = User("5449998877");
        Assert.Equal("Alici", u.Role);
        Assert.Equal(41.0082, u.Lat);
        lock (Store.Gate) Assert.Equal(("SELİN", "YILDIZ"), (Store.FindUserByGsm("5449998877")!.Ad, Store.FindUserByGsm("5449998877")!.Soyad));
        var stored = Stored()!;
        Assert.Equal(("Alici", u.Id, "5449998877"), (stored.Role, stored.UserId, stored.UserName));
    }

    [Fact]
    public void Login_KnownNumberGetsCodeAndIsSignedIn()
    {
        var cut = Render<Login>();
        cut.Find("input[data-mask]").Change("0 (532) 100-00-01");
        cut.Find("form").Submit();
        cut.WaitForAssertion(() => cut.Find("input[data-mask='000-000']"), Wait);
        string code;
        lock (Store.Gate) code = Store.SmsCodes["5321000001"];
        cut.Find("input[data-mask='000-000']").Change(code);
        cut.Find("form").Submit();

        Eventually(() => Assert.EndsWith("/anasayfa", CurrentUri));
        var stored = Stored()!;
        Assert.Equal(("Satici", User("5321000001").Id), (stored.Role, stored.UserId));
        Assert.True(ValidForStandIn(stored.AccessToken));
    }

    [Fact]
    public void Logout_ClearsStorageAndGoesHome()
    {
        SignIn("5551112233");
        SecureStorage.Default.SetAsync("SearchHistory", "x").Wait();
        var cut = Render<Logout>();
        Eventually(() => Assert.EndsWith("/Anasayfa", CurrentUri));
        Assert.Null(Stored());
        Assert.Null(SecureStorage.Default.GetAsync("SearchHistory").Result);
    }
}

public class AccountRuleTests : AccountTest
{
    [Fact]
    public void Register_RejectsBadGsmMissingConsentAndNoLocation()
    {
        var cut = Render<Register>();
        var names = cut.FindAll("input[data-sf-standin='SfTextBox']");
        names[0].Change("Ali");
        names[1].Change("Veli");
        foreach (var gsm in new[] { "0 (444) 999-88-77", "0 (544) 999-88" })
        {
            cut.Find("input[data-mask]").Change(gsm);
            cut.Find("form").Submit();
        }
        cut.WaitForAssertion(() => Assert.Equal(2, Alerts().Count(a => a == "Hatalı GSM No. Kontrol Edin.")), Wait);

        cut.Find("input[data-mask]").Change("0 (544) 999-88-77");
        cut.Find("form").Submit();
        cut.WaitForAssertion(() => Assert.Contains("Devam edebilmek için Sözleşmeleri Kabul Ediniz.", cut.Markup), Wait);

        Environment.SetEnvironmentVariable("GARDANOR_LOCATION", null);
        cut.Find("#kckkChkbx").Change(true);
        cut.Find("form").Submit();
        cut.WaitForAssertion(() => Assert.Contains("Lokasyon Ayarlarınızı Açmalısınız!", Alerts()), Wait);

        Assert.Empty(cut.FindAll("input[data-mask='000-000']"));
        lock (Store.Gate) Assert.Null(Store.FindUserByGsm("5449998877"));

        Environment.SetEnvironmentVariable("GARDANOR_LOCATION", Istanbul);
        cut.Find("form").Submit();
        cut.WaitForAssertion(() => cut.Find("input[data-mask='000-000']"), Wait);
        Api.Dispose();
        cut.Find("input[data-mask='000-000']").Change("123-456");
        cut.Find("form").Submit();
        cut.WaitForAssertion(() =>
        {
            Assert.Equal("Server Yanıt Vermiyor!", Alerts().Last());
            Assert.Empty(cut.FindAll(".spinner-border"));
        }, Wait);
        var down = Render<Register>();
        down.Find("input[data-mask]").Change("0 (544) 999-88-76");
        down.FindAll("input[data-sf-standin='SfTextBox']")[0].Change("Ali");
        down.FindAll("input[data-sf-standin='SfTextBox']")[1].Change("Veli");
        down.Find("#kckkChkbx").Change(true);
        down.Find("form").Submit();
        down.WaitForAssertion(() =>
        {
            Assert.Equal(2, Alerts().Count(a => a == "Server Yanıt Vermiyor!"));
            Assert.Empty(down.FindAll(".spinner-border"));
        }, Wait);
    }

    [Fact]
    public void Login_UnknownNumberAndWrongCodeShowServerErrors()
    {
        var cut = Render<Login>();
        cut.Find("input[data-mask]").Change("0 (549) 000-00-00");
        cut.Find("form").Submit();
        cut.WaitForAssertion(() => Assert.Contains("Bu GSM numarası ile kayıtlı üyelik bulunamadı. Lütfen önce kayıt olunuz.", Alerts()), Wait);
        Assert.Empty(cut.FindAll("input[data-mask='000-000']"));

        cut.Find("input[data-mask]").Change("0 (532) 100-00-01");
        cut.Find("form").Submit();
        cut.WaitForAssertion(() => cut.Find("input[data-mask='000-000']"), Wait);
        string code;
        lock (Store.Gate) code = Store.SmsCodes["5321000001"];
        cut.Find("input[data-mask='000-000']").Change(code == "111111" ? "222222" : "111111");
        cut.Find("form").Submit();
        cut.WaitForAssertion(() => Assert.Contains("Doğrulama kodu hatalı.", Alerts()), Wait);
        Assert.Null(Stored());
        Assert.DoesNotContain("anasayfa", CurrentUri);

        Api.Dispose();
        cut.Find("form").Submit();
        cut.WaitForAssertion(() =>
        {
            Assert.Equal("Server Yanıt Vermiyor!", Alerts().Last());
            Assert.Empty(cut.FindAll(".spinner-border"));
        }, Wait);
        var down = Render<Login>();
        down.Find("input[data-mask]").Change("0 (532) 100-00-01");
        down.Find("form").Submit();
        down.WaitForAssertion(() =>
        {
            Assert.Equal(2, Alerts().Count(a => a == "Server Yanıt Vermiyor!"));
            Assert.Empty(down.FindAll(".spinner-border"));
        }, Wait);
    }

    [Fact]
    public void RefreshToken_ValidNewPairAndRefused()
    {
        var identity = Services.GetRequiredService<IIdentityService>();

        var valid = StoreSession("5321000001", TimeSpan.FromHours(5));
        SecureStorage.Default.Remove("UserData");
        var r = identity.RefreshToken(new RefreshTokenRequest { Token = valid.AccessToken, RefreshToken = valid.RefreshToken }).Result;
        Assert.True(r.Success);
        Assert.Null(Stored());

        var expired = StoreSession("5321000001", Expired);
        r = identity.RefreshToken(new RefreshTokenRequest { Token = expired.AccessToken, RefreshToken = expired.RefreshToken }).Result;
        Assert.True(r.Success);
        var renewed = Stored()!;
        Assert.NotEqual(expired.AccessToken, renewed.AccessToken);
        Assert.True(ValidForStandIn(renewed.AccessToken));
        Assert.Equal(("Satici", "5321000001", expired.UserId), (renewed.Role, renewed.UserName, renewed.UserId));
        Assert.Equal(renewed.AccessToken, SD.UserData.AccessToken);

        r = identity.RefreshToken(new RefreshTokenRequest { Token = expired.AccessToken, RefreshToken = expired.RefreshToken }).Result;
        Assert.False(r.Success);
        Assert.Null(Stored());
    }

    [Fact]
    public void AppLaunch_ValidTokenKeptRefusedOrNoneLogsOut()
    {
        var valid = StoreSession("5321000001", TimeSpan.FromHours(5));
        Render<AppLaunch>();
        Eventually(() => Assert.EndsWith("/Anasayfa", CurrentUri));
        Assert.Equal(valid.AccessToken, Stored()!.AccessToken);

        GoTo("/");
        StoreSession("5321000001", Expired, knownRefresh: false);
        SecureStorage.Default.SetAsync("SearchHistory", "x").Wait();
        var cut = Render<AppLaunch>();
        Eventually(() => Assert.Null(SecureStorage.Default.GetAsync("SearchHistory").Result));
        Assert.Null(Stored());
        Assert.EndsWith("/Anasayfa", CurrentUri);

        GoTo("/");
        Render<AppLaunch>();
        Eventually(() => Assert.EndsWith("/Anasayfa", CurrentUri));
        Assert.Null(Stored());
    }

    [Fact]
    public void NavMenu_ExpiredTokenRefreshedOrRefused()
    {
        StoreSession("5321000002", Expired);
        var cut = Render<NavMenu>();
        cut.WaitForAssertion(() => Assert.NotNull(cut.Find("a[href='/MyServices']")), Wait);
        Assert.True(ValidForStandIn(Stored()!.AccessToken));
        StoreSession("5321000006", Expired);
        var badge = Render<NavMenu>();
        badge.WaitForAssertion(() => Assert.Contains("(3) Ödeme", badge.Find("a[href='/NewSubscription']").TextContent), Wait);
        StoreSession("5321000005", Expired);
        var carrier = Render<NavMenu>();
        carrier.WaitForAssertion(() => Assert.NotNull(carrier.Find("a[href='/NakliyeAyar']")), Wait);

        StoreSession("5321000002", Expired, knownRefresh: false);
        var refused = Render<NavMenu>();
        Eventually(() => Assert.Null(Stored()));
        Assert.NotNull(refused.Find("a[href='/Register']"));
        Assert.Empty(refused.FindAll("a[href='/MyServices']"));
    }

    [Theory]
    [InlineData("eyJyb2xlIjoiU2F0aWNpIiwidiI6In5-fngifQ", "~~~x")]
    [InlineData("eyJyb2xlIjoiU2F0aWNpIiwidiI6Ij8_In0", "??")]
    public void JwtParser_RestoresBase64UrlPadding(string payload, string v)
    {
        var claims = JwtParser.ParseClaimsFromJwt("eyJhbGciOiJIUzI1NiJ9." + payload + ".sig").ToList();
        Assert.Equal("Satici", claims.Single(c => c.Type == "role").Value);
        Assert.Equal(v, claims.Single(c => c.Type == "v").Value);
    }
}
