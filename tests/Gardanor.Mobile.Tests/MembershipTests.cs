using Bunit;
using Xunit;
using CurrieTechnologies.Razor.SweetAlert2;
using GardaNor.DAL;
using GardaNor.PayTr;
using Gardanor.Mobile.Pages;
using Microsoft.Maui.Storage;
using Microsoft.Extensions.DependencyInjection;

namespace Gardanor.Mobile.Tests;

public abstract class MembershipTest : AppTest
{
    protected static readonly TimeSpan Wait = TimeSpan.FromSeconds(10);
    protected const string Sahin = "5321000006";
    protected const string SahinId = "5f2b7c1e-0a41-4d3b-9c61-1a2b3c4d5e06";

    protected List<string?> Titles() => JSInterop.Invocations[SweetAlertService.JsFireFunction]
        .Select(i => ((IDictionary<string, object?>)i.Arguments[0]!)["title"] as string).ToList();

    /// <summary>Signs in and goes through NewSubscription with a package: the order, subscriptions and basket are stored.</summary>
    protected void StartOrder(string gsm)
    {
        SignIn(gsm);
        var cut = Render<NewSubscription>();
        cut.WaitForAssertion(() => Assert.NotEmpty(cut.FindAll("ul li")), Wait);
        cut.Find("select").Change("1");
        cut.Find("a.btn-success").Click();
        cut.WaitForAssertion(() => Assert.EndsWith("/IFrameOdemeSayfasi", CurrentUri), Wait);
    }

    /// <summary>Waits until a payment page has loaded (its overlay hidden) and checks the total it shows.</summary>
    protected static void Loaded<T>(IRenderedComponent<T> cut, string total) where T : Microsoft.AspNetCore.Components.IComponent => cut.WaitForAssertion(() =>
    {
        Assert.Contains("display: none", cut.Find("div.loading-overlay").GetAttribute("style"));
        Assert.Equal(total, cut.Find("button.btn-warning").TextContent);
    }, Wait);

    protected GardaNor.DAL.Models.Order OpenOrder()
    {
        lock (Store.Gate)
        {
            return Store.Orders.Single(o => o.UserId == SahinId);
        }
    }
}

public class MembershipJobTests : MembershipTest
{
    [Fact]
    public void MyServices_switches_add_and_remove_subcategories_then_save()
    {
        SignIn("5321000001");
        var cut = Render<MyServices>();
        cut.WaitForAssertion(() => Assert.Contains(cut.FindAll("option"), o => o.TextContent == "Tadilat ve Boya"), Wait);
        cut.Find("select").Change("1");
        cut.WaitForAssertion(() => Assert.Equal(3, cut.FindAll("input.e-switch").Count), Wait);
        Assert.Equal(new[] { "Boya Badana", "Alçı ve Kartonpiyer", "Fayans ve Seramik" }, cut.FindAll("div.col-9").Select(d => d.TextContent));
        Assert.Equal(new[] { true, true, false }, cut.FindAll("input.e-switch").Select(i => i.HasAttribute("checked")));

        cut.FindAll("input.e-switch")[2].Change(true);
        cut.FindAll("input.e-switch")[0].Change(false);
        cut.WaitForAssertion(() =>
        {
            lock (Store.Gate)
            {
                Assert.Equal(new[] { 12, 13, 21 }, Store.SaticiAltKategorileri["5f2b7c1e-0a41-4d3b-9c61-1a2b3c4d5e01"].Order());
            }
        }, Wait);

        cut.InvokeAsync(() => cut.Find("a.btn-warning").ClickAsync(new())).Wait();
        Assert.EndsWith("/MySubscriptions", CurrentUri);
    }

