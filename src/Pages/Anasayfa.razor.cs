using GardaNor.DAL.Dto.Responses;
using GardaNor.DAL.Models;
using GardaNor.DAL;
using Gardanor.Mobile.Helpers;
using Gardanor.Mobile.Services.IServices;
using Microsoft.AppCenter.Crashes;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.IdentityModel.Tokens;
using Newtonsoft.Json;
using System.IdentityModel.Tokens.Jwt;
using CurrieTechnologies.Razor.SweetAlert2;
using GardaNor.DAL.Dto.Requests;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.ApplicationModel.Communication;
using Microsoft.Maui.Storage;

namespace Gardanor.Mobile.Pages
{
    [Route("/Anasayfa")]
    public class AnaSayfa : ComponentBase
    {
        [Inject]
        private IMuhasebeService _MuhasebeService { get; set; }

        [Inject]
        private NavigationManager _NavManager { get; set; }
        [Inject] private IIdentityService _IdentityService { get; set; }
        [Inject]
        private IKategoriService _KategoriService { get; set; }

        [Inject]
        private SweetAlertService Swal { get; set; }

        List<Kategori> KategoriList { get; set; } = new List<Kategori>();
        bool IsLoading { get; set; } = true;
        string Keyword { get; set; } = "";

        [Inject]
        private ILocationProvider _locationProvider { get; set; }
        private UserData userData { get; set; } = new UserData();
        bool IsLoggedIn { get; set; }

