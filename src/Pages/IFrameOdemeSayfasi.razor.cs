/*
 * Shows a checkout page for a stored order: on start it reads the order id, the shown total and
 * the user data from secure storage, then loads the account record and the order through the
 * accounting service and sets the total text from the order amount. The total string decides which
 * button appears: a formatted amount shows the pay button, while the text "Ücretsiz" shows a
 * free-start button. A campaign code can lower the shown total, after which the code block is
 * hidden. Paying builds a signed request and sends it through the payment service; on success the
 * whole form is replaced by an iframe built from the returned token.
 */
using GardaNor.DAL.Dto;
using GardaNor.DAL.Dto.Payment.PayTr;
using GardaNor.DAL.Dto.Requests;
using GardaNor.DAL.Dto.Responses;
using GardaNor.DAL.Models;
using Gardanor.Mobile.Helpers;
using Gardanor.Mobile.Services;
using Gardanor.Mobile.Services.IServices;
using CurrieTechnologies.Razor.SweetAlert2;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Maui.Storage;
using Syncfusion.Blazor.Inputs;
using Newtonsoft.Json;
using System.Security.Cryptography;
using System.Text;

namespace Gardanor.Mobile.Pages
{
    /// <summary>
    /// The route has no placeholder, so PaymentStatus is not filled from the URL path by this
    /// attribute.
    /// </summary>
    [Route("/IFrameOdemeSayfasi")]

    public class IFrameOdemeSayfasi : ComponentBase
    {
        #region Injects

        [Inject]
        private NavigationManager _NavManager { get; set; }
        [Inject]
        private IMuhasebeService _MuhasebeService { get; set; }
        [Inject]
        private IPayTrService _PayTrService { get; set; }
        [Inject]
        private SweetAlertService Swal { get; set; }
        #endregion
        #region Declarations
        /// <summary>
        /// Set as the class of the span inside the pay button; OdemeAl clears it when the bank
        /// connection fails.
        /// </summary>
        private string _spinnerClass = "";
        private string IpAddress { get; set; } = "";
        /// <summary>
        /// Appended to the pay button's class list.
        /// </summary>
        private string disabled { get; set; } = "";
        /// <summary>
        /// OdemeAl declares its own local Request of type IFRequest_PayTr, which hides this
        /// property inside that method.
        /// </summary>
        private Request_PayTr Request { get; set; } = new Request_PayTr();
        /// <summary>
        /// Holds either an amount formatted with "N2" in the current culture or the text
        /// "Ücretsiz"; that exact text switches both the rendered button and the OdemeAl guard.
        /// </summary>
        private string ToplamTutar { get; set; }
        private UserData Data { get; set; } = new UserData();
        private bool IsLoading { get; set; } = false;
        private string OrderId { get; set; }
        /// <summary>
        /// Filled only by a successful payment response; it is the iframe's src once ShowIframe
        /// turns true.
        /// </summary>
        private string iframe_link { get; set; } = "";
        private CariDto Cari { get; set; } = new CariDto();
        /// <summary>
        /// Carries the entered code and the account id; KampanyaKontrol sends it only when both are
        /// non-empty.
        /// </summary>
        private KampanyaDto kampanyaDto { get; set; } = new KampanyaDto();
        /// <summary>
        /// Replaced by the order's own campaign on load or by the one returned from a successful
        /// code check.
        /// </summary>
        private Kampanya kampanya { get; set; } = new Kampanya();
        private Order order { get; set; } = new Order();
        /// <summary>
        /// Set to false once a campaign is known, either from the loaded order or after a code is
        /// accepted, so a code can't be applied twice from the UI.
        /// </summary>
        private bool ShowKampanyaBlock { get; set; } = true;
        /// <summary>
        /// When true, BuildRenderTree outputs only the iframe and the loading overlay, not the
        /// checkout form.
        /// </summary>
        private bool ShowIframe { get; set; } = false;
        [Parameter]
        public int PaymentStatus { get; set; }
        #endregion

        #region Render