    [Fact]
    public void MySubscriptions_shows_pending_banner_paid_cards_or_empty_message()
    {
        var user = SignIn("5321000002");
        // a token with under three hours left is still valid: the user stays signed in
        lock (Store.Gate) user.AccessToken = Store.IssueTokens(Store.FindUserByGsm("5321000002")!, TimeSpan.FromHours(1)).Token;
        SecureStorage.Default.SetAsync("UserData", Newtonsoft.Json.JsonConvert.SerializeObject(user)).Wait();
        var cut = Render<MySubscriptions>();
        cut.WaitForAssertion(() =>
        {
            Assert.Contains("1 Kategoride Ödeme Bekleyen", cut.Find("div.bg-warning").TextContent);
            Assert.Equal("Tadilat ve Boya  / Aylık", cut.Find("div.card ul li").TextContent);
        }, Wait);
        DateTime bitis;
        lock (Store.Gate)
        {
            bitis = Store.Subscriptions.Single(s => s.UserId == "5f2b7c1e-0a41-4d3b-9c61-1a2b3c4d5e02").Bitis!.Value;
        }
        Assert.Equal(bitis.ToString("dd.MM.yyyy HH:mm"), cut.Find("div.card strong").TextContent);

        SignIn(Sahin);
        var empty = Render<MySubscriptions>();
        empty.WaitForAssertion(() => Assert.Contains("3 Kategoride", empty.Find("div.bg-warning").TextContent), Wait);
        Assert.Contains("Henüz bir üyeliğiniz bulunmuyor", empty.Find("p.text-white").TextContent);
        empty.InvokeAsync(() => empty.Find("p.text-white a").ClickAsync(new())).Wait();
        Assert.EndsWith("/NewSubscription", CurrentUri);
    }

    [Fact]
    public void NewSubscription_totals_unpaid_categories_and_creates_the_order()
    {
        SignIn(Sahin);
        var cut = Render<NewSubscription>();
        cut.WaitForAssertion(() => Assert.Equal(3, cut.FindAll("ul li").Count), Wait);
        Assert.Equal(new[] { "Nakliye", "Kurye ve Kargo", "Temizlik" }, cut.FindAll("ul li").Select(l => l.TextContent));
        Assert.Equal(new[] { "Aylık", "6 Aylık" }, cut.FindAll("p.specialParagraph4").Select(p => p.TextContent));
        Assert.Contains("Seçim Yapılmadı", cut.Markup);

        cut.Find("select").Change("1");
        Loaded(cut, "450,00 ₺");
        Assert.Equal("150,00 ₺ / Aylık", cut.Find("button.btn-info").TextContent);
        cut.Find("a.btn-success").Click();
        cut.WaitForAssertion(() => Assert.EndsWith("/IFrameOdemeSayfasi", CurrentUri), Wait);

        var order = OpenOrder();
        Assert.Equal(450m, order.Tutar);
        lock (Store.Gate)
        {
            var subs = Store.Subscriptions.Where(s => Store.OrderSubscriptions[order.Id].Contains(s.Id)).ToList();
            Assert.Equal(new[] { 26, 16, 4 }, subs.Select(s => s.KategoriId));
            Assert.All(subs, s => Assert.False(s.IsActive));
        }
        Assert.Equal(order.Id.ToString(), SecureStorage.Default.GetAsync("OrderId").Result);
        var basket = System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(SecureStorage.Default.GetAsync("UserBasket").Result!));
        Assert.Equal("[[\"Nakliye - Aylık\",\"150,00\",1],[\"Kurye ve Kargo - Aylık\",\"150,00\",1],[\"Temizlik - Aylık\",\"150,00\",1]]", basket);

        // an open order goes straight to payment
        Services.GetRequiredService<Microsoft.AspNetCore.Components.NavigationManager>().NavigateTo("/NewSubscription");
        var again = Render<NewSubscription>();
        again.WaitForAssertion(() => Assert.EndsWith("/IFrameOdemeSayfasi", CurrentUri), Wait);
        lock (Store.Gate)
        {
            Assert.Single(Store.Orders, o => o.UserId == SahinId);
        }