        private const string KategoriAdiStyle = " text-underline:none ;text-align: center; color: var(--bs-primary); font-size: 14px; font-weight: bold;";

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "container mt-2");
            builder.AddMarkupContent(2, "<h1 class=\"text-primary text-center\">Her işin erbabı burada!</h1>");
            builder.AddMarkupContent(3, "<h3 class=\"text-primary text-center\">Aradığın ustayı şimdi <strong>hemmen</strong> bul</h3>");
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "row  ");
            builder.AddAttribute(6, "style", "padding-right:10px;padding-left: 10px;margin-bottom: 75px;");
            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "col-12 align-content-center align-items-center text-center");
            builder.OpenElement(9, "div");
            builder.AddAttribute(10, "class", "row align-content-center align-items-center text-center");
            if (!IsLoading)
            {
                if (KategoriList != null && KategoriList.Any())
                {
                    builder.AddMarkupContent(11, "<div class=\"col-12 col-sm-12 mt-0 mb-3\"><a href=\"/SaticiListele?IsNakliye=1&Id=26\" class=\"btn-link-white text-center\"><img class=\"shadow w-100\" src=\"https://portal.example/assets/img/nakliye_banner.jpg\" style=\"border-radius: 15px;\"></a></div>");
                    KategoriKutusuOlustur(builder, 12, "col-4 col-sm-3 mt-0", "/SaticiListele?IsNakliye=0&Id=26", KategoriList.FirstOrDefault(a => a.Id == 26));
                    KategoriKutusuOlustur(builder, 27, "col-4 col-sm-3", "/SaticiListele?IsNakliye=0&Id=6", KategoriList.FirstOrDefault(a => a.Id == 6));
                    KategoriKutusuOlustur(builder, 42, "col-4 col-sm-3", "/SaticiListele?IsNakliye=0&Id=16", KategoriList.FirstOrDefault(a => a.Id == 16));
                    foreach (var d in KategoriList)
                    {
                        if (d.Id != 6 && d.Id != 16 && d.Id != 26)
                        {
                            KategoriKutusuOlustur(builder, 56, "col-4 col-sm-3 mt-2", "/SaticiListele?Id=" + d.Id + "&IsNakliye=0", d);
                        }
                    }
                }
                else
                {
                    builder.AddMarkupContent(70, "<div class=\"col-3 col-sm-3 col-md-3\"><p class=\"text-white\" style=\"text-align: center; font-size: 14px; font-weight: bold; box-shadow: 0px 0px;\">Kategori Listesi Yüklenemedi...</p></div>");
                }
            }
            else
            {
                builder.AddMarkupContent(71, "<p class=\"text-white\" style=\"text-align: center; font-size: 14px; font-weight: bold; box-shadow: 0px 0px;\">Kategoriler Yükleniyor...</p>");
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(73,
                "<div class=\"row px-4\" style=\"margin-top: 0;z-index: 600;background: var(--bs-tertiary-color);\">" +
                "<div class=\"col-4 col-sm-4 col-md-4\"><img class=\"w-100 border-radius\" src=\"assets/img/gardanor_teklif_icon.png\" style=\"border-radius: 15px;transform: scale(0.90);margin-top: -40px;\">" +
                "<p class=\"fs-3 specialParagraph2\">Teklif Beklemek Yok</p>" +
                "<p class=\"fw-semibold text-center\" style=\"line-height: 19px;font-size: 13px;\">Teklif adımları ile uğraşmadan müşteri hemen size ulaşır, Anında yeni işinizi alır</p>" +
                "<p onbeforeactivate class=\"specialParagraph3\">Herkes Zaman Kazanır</p></div>" +
                "<div class=\"col-4 col-sm-4 col-md-4\"><img class=\"w-100 border-radius\" src=\"assets/img/gardanor_komisyon_icon.png\" style=\"border-radius: 15px;transform: scale(0.90);margin-top: -40px;\">" +
                "<p class=\"fs-3 specialParagraph2\">Ekstra Komisyon Yok</p>" +
                "<p class=\"fw-semibold text-center\" style=\"line-height: 19px;font-size: 13px;\">Ustalar aracı olmadan müşterileri ile görüşür. Elde ettiği kazanç için komisyon bedeli ödemez.\u00A0</p>" +
                "<p class=\"specialParagraph3\">Ustanın kazancı cebinde kalır.</p></div>" +
                "<div class=\"col-4 col-sm-4 col-md-4\"><img class=\"w-100 border-radius\" src=\"assets/img/gardanor_telefon_icon.png\" style=\"border-radius: 15px;transform: scale(0.90);margin-top: -40px;\">" +
                "<p class=\"fs-3 specialParagraph2\">Hızlı ve Kolay Kullanım</p>" +
                "<p class=\"fs-3 specialParagraph2\"></p>" +
                "<p class=\"fw-semibold text-center\" style=\"line-height: 19px;font-size: 13px;\">Müşteriler konumunun yakınındaki ustayı hızlı ve kolay olarak hemmen bulur\u00A0</p>" +
                "<p class=\"specialParagraph3\">Hemmen arar, rahat eder.</p></div></div>");

            builder.OpenElement(74, "div");
            builder.AddAttribute(75, "class", "row text-center");
            builder.AddAttribute(76, "style", "background: #0097a2;");
            builder.OpenElement(77, "div");
            builder.AddAttribute(78, "class", "col");
            builder.AddMarkupContent(79, "<img src=\"assets/img/gardanor_yatay_logo.png\" width=\"239\" height=\"58\" style=\"padding-top: 10px;margin-bottom: 20px;\">");
            builder.AddMarkupContent(80, "<p style=\"padding-right: 20px;padding-left: 20px;color: var(--bs-primary);width: 100%;\">gardanor sınırsız iş fırsatları sunan, işinin erbabı tüm ustaları ve firmaları, hizmet alma arayışında olan müşterilerle, aracısız, hızlı ve kolay erişim ile buluşturan Türkiye&#39;nin en büyük internette iş bulma platformudur.\u00A0</p>");
            builder.OpenElement(81, "div");
            builder.AddAttribute(82, "class", "container");
            builder.OpenElement(83, "div");
            builder.AddAttribute(84, "class", "row");
            if (!IsLoggedIn)
            {
                builder.AddMarkupContent(85, "<div class=\"col-6 col-md-6\" style=\"position: static; text-align: right;\"><a href=\"/register\" class=\"btn btn-success\" style=\"width: 150px; font-weight: bold;\">Kaydol</a></div>");
                builder.AddMarkupContent(86, "<div class=\"col-6 col-md-6\" style=\"text-align: left;\"><a href=\"/login\" class=\"btn btn-light\" type=\"button\" style=\"text-align: center; font-weight: bold; color: var(--bs-success);\"> Giriş Yap </a></div>");
            }
            else if (userData.Role == "Alici")
            {
                builder.AddMarkupContent(87, "<a href=\"/profilguncelle\" class=\"btn btn-warning d-block w-100 \">Hizmet Veren Hesabını Etkinleştir</a>");
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(89, "div");
            builder.AddAttribute(90, "class", "row");
            builder.OpenElement(91, "div");
            builder.AddAttribute(92, "class", "col");
            builder.AddAttribute(93, "style", "background: #0097a2;");
            builder.AddMarkupContent(94,
                "<div class=\"row\" style=\"margin-right: 25px;margin-left: 25px;background: #0097a2;margin-top: 25px;margin-bottom: 25px;\">" +
                "<div class=\"col-3 col-sm-3 col-md-3\"><a href=\"https://facebook.com/gardanor\"><img class=\"shadow w-100 border-radius\" src=\"assets/img/facebook.png\" style=\"border-radius: 15px;\"></a></div>" +
                "<div class=\"col-3 col-sm-3 col-md-3\"><a href=\"https://x.com/gardanor\"><img class=\"shadow w-100 border-radius\" src=\"assets/img/twitter.png\" style=\"border-radius: 15px;\"></a></div>" +
                "<div class=\"col-3 col-sm-3 col-md-3\"><a href=\"https://instagram.com/\"><img class=\"shadow w-100 border-radius\" src=\"assets/img/instagram.png\" style=\"border-radius: 15px;\"></a></div>" +
                "<div class=\"col-3 col-sm-3 col-md-3\"><a href=\"https://linkedin.com\"><img class=\"shadow w-100 border-radius\" src=\"assets/img/linkedin.png\" style=\"border-radius: 15px;\"></a></div></div>");
            builder.AddMarkupContent(95, "<a href=\"https://portal.example\"><p class=\"specialParagraph\">   Hakkımızda</p></a>");
            builder.AddMarkupContent(96, "<p class=\"specialParagraph\">gardanor nasıl çalışır?</p>");
            builder.AddMarkupContent(97, "<p class=\"specialParagraph\">Sık Sorulan Sorular</p>");
            builder.AddMarkupContent(98, "<p class=\"specialParagraph\">Kariyer</p>");
            builder.OpenElement(99, "p");
            builder.AddAttribute(100, "class", "specialParagraph");
            builder.AddAttribute(101, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, TelefonAra));
            builder.AddMarkupContent(102, "Bize Ulaşın");
            builder.CloseElement();
            builder.AddMarkupContent(104,
                "<div class=\"row\" style=\"text-align: center;\"><div class=\"col\" style=\"text-align: center;\">" +
                "<hr style=\"color: var(--bs-primary);background: var(--bs-primary);text-align: center;opacity: 1;margin-left: 25px;margin-right: 25px;\">" +
                "<p class=\"specialParagraph\"><a href=\"https://portal.example/kvkk-aydinlatma-metni\">KVKK Aydınlatma Metni</a></p>" +
                "<p class=\"specialParagraph\"><a href=\"https://portal.example/gizlilik-politikasi\">Gizlilik Politikası</a></p>" +
                "<p class=\"specialParagraph\"><a href=\"https://portal.example/cerez-politikasi\">Çerez Politikası</a></p>" +
                "<p class=\"specialParagraph\"><a href=\"https://portal.example/kullanici-sozlesmesi\">Kullanıcı Sözleşmesi</a></p>" +
                "<p style=\"color:whitesmoke; font-size: 10px;\">Build: Release 1.0.36</p></div></div>");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        private static void KategoriKutusuOlustur(RenderTreeBuilder builder, int sequence, string cssClass, string href, Kategori kategori)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", cssClass);
            builder.OpenElement(2, "a");
            builder.AddAttribute(3, "href", href);
            builder.AddAttribute(4, "class", "btn-link-white text-center");
            builder.OpenElement(5, "img");
            builder.AddAttribute(6, "class", "shadow w-100");
            builder.AddAttribute(7, "src", kategori.KategoriPicUrl);
            builder.AddAttribute(8, "style", "border-radius: 15px;");
            builder.CloseElement();
            builder.CloseElement();
            builder.OpenElement(9, "p");
            builder.AddAttribute(10, "class", " text-center");
            builder.AddAttribute(11, "style", KategoriAdiStyle);
            builder.AddContent(12, kategori.KategoriAdi);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        protected override async Task OnInitializedAsync()
        {
            try
            {
                if (!string.IsNullOrEmpty(Task.Run(async () => await SecureStorage.Default.GetAsync("SearchHistory")).Result))
                {
                    await Task.Run(() => SecureStorage.Default.Remove("SearchHistory"));
                    await Task.Run(() => SecureStorage.Default.Remove("IlilceAra"));
                    await Task.Run(() => SecureStorage.Default.Remove("IsNakliyeStr"));
                    await Task.Run(() => SecureStorage.Default.Remove("KalkisSehirStr"));
                    await Task.Run(() => SecureStorage.Default.Remove("VarisSehirStr"));
                    await Task.Run(() => SecureStorage.Default.Remove("VarisSehirListStr"));
                    await Task.Run(() => SecureStorage.Default.Remove("KalkisIlListStr"));
                    await Task.Run(() => SecureStorage.Default.Remove("KategoriAdi"));
                }
                userData = UserDataHelper.Check();
                if (userData != null)
                {  
                    var tokenHandler = new JwtSecurityTokenHandler();
                    var tokenResult = tokenHandler.ReadToken(userData.AccessToken) as JwtSecurityToken;
                    SD.UserData = userData;
                    // Token'ı kontrol etmek için tokenın bitiş zamanını kontrol et
                    if (tokenResult.ValidTo <= DateTime.UtcNow)
                    {
                        // token e ihtiyaç var refresh token kullanıp token yenile
                        var result = await _IdentityService.RefreshToken(new RefreshTokenRequest() { RefreshToken = userData.RefreshToken, Token = userData.AccessToken });
                        if (result == null || !result.Success)
                        {
                            _IdentityService.Logout();
                            _NavManager.NavigateTo("/login", true);
                        }
                        else
                        {
                            IsLoggedIn = true;
                            StateHasChanged();
                        }
                    }
                    else
                    {
                        IsLoggedIn = true;
                        StateHasChanged();
                    }

                    PermissionStatus status = default(PermissionStatus);
                    status = await Permissions.CheckStatusAsync<Permissions.LocationWhenInUse>();
                    while (!(status == PermissionStatus.Granted || status == PermissionStatus.Restricted || status == PermissionStatus.Denied))
                    {
                        var accepted  = await RequestLocationPermission();
                        if(!accepted)
                        {
                            await RequestLocationPermission();
                        }
                        status = await Permissions.RequestAsync<Permissions.LocationWhenInUse>();
                    }
                    //if permission is granted ,get the LocationnowAsync
                    var _location = await _locationProvider.GetLocation();
                    if (string.IsNullOrEmpty(_location.Error) && IsLoggedIn)
                    {
                        await _MuhasebeService.UpdateUserLokasyon<ResponseDto>(new UserLokasyonDto
                        {
                            Id = userData.UserId,
                            Latitude = Convert.ToDouble(_location.Latitude),
                            Longitude = Convert.ToDouble(_location.Longitude)
                        }, userData.AccessToken);
                    }
                }
                else
                {
                    IsLoggedIn = false;
                }
                var kategoriResponse = await _KategoriService.GetAll_Kategori<ResponseDto>();
                if (kategoriResponse != null && kategoriResponse.IsSuccess)
                {
                    KategoriList = JsonConvert.DeserializeObject<List<Kategori>>(Convert.ToString(kategoriResponse.Result));
                    KategoriList = KategoriList.Where(a=>a.IsActive)
                        .ToList();
                    foreach (var s in KategoriList)
                    {
                        s.KategoriPicUrl = SD.PictureUrl + s.KategoriPicUrl;
                    }

                    IsLoading = false;
                    StateHasChanged();
                }
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
            }
        }

        private  async Task<bool> RequestLocationPermission()
        {
            var responseSwal = await Swal.FireAsync(new SweetAlertOptions
            {
                Title = "Konum Bilgisi Onayı",
                Text = "Gardanor, kullanılırken veya uygulama  kapatılsa/kullanım dışı olsa bile her zaman arka planda konum bilgisini kaydeder ve yakınınızda aradığınız hizmeti bulmak ve size bildirmek amacıyla kullanır. Gardanor Bu bilgiyi size uygulama reklamı veya destekleyici reklamlar yayınlamak üzere kullanabilir.",
                ShowCancelButton = true,
                ConfirmButtonText = "Kabul Et",
                CancelButtonText = "Reddet",
                CancelButtonColor = "#FF0000",
                ConfirmButtonColor = "#053828",
            });
            if (!string.IsNullOrEmpty(responseSwal.Value))
            {
                return true;
            }
            return false;
        }

        private async void TelefonAra()
        {
            try
            {
                if (PhoneDialer.Default.IsSupported)
                    PhoneDialer.Default.Open("+905550000000");
                else
                {
                    await Swal.FireAsync(new SweetAlertOptions
                    {
                        Title = "Üzgünüz..",
                        Text = "Telefonunuz Bu Aramayı desteklemiyor. 0 (555) 000 00 00 Nolu Musteri Hizmetleri Hattımızı arayınız.",
                        Icon = SweetAlertIcon.Info,
                        Toast = true,
                        ConfirmButtonColor = "#053828",
                        ConfirmButtonText = "Tamam"
                    });
                    StateHasChanged();
                }
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);

            }
        }
    }
}