        /// <summary>
        /// Builds the markup by hand with fixed sequence numbers, so each number must stay tied to
        /// the same element across renders for the diff to match nodes correctly.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (ShowIframe)
            {
                builder.OpenElement(0, "div");
                builder.AddAttribute(1, "class", "bg-white mt-3");
                builder.OpenElement(2, "iframe");
                builder.AddAttribute(3, "src", iframe_link);
                builder.AddAttribute(4, "id", "paytriframe");
                builder.AddAttribute(5, "frameborder", "0");
                builder.AddAttribute(6, "scrolling", "yes");
                builder.AddAttribute(7, "style", "width: 100%; margin-top:25px;height:100%; min-height:650px; margin-bottom:10px;");
                builder.CloseElement();
                builder.CloseElement();
            }
            else
            {
                // Static header banner rendered as one markup block.
                builder.AddMarkupContent(8, "<section class=\"position-relative py-4 py-xl-5\"><div class=\"container\"><div class=\"row d-flex justify-content-center\"><div class=\"col-12\"><div class=\"card\" style=\"background-color:#4D968B\"><div class=\"card-body d-flex flex-column\"><span class=\"text-warning bold text-center\"><i class=\"fa-duotone fa-lock-keyhole fs-4\"></i></span>\r\n                            <span class=\"text-white bold text-center\"> &nbsp; SSL ile Güvenli Ödeme</span></div></div></div></div></div></section>");

                builder.OpenElement(9, "section");
                builder.AddAttribute(10, "class", "position-relative py-xl-5");
                builder.OpenElement(11, "div");
                builder.AddAttribute(12, "class", "container");
                builder.OpenElement(13, "div");
                builder.AddAttribute(14, "class", "row d-flex justify-content-center");
                builder.OpenElement(15, "div");
                builder.AddAttribute(16, "class", "col-md-12 col-xl-12");
                builder.OpenElement(17, "div");
                builder.AddAttribute(18, "class", "card");
                builder.AddAttribute(19, "style", "background-color:#4D968B");
                builder.OpenElement(20, "div");
                builder.AddAttribute(21, "class", "card-body d-flex flex-column align-items-center text-center");

                builder.OpenElement(22, "div");
                builder.AddAttribute(23, "class", "row mb-1 py-1");
                builder.OpenElement(24, "div");
                builder.AddAttribute(25, "class", "col-12 text-start");
                builder.AddMarkupContent(26, "<h6 class=\"mt-1\"> TOPLAM: </h6>\r\n                                    ");
                builder.AddMarkupContent(27, "<span class=\"text-warning bold\">Tek Çekim</span>\r\n\r\n\r\n                                    ");
                builder.OpenElement(28, "button");
                builder.AddAttribute(29, "class", "btn btn-sm btn-warning w-100");
                builder.AddAttribute(30, "type", "button");
                // Shows the current total text, for example "150.00" or "Ücretsiz".
                builder.AddContent(31, ToplamTutar);
                builder.AddMarkupContent(32, " ₺");
                builder.CloseElement();
                builder.AddMarkupContent(33, "\r\n\r\n\r\n                                    ");
                builder.AddMarkupContent(34, "<span class=\"text-white bold\" style=\"font-size: 12px;\">%20 KDV Dahildir.</span>");
                builder.CloseElement();
                builder.CloseElement();

                builder.AddMarkupContent(35, "\r\n                            <hr class=\"text-white\">\r\n                            ");

                if (ShowKampanyaBlock)
                {
                    // The region gives the campaign block its own sequence-number space, so its
                    // numbers 0 to 11 don't clash with the outer sequence numbers.
                    builder.OpenRegion(57);
                    builder.OpenElement(0, "div");
                    builder.AddAttribute(1, "class", "mb-3 w-100 kampanya");
                    builder.AddMarkupContent(2, "<span class=\"text-white\">Kampanya Kodu</span>");
                    builder.OpenComponent<SfTextBox>(3);
                    builder.AddAttribute(4, "Value", kampanyaDto.KampanyaKodu);
                    // Writes each typed value straight into kampanyaDto, which KampanyaKontrol
                    // then reads.
                    builder.AddAttribute(5, "ValueChanged", EventCallback.Factory.Create<string>(this, value => kampanyaDto.KampanyaKodu = value));
                    builder.AddAttribute(6, "Placeholder", "Varsa Kampanya Kodu");
                    builder.CloseComponent();
                    builder.OpenElement(7, "button");
                    builder.AddAttribute(8, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, KampanyaKontrol));
                    builder.AddAttribute(9, "type", "button");
                    builder.AddAttribute(10, "class", "btn btn-sm btn-warning w-100 mt-1");
                    builder.AddContent(11, "Kampanya Kodunu Uygula");
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.CloseRegion();
                }