        // a subscription or an order the server refuses stops before payment; the half-made order is cancelled
        var user = SignIn("5321000002");
        Services.GetRequiredService<Microsoft.AspNetCore.Components.NavigationManager>().NavigateTo("/NewSubscription");
        var failing = Render<NewSubscription>();
        failing.WaitForAssertion(() => Assert.Single(failing.FindAll("ul li")), Wait);
        failing.Find("select").Change("1");
        lock (Store.Gate) Store.Paketler.Single(p => p.Id == 1).IsActive = false;
        failing.Find("a.btn-success").Click();
        failing.WaitForAssertion(() => Assert.Equal("Abonelik kaydedilemedi, ödemeye geçilmedi. Lütfen tekrar deneyin.", Alerts().Last()), Wait);
        lock (Store.Gate) Assert.True(Store.Orders.Single(o => o.UserId == user.UserId && !o.IsOdendi).IsIptal);
        lock (Store.Gate) Store.Users.RemoveAll(u => u.Id == user.UserId);
        failing.Find("a.btn-success").Click();
        failing.WaitForAssertion(() => Assert.Equal("Sipariş oluşturulamadı, ödemeye geçilmedi. Lütfen tekrar deneyin.", Alerts().Last()), Wait);
        Assert.EndsWith("/NewSubscription", CurrentUri);
    }

    [Fact]
    public void IFrameOdemeSayfasi_total_unpaid_bank_answer_and_cancel()
    {
        StartOrder(Sahin);
        var cut = Render<IFrameOdemeSayfasi>();
        Loaded(cut, "450,00 ₺");

        cut.Find("button.btn-primary").Click();
        cut.WaitForAssertion(() => Assert.Contains("Banka Bağlantı Başarısız !", Titles()), Wait);
        var call = PayTrGateway.LastCall!;
        Assert.Equal("iframe", call.Kind);
        Assert.Equal(OpenOrder().Id.ToString(), call.Form["merchant_oid"]);
        Assert.Equal("45000", call.Form["payment_amount"]);
        Assert.Contains(Alerts(), t => t!.StartsWith("Ödeme servisi kullanılamıyor"));
        Assert.Empty(cut.FindAll("#paytriframe"));
        SD.PaytrIframeTokenUrl = "http://127.0.0.1:1/odeme/api/get-token"; // the gateway cannot be reached
        cut.InvokeAsync(() => cut.Find("button.btn-primary").ClickAsync(new())).Wait();
        cut.WaitForAssertion(() => Assert.Empty(cut.FindAll("#paytriframe")), Wait);

        cut.Find("button.btn-outline-danger").Click();
        cut.WaitForAssertion(() => Assert.EndsWith("/NewSubscription", CurrentUri), Wait);
        Assert.True(OpenOrder().IsIptal);
        lock (Store.Gate)
        {
            Assert.DoesNotContain(Store.Subscriptions, s => s.UserId == SahinId);
        }

        // a price with kuruş: the total keeps its kuruş and goes to the gateway as whole kuruş
        lock (Store.Gate) Store.Paketler.Single(p => p.Id == 1).Fiyat = 100.99m;
        SD.PaytrIframeTokenUrl = PayTrServer.Address + "odeme/api/get-token";
        StartOrder(Sahin);
        var kurus = Render<IFrameOdemeSayfasi>();
        Loaded(kurus, "302,97 ₺");
        kurus.Find("button.btn-primary").Click();
        kurus.WaitForAssertion(() => Assert.Equal("30297", PayTrGateway.LastCall!.Form["payment_amount"]), Wait);
    }

    [Fact]
    public void IFrameOdemeSayfasi_paid_gateway_shows_the_iframe_with_its_token()
    {
        PayTrGateway.AnswerPaid(true);
        StartOrder(Sahin);
        var cut = Render<IFrameOdemeSayfasi>();
        Loaded(cut, "450,00 ₺");
        cut.Find("button.btn-primary").Click();
        cut.WaitForAssertion(() => Assert.Equal("https://www.paytr.com/odeme/guvenli/" + PayTrGateway.LastCall!.Token,
            cut.Find("#paytriframe").GetAttribute("src")), Wait);
    }

    [Fact]
    public async Task OdemeSayfasi_card_form_cvv_help_unpaid_answer_and_cancel()
    {
        StartOrder(Sahin);
        var cut = Render<OdemeSayfasi>();
        Loaded(cut, "450,00 ₺");
        await cut.FindAll("input")[0].ChangeAsync("4111 1111 1111 1111");
        await cut.FindAll("input")[1].ChangeAsync("ALI VELI");
        await cut.FindAll("input")[2].ChangeAsync("12");
        await cut.FindAll("input")[3].ChangeAsync((DateTime.UtcNow.Year + 1).ToString());
        await cut.FindAll("input")[4].ChangeAsync("123");
        await cut.Find("i.fa-location-question").ClickAsync();
        Assert.StartsWith("Kartınızın arka yüzündeki son 3 rakamı", Alerts().Last());

        cut.Find("form").Submit();
        cut.WaitForAssertion(() => Assert.Contains("Ödeme Başarısız !", Titles()), Wait);
        var call = PayTrGateway.LastCall!;
        Assert.Equal("direct", call.Kind);
        Assert.Equal("4111111111111111", call.Form["card_number"]);
        Assert.Equal("12", call.Form["expiry_month"]);
        Assert.Equal("450", call.Form["payment_amount"]);
        Assert.Contains(Alerts(), t => t!.StartsWith("Ödeme alınamadı"));
        SD.PaytrPostUrl = "http://127.0.0.1:1/odeme"; // the gateway cannot be reached
        await cut.Find("form").SubmitAsync();
        Assert.Contains("display: none", cut.Find("div.loading-overlay").GetAttribute("style"));

        cut.Find("button.btn-outline-danger").Click();
        cut.WaitForAssertion(() => Assert.EndsWith("/NewSubscription", CurrentUri), Wait);
        Assert.True(OpenOrder().IsIptal);
    }

    [Fact]
    public void MyOrders_lists_the_users_orders_with_date_amount_and_state()
    {
        StartOrder(Sahin);
        var order = OpenOrder();
        var cut = Render<MyOrders>();
        cut.WaitForAssertion(() => Assert.Single(cut.FindAll("div.siparis")), Wait);
        Assert.Equal(order.Tarih.ToString("dd.MM.yyyy HH:mm"), cut.Find("div.siparis span").TextContent);
        Assert.Equal("450,00 ₺", cut.Find("div.siparis strong").TextContent);
        Assert.Equal("Ödeme Bekliyor", cut.Find("span.durum").TextContent);
    }
}