                builder.OpenElement(36, "div");
                builder.AddAttribute(37, "class", "mb-3 mt-2");
                // Chooses the action button: the free-start button when the total is the exact
                // text "Ücretsiz", otherwise the pay button.
                if (ToplamTutar == "Ücretsiz")
                {
                    builder.OpenElement(58, "button");
                    builder.AddAttribute(59, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, UcretsizBaslat));
                    builder.AddAttribute(60, "type", "button");
                    builder.AddAttribute(61, "class", "btn btn-success d-block w-100");
                    builder.AddContent(62, "ÜCRETSİZ BAŞLAT");
                    builder.CloseElement();
                }
                else
                {
                builder.OpenElement(38, "button");
                builder.AddAttribute(39, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OdemeAl));
                builder.AddAttribute(40, "type", "submit");
                builder.AddAttribute(41, "class", "btn btn-primary d-block w-100 " + disabled);
                builder.AddMarkupContent(42, "\r\n                                        ONAYLA ve ÖDEME YAP\r\n                                        ");
                builder.OpenElement(43, "span");
                builder.AddAttribute(44, "class", _spinnerClass);
                builder.AddAttribute(45, "role", "status");
                builder.AddAttribute(46, "aria-hidden", "true");
                builder.CloseElement();
                builder.CloseElement();
                }
                builder.AddMarkupContent(47, "\r\n\r\n                                ");
                builder.OpenElement(48, "button");
                // The cancel button is shown in both cases.
                builder.AddAttribute(49, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OrderSubscriptionIptalEt));
                builder.AddAttribute(50, "type", "button");
                builder.AddAttribute(51, "class", "btn btn-sm text-danger btn-outline-danger bg-white px-3 mt-3");
                builder.AddMarkupContent(52, "<i class=\"fa-solid fa-trash-can-xmark\"></i> İptal Et ve Geri Dön");
                builder.CloseElement();
                builder.CloseElement();

                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }

            // The overlay is rendered in both branches; IsLoading only toggles its display between
            // flex and none.
            builder.OpenElement(53, "div");
            builder.AddAttribute(54, "class", "loading-overlay");
            builder.AddAttribute(55, "style", "display: " + (IsLoading ? "flex" : "none") + "; z-index: 10000000;");
            builder.AddMarkupContent(56, "<lottie-player src=\"/assets/gardanor_transparent.json\" background=\"Transparent\" speed=\"1\" style=\"width: 300px; height: 300px\" direction=\"1\" mode=\"normal\" loop autoplay></lottie-player>");
            builder.CloseElement();
        }

        #endregion

        #region Methods

        /// <summary>
        /// If the stored user data is empty, no service calls run and the page keeps the stored
        /// total text.
        /// </summary>
        protected async override Task OnInitializedAsync()
        {
            IsLoading = true;
            // Each Task.Run(...).Result waits for the stored value before moving on, so
            // ToplamTutar and OrderId are set before the user data is read.
            ToplamTutar = Task.Run(async () => await SecureStorage.Default.GetAsync("ToplamTutar")).Result;
            OrderId = Task.Run(async () => await SecureStorage.Default.GetAsync("OrderId")).Result;

            #region Get User Data


            var userDataJson = Task.Run(async () => await SecureStorage.Default.GetAsync("UserData")).Result;

            // Parse and assign the result if UserData is not empty
            if (!string.IsNullOrWhiteSpace(userDataJson))
            {
                Data = JsonConvert.DeserializeObject<UserData>(userDataJson);

                // The account lookup passes only the user id; if it fails, kampanyaDto.UserId
                // stays unset and any later code check falls into the "enter a code" warning
                // branch.
                var cariResponse = await _MuhasebeService.GetCariById<ResponseDto>(Data.UserId);
                if (cariResponse != null && cariResponse.IsSuccess)
                {
                    Cari = JsonConvert.DeserializeObject<CariDto>(Convert.ToString(cariResponse.Result));
                    kampanyaDto.UserId = Cari.Id;
                }

                // Call the method and get the result
                var result = await _MuhasebeService.GetOrderById<ResponseDto>(Convert.ToInt32(OrderId), Data.AccessToken);

                if (result != null && result.IsSuccess)
                {
                    order = JsonConvert.DeserializeObject<Order>(Convert.ToString(result.Result));
                    // If the order already carries a campaign, its code and data are reused and
                    // the code block is hidden.
                    if (order.Kampanya != null)
                    {
                        kampanyaDto.KampanyaKodu = order.Kampanya.KampanyaKodu;
                        kampanya = order.Kampanya;
                        ShowKampanyaBlock = false;
                    }
                    // Replaces the stored total with the order amount, for example 199.9 becomes
                    // "199.90" under a culture with a dot as the decimal separator; an amount of
                    // exactly 0 becomes "Ücretsiz".
                    ToplamTutar = order.Tutar.ToString("N2");
                    if (order.Tutar == 0)
                    {
                        ToplamTutar = "Ücretsiz";
                    }
                    StateHasChanged();
                }
            }

            #endregion
            IsLoading = false;
            // PaymentStatus 1 shows a failed-payment toast after loading finishes.
            if (PaymentStatus == 1)
            {
                await Swal.FireAsync(new SweetAlertOptions
                {
                    Title = "Bilgi",
                    Text = "Ödeme Başarısız !",
                    Icon = SweetAlertIcon.Info,
                    Toast = true,
                    ConfirmButtonColor = "#006633",
                    ConfirmButtonText = "Tamam"
                });
                StateHasChanged();
            }
        }
        /// <summary>
        /// Cancels the stored order's subscription and does a full reload to "/NewSubscription" on
        /// success; with no OrderId or a failed response, it hides the overlay and the user stays
        /// on the page.
        /// </summary>
        private async Task OrderSubscriptionIptalEt()
        {
            IsLoading = true;
            StateHasChanged();
            if (!string.IsNullOrEmpty(OrderId))
            {
                var response = await _MuhasebeService.OrderSubscriptionIptalEt<ResponseDto>(Convert.ToInt32(OrderId), Data.AccessToken);

                if (response != null && response.IsSuccess)
                {
                    IsLoading = false;

                    _NavManager.NavigateTo("/NewSubscription", true);
                }
            }
            IsLoading = false;
            StateHasChanged();
        }
        /// <summary>
        /// Checks the entered code against the accounting service and recomputes the shown total
        /// from the original order amount, not from the current shown total.
        /// </summary>
        private async Task KampanyaKontrol()
        {
            IsLoading = true;
            if (kampanyaDto != null && !string.IsNullOrEmpty(kampanyaDto.KampanyaKodu) && !string.IsNullOrEmpty(kampanyaDto.UserId))
            {
                var response = await _MuhasebeService.CheckKampanya<ResponseDto>(kampanyaDto, Data.AccessToken);

                if (response != null && response.IsSuccess)
                {
                    kampanya = JsonConvert.DeserializeObject<Kampanya>(Convert.ToString(response.Result));

                    // Example: an order amount of 200 and a discount of 50 give 150, shown as
                    // "150.00"; a discount of 250 gives -50, which falls into the "Ücretsiz"
                    // branch.
                    var dusulecekTutar = order.Tutar - kampanya.IndirimTutar;
                    if (dusulecekTutar <= 0)
                    {
                        ToplamTutar = "Ücretsiz";
                    }
                    else
                    {
                        ToplamTutar = dusulecekTutar.ToString("N2");
                    }
                    ShowKampanyaBlock = false;
                    IsLoading = false;
                    StateHasChanged();
                }
                else
                {
                    // The overlay is hidden before the toast is awaited, so it doesn't stay
                    // visible while the message is open.
                    IsLoading = false;
                    StateHasChanged();
                    await Swal.FireAsync(new SweetAlertOptions
                    {
                        Title = "Uyarı",
                        Text = "Kampanya kodu daha önce uygulanmıs, ya da geçersizdir.",
                        Icon = SweetAlertIcon.Info,
                        Toast = true,
                        ConfirmButtonColor = "#006633",
                        ConfirmButtonText = "Tamam"
                    });
                }
            }
            else
            {
                IsLoading = false;
                StateHasChanged();
                await Swal.FireAsync(new SweetAlertOptions
                {
                    Title = "Uyarı",
                    Text = "Varsa Kampanya Kodu Girin",
                    Icon = SweetAlertIcon.Info,
                    Toast = true,
                    ConfirmButtonColor = "#006633",
                    ConfirmButtonText = "Tamam"
                });
            }
        }

        /// <summary>
        /// Runs only for a non-free total; it builds the payment request from the account, user and
        /// order data, signs it, sends it, and then shows either an error toast or the payment
        /// iframe.
        /// </summary>
        private async Task OdemeAl()
        {
            if (ToplamTutar != "Ücretsiz")
            {
                // The device IP is sent in the request and also goes into the signed string.
                IpAddress = await ConnectivityHelper.GetIPAddress();

                #region Request Hazırlama

                IFRequest_PayTr Request = new IFRequest_PayTr
                {
                    merchant_id = 0,
                    merchant_salt = "YOUR_MERCHANT_SALT",
                    merchant_key = "YOUR_MERCHANT_KEY",
                    currency = "TL",
                    debug_on = 0,
                    email = Cari.CariEmail,
                    installment_count = 0,
                    max_installment = 0,
                    merchant_oid = OrderId,
                    merchant_ok_url = "http://shop.example/paytr/islem-basarili",
                    merchant_fail_url = "http://shop.example/paytr/islem-basarisiz",
                    user_name = Cari.Ad + " " + Cari.Soyad,
                    user_address = Cari.CariAdres + " " + Cari.CariIlce + " " + Cari.CariIl,
                    user_ip = IpAddress,
                    user_phone = Data.UserName,
                    payment_amount = Math.Round(Convert.ToDouble(ToplamTutar) * 100),
                    test_mode = 0
                };

                // If no basket is stored, the request keeps its default basket value, and that
                // same value goes into the hash.
                var basket = await SecureStorage.GetAsync("UserBasket");
                if (!string.IsNullOrWhiteSpace(basket))
                {
                    Request.user_basket = basket;
                }

                // The token binds these fields in this order; changing any of them after this
                // line, or reordering them, produces a token computed over values other than the
                // ones sent.
                var hashSTR = $"{Request.merchant_id}{Request.user_ip}{Request.merchant_oid}{Request.email}{Request.payment_amount}{Request.user_basket}{1}{Request.max_installment}{Request.currency}{Request.test_mode}{Request.merchant_salt}";
                var key = Request.merchant_key;
                // HMAC-SHA256 keyed with the UTF-8 bytes of the merchant key; the Base64 digest
                // becomes paytr_token.
                using var hmac = new HMACSHA256(Encoding.UTF8.GetBytes(key));
                var hashBytes = hmac.ComputeHash(Encoding.UTF8.GetBytes(hashSTR));
                Request.paytr_token = Convert.ToBase64String(hashBytes);

                #endregion
                SyncMode_Response? paymentResult = null;
                // A thrown exception is reported to crash tracking and leaves paymentResult null,
                // so the page shows no message and nothing changes.
                try
                {
                    paymentResult = await _PayTrService.MakePaymentWithIFrame(Request);
                }
                catch (Exception ex)
                {
                    Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                }

                if (paymentResult != null)
                {
                    // Only the statuses "failed" and "success" are handled; any other status
                    // leaves the page unchanged.
                    if (paymentResult.status == "failed")
                    {
                        _spinnerClass = "";
                        StateHasChanged();
                        IsLoading = false;
                        StateHasChanged();
                        await Swal.FireAsync(new SweetAlertOptions
                        {
                            Title = "Banka Bağlantı Başarısız !",
                            Text = paymentResult.reason,
                            Icon = SweetAlertIcon.Error,
                            Toast = true,
                            ConfirmButtonColor = "#006633",
                            ConfirmButtonText = "Devam"
                        });
                        StateHasChanged();
                    }
                    else if (paymentResult.status == "success")
                    {
                        // Builds the secure payment page address from the returned token; setting
                        // ShowIframe switches the render to the iframe.
                        iframe_link = "https://www.paytr.com/odeme/guvenli/" + paymentResult.token;
                        ShowIframe = true;
                        StateHasChanged();
                    }
                }
            }
        }
        /// <summary>
        /// Starts the membership for the stored order without payment; it is reachable only through
        /// the free-start button, which appears when the total is "Ücretsiz".
        /// </summary>
        private async Task UcretsizBaslat()
        {
            var response = await _MuhasebeService.Kampanya_UyelikBaslat<ResponseDto>(OrderId, Data.AccessToken);
            if (response != null && response.IsSuccess)
            {
                IsLoading = false;
                await Swal.FireAsync(new SweetAlertOptions
                {
                    Title = "Tebrikler !",
                    Text = "Ucretli Uyeliğiniz Başarıyla Gerçekleşti.",
                    Icon = SweetAlertIcon.Success,
                    Toast = true,
                    ConfirmButtonColor = "#006633",
                    ConfirmButtonText = "Devam"
                });
                StateHasChanged();
                // A forced full navigation to "/Anasayfa" runs only after the success toast
                // closes; on failure nothing is shown.
                _NavManager.NavigateTo("/Anasayfa", true);
            }
        }
        #endregion
    }
}