public class MembershipRuleTests : MembershipTest
{
    [Theory]
    [InlineData(Sahin, false, "Paket Seçilmeden işleme devam edilemez.")]
    [InlineData("5321000001", true, "Henüz bir servise kayıt olmadınız. Kayıt olduktan sonra Odeme işlemine devam edebilirsiniz. ")]
    public void NewSubscription_refuses_without_package_or_unpaid_categories(string gsm, bool pickPackage, string alert)
    {
        SignIn(gsm);
        var cut = Render<NewSubscription>();
        cut.WaitForAssertion(() => Assert.Equal(2, cut.FindAll("p.specialParagraph4").Count), Wait);
        if (pickPackage)
        {
            cut.Find("select").Change("2");
        }
        cut.Find("a.btn-success").Click();
        cut.WaitForAssertion(() => Assert.Equal(alert, Alerts().Single()), Wait);
        Assert.DoesNotContain("IFrameOdemeSayfasi", CurrentUri);
        lock (Store.Gate)
        {
            Assert.DoesNotContain(Store.Orders, o => !o.IsOdendi);
        }
    }

    [Fact]
    public void Campaign_codes_refuse_invalid_discount_partly_or_start_free()
    {
        StartOrder(Sahin);
        var cut = Render<IFrameOdemeSayfasi>();
        Loaded(cut, "450,00 ₺");
        cut.Find("div.kampanya button").Click();
        cut.WaitForAssertion(() => Assert.Equal("Varsa Kampanya Kodu Girin", Alerts().Last()), Wait);
        cut.Find("div.kampanya input").Change("ESKIKOD");
        cut.Find("div.kampanya button").Click();
        cut.WaitForAssertion(() => Assert.Equal("Kampanya kodu daha önce uygulanmıs, ya da geçersizdir.", Alerts().Last()), Wait);

        cut.Find("div.kampanya input").Change("HOSGELDIN50");
        cut.Find("div.kampanya button").Click();
        cut.WaitForAssertion(() => Assert.Equal("400,00 ₺", cut.Find("button.btn-warning").TextContent), Wait);
        Assert.Empty(cut.FindAll("div.kampanya"));
        Assert.DoesNotContain("ÜCRETSİZ BAŞLAT", cut.Markup);
        var reopened = Render<IFrameOdemeSayfasi>();
        Loaded(reopened, "400,00 ₺");
        Assert.Empty(reopened.FindAll("div.kampanya"));
        cut.Find("button.btn-outline-danger").Click();
        cut.WaitForAssertion(() => Assert.EndsWith("/NewSubscription", CurrentUri), Wait);

        StartOrder(Sahin);
        var free = Render<IFrameOdemeSayfasi>();
        Loaded(free, "450,00 ₺");
        free.Find("div.kampanya input").Change("GARDANOR100");
        free.Find("div.kampanya button").Click();
        free.WaitForAssertion(() => Assert.Equal("Ücretsiz ₺", free.Find("button.btn-warning").TextContent), Wait);
        free.Find("button.btn-success").Click();
        free.WaitForAssertion(() => Assert.EndsWith("/Anasayfa", CurrentUri), Wait);
        Assert.Equal("Ucretli Uyeliğiniz Başarıyla Gerçekleşti.", Alerts().Last());
        lock (Store.Gate)
        {
            var order = Store.Orders.Single(o => o.UserId == SahinId && !o.IsIptal);
            Assert.True(order.IsOdendi);
            var subs = Store.Subscriptions.Where(s => s.UserId == SahinId).ToList();
            Assert.Equal(3, subs.Count);
            Assert.All(subs, s => Assert.True(s.IsActive && s.Bitis > DateTime.UtcNow.AddDays(27)));
        }
    }

    [Fact]
    public async Task OdemeSayfasi_rejects_empty_fields_and_wrong_month_and_year()
    {
        StartOrder(Sahin);
        var cut = Render<OdemeSayfasi>();
        Loaded(cut, "450,00 ₺");
        await cut.Find("form").SubmitAsync();
        Assert.Equal(new[] { "Kart Numarası Giriniz.", "Kart Sahibini Giriniz.", "Son Kullanma Ayını Giriniz.", "Son Kullanma Yılını Giriniz.", "CVV Giriniz." },
            cut.FindAll("form div.text-danger").Select(m => m.TextContent));
        Assert.Empty(Alerts());
        await cut.FindAll("input")[0].ChangeAsync("4111 1111 1111 1111");
        await cut.FindAll("input")[1].ChangeAsync("ALI VELI");
        await cut.FindAll("input")[4].ChangeAsync("123");
        int year = DateTime.UtcNow.Year;
        foreach (var (month, ok) in new[] { ("13", false), ("00", false), ("12", true), ("", false), ("12", true) })
        {
            int before = Alerts().Count;
            await cut.FindAll("input")[2].ChangeAsync(month);
            Assert.Equal(ok ? before : before + 1, Alerts().Count);
            Assert.Equal(ok ? "12" : "", cut.FindAll("input")[2].GetAttribute("value") ?? "");
        }
        Assert.Equal(3, Alerts().Count(t => t == "Hatalı Ay Girdiniz. Kontrol Edin."));
        foreach (var (y, ok) in new[] { ($"{year + 11}", false), ($"{year + 10}", true), ("", false), ($"{year}", true), ($"{year - 1}", false) })
        {
            int before = Alerts().Count;
            await cut.FindAll("input")[3].ChangeAsync(y);
            Assert.Equal(ok ? before : before + 1, Alerts().Count);
            Assert.Equal(ok ? y : "", cut.FindAll("input")[3].GetAttribute("value") ?? "");
        }
        Assert.Equal(3, Alerts().Count(t => t == "Hatalı Yıl Girdiniz. Kontrol Edin."));

        await cut.Find("form").SubmitAsync();
        Assert.Equal("Son Kullanma Yılını Giriniz.", cut.Find("form div.text-danger").TextContent);
        Assert.Single(cut.FindAll("form div.text-danger"));
        Assert.Null(PayTrGateway.LastCall);
    }
}
