/*
 * Renders a card-payment page whose form fields bind to a KrediKarti model, and charges that card
 * through IPayTrService. On start it loads the total, order id and user record from SecureStorage
 * and fetches the account (cari) record for that user. The month and year boxes are checked as
 * they change. A valid submit re-checks the year, builds a Request_PayTr from the card, account
 * and stored values, signs selected fields with HMAC-SHA256 and sends it in sync mode. The reply's
 * status chooses which toast to show and whether to leave for the home page. IsLoading and
 * _spinnerClass drive the overlay and the button spinner across all of these handlers.
 */
using GardaNor.DAL.Dto;
using GardaNor.DAL.Dto.Payment.PayTr;
using GardaNor.DAL.Dto.Requests;
using GardaNor.DAL.Models;
using Gardanor.Mobile.Helpers;
using Gardanor.Mobile.Services.IServices;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.IdentityModel.Tokens;
using Newtonsoft.Json;
using System.Linq.Expressions;
using System.Security.Cryptography;
using System.Text;
using CurrieTechnologies.Razor.SweetAlert2;
using Syncfusion.Blazor.Inputs;
using GardaNor.DAL.Dto.Responses;

namespace Gardanor.Mobile.Pages
{
    [Route("/Odemesayfasi")]
    public class OdemeSayfasi : ComponentBase
    {
        [Inject] private NavigationManager _NavManager { get; set; }
        [Inject] private IMuhasebeService _MuhasebeService { get; set; }
        [Inject] private IPayTrService _PayTrService { get; set; }
        [Inject] private SweetAlertService Swal { get; set; }
        /// <summary>
        /// Model of the EditForm. The masked inputs write into it through their ValueChanged
        /// callbacks, and OdemeAl copies its fields into Request.
        /// </summary>
        KrediKarti Kart { get; set; } = new KrediKarti();
        /// <summary>
        /// CSS class of the spinner span inside the submit button. When it is empty the span
        /// carries no class, so no spinner shows; OdemeAl sets spinner classes while a payment is
        /// running.
        /// </summary>
        string _spinnerClass = "";
        private string ToplamTutar { get; set; }
        /// <summary>
        /// While true, the full-screen overlay at the end of the render tree is shown with
        /// display:flex; otherwise it is display:none.
        /// </summary>
        private bool IsLoading { get; set; }
        /// <summary>
        /// Order id read from SecureStorage. It is sent as merchant_oid and goes into the token,
        /// and the cancel handler parses it to an int.
        /// </summary>
        private string OrderId { get; set; }
        private string IpAddress { get; set; } = "";
        private string disabled { get; set; } = "";
        /// <summary>
        /// One instance is kept for the life of the component, and each submit overwrites its
        /// fields. user_basket is only assigned when a stored basket exists, so a value set on an
        /// earlier submit stays in place.
        /// </summary>
        private Request_PayTr Request { get; set; } = new Request_PayTr();
        /// <summary>
        /// Deserialized from the stored "UserData" JSON. If nothing is stored it stays a new empty
        /// UserData, so UserId, AccessToken and UserName hold whatever that type defaults to.
        /// </summary>
        private UserData Data { get; set; } = new UserData();
        /// <summary>
        /// Only CheckBin assigns this field.
        /// </summary>
        private BinResponse BinResponse { get; set; } = new BinResponse();
        /// <summary>
        /// Filled only when GetCariById succeeds. Otherwise the empty CariDto feeds the email, name
        /// and address fields of the request.
        /// </summary>
        private CariDto Cari { get; set; } = new CariDto();

        /// <summary>
        /// When this is 1, OnInitializedAsync shows a payment-failed toast once loading finishes.
        /// </summary>
        [Parameter]
        public int PaymentStatus { get; set; }

        /// <summary>
        /// Shared CSS class for every ValidationMessage in the form.
        /// </summary>
        private const string ValidationClass = "text-danger bg-white rounded-5 px-2 mt-1";

        /// <summary>
        /// Builds the markup by hand with the low-level RenderTreeBuilder API. Each sequence number
        /// is a fixed literal tied to its call site, and the diffing algorithm relies on these
        /// staying stable and unique, so new calls need new literals rather than computed values.
        /// Every OpenElement/OpenComponent must be matched by a Close call in the same nesting
        /// order. The six CloseElement calls after the EditForm close card-body, card, column, row,
        /// container and section, in that order.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0, "<section class=\"position-relative py-4 py-xl-5\"><div class=\"container\"><div class=\"row d-flex justify-content-center\"><div class=\"col-12\"><div class=\"card\" style=\"background-color:#4D968B\"><div class=\"card-body d-flex flex-column\"><span class=\"text-warning bold text-center\"><i class=\"fa-duotone fa-lock-keyhole fs-4\"></i>&nbsp; SSL ile Güvenli Ödeme</span></div></div></div></div></div></section>\r\n\r\n");

            builder.OpenElement(1, "section");
            builder.AddAttribute(2, "class", "position-relative py-xl-5");
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "container");
            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "row d-flex justify-content-center");
            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "col-md-12 col-xl-12");
            builder.OpenElement(9, "div");
            builder.AddAttribute(10, "class", "card");
            builder.AddAttribute(11, "style", "background-color:#4D968B");
            builder.OpenElement(12, "div");
            builder.AddAttribute(13, "class", "card-body d-flex flex-column align-items-center text-center");
            builder.AddMarkupContent(14, "<p class=\"text-white text-center \"><strong>Kart Bilgileri</strong></p>\r\n\r\n                        ");

            // The EditForm calls OdemeAl only after the DataAnnotationsValidator finds no errors
            // on Kart. An invalid submit just shows the ValidationMessage components.
            builder.OpenComponent<EditForm>(15);
            builder.AddComponentParameter(16, "class", "text-center align-items-center text-center");
            builder.AddComponentParameter(17, "Model", Kart);
            builder.AddComponentParameter(18, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, OdemeAl));
            // ChildContent is a RenderFragment<EditContext>. The outer lambda gets the EditContext
            // but does not use it. The inner lambda writes into the nested builder "form", whose
            // sequence numbers continue from the outer ones.
            builder.AddComponentParameter(19, "ChildContent", (RenderFragment<EditContext>)(context => form =>
            {
                // Runs the data-annotation attributes declared on KrediKarti against Kart. Those
                // attributes are the only rules enforced before OdemeAl is called.
                form.OpenComponent<DataAnnotationsValidator>(20);
                form.CloseComponent();
                form.AddMarkupContent(21, "\r\n                            ");

                // Card number
                form.OpenElement(22, "div");
                form.AddAttribute(23, "class", "mb-3 mx-5 w-75");
                form.AddMarkupContent(24, "<span class=\" text-muted\">Kredi Kartı Numaranız</span>\r\n                                ");
                form.OpenComponent<SfMaskedTextBox>(25);
                form.AddComponentParameter(26, "class", "text-center w-100");
                // The mask limits input to sixteen digits in four groups of four.
                form.AddComponentParameter(27, "Mask", "0000-0000-0000-0000");
                // Value, ValueChanged and ValueExpression together do the job of @bind-Value.
                // ValueExpression tells the EditContext which field of Kart this input edits, so
                // validation messages and field state match up.
                form.AddComponentParameter(28, "Value", Kart.KartNo);
                form.AddComponentParameter(29, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Kart.KartNo = value));
                form.AddComponentParameter(30, "ValueExpression", (Expression<Func<string>>)(() => Kart.KartNo));
                form.CloseComponent();
                form.AddMarkupContent(31, "\r\n                                ");
                // For points at the same expression as the input's ValueExpression. That is how
                // this message shows the errors for Kart.KartNo.
                form.OpenComponent<ValidationMessage<string>>(32);
                form.AddComponentParameter(33, "For", (Expression<Func<string>>)(() => Kart.KartNo));
                form.AddAttribute(34, "class", ValidationClass);
                form.CloseComponent();
                form.CloseElement();
                form.AddMarkupContent(35, "\r\n                            ");

                // Card holder
                form.OpenElement(36, "div");
                form.AddAttribute(37, "class", "mb-3 mx-5 w-75");
                form.AddMarkupContent(38, "<span class=\"text-muted\">Kart Sahibi (Kartın Üzerindeki Gibi)</span>\r\n                                ");
                form.OpenComponent<SfTextBox>(39);
                form.AddComponentParameter(40, "class", "text-center w-100");
                form.AddComponentParameter(41, "placeholder", "Kart Sahibi Ad Soyad");
                form.AddComponentParameter(42, "Value", Kart.KartSahibi);
                form.AddComponentParameter(43, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Kart.KartSahibi = value));
                form.AddComponentParameter(44, "ValueExpression", (Expression<Func<string>>)(() => Kart.KartSahibi));
                form.CloseComponent();
                form.AddMarkupContent(45, "\r\n                                ");
                form.OpenComponent<ValidationMessage<string>>(46);
                form.AddComponentParameter(47, "For", (Expression<Func<string>>)(() => Kart.KartSahibi));
                form.AddAttribute(48, "class", ValidationClass);
                form.CloseComponent();
                form.CloseElement();
                form.AddMarkupContent(49, "\r\n                            ");

                // Expiry date and CVV
                form.OpenElement(50, "div");
                // The large bottom margin keeps the expiry/CVV block clear of the totals row below
                // it.
                form.AddAttribute(51, "style", "margin-bottom:125px");
                form.AddMarkupContent(52, "<div class=\"row\"><div class=\"col-8\"><span class=\"text-muted text-white\">Son Kullanma Tarihi</span></div>\r\n                                    <div class=\"col-4\"></div></div>\r\n\r\n                                ");
                form.OpenElement(53, "div");
                form.AddAttribute(54, "class", "row");

                form.OpenElement(55, "div");
                form.AddAttribute(56, "class", "col-4 ");
                form.AddMarkupContent(57, "<span class=\"text-muted text-white\">Ay</span>\r\n                                        ");
                form.OpenComponent<SfMaskedTextBox>(58);
                // CheckAy reads Kart.SktAy and not the ChangeEventArgs, so it checks whatever
                // value the ValueChanged binding has stored at that point.
                form.AddComponentParameter(59, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, CheckAy));
                form.AddComponentParameter(60, "class", "text-center w-100 ");
                // The two-digit mask still lets "00" or "13" through; CheckAy rejects those.
                form.AddComponentParameter(61, "Mask", "00");
                form.AddComponentParameter(62, "Value", Kart.SktAy);
                form.AddComponentParameter(63, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Kart.SktAy = value));
                form.AddComponentParameter(64, "ValueExpression", (Expression<Func<string>>)(() => Kart.SktAy));
                form.CloseComponent();
                form.CloseElement();
                form.AddMarkupContent(65, "\r\n                                    ");

                form.OpenElement(66, "div");
                form.AddAttribute(67, "class", "col-4");
                form.AddMarkupContent(68, "<span class=\"text-muted text-white\">Yıl</span>\r\n                                        ");
                form.OpenComponent<SfMaskedTextBox>(69);
                // CheckYil checks the year range in the same way CheckAy checks the month.
                form.AddComponentParameter(70, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, CheckYil));
                form.AddComponentParameter(71, "class", "text-center w-100");
                form.AddComponentParameter(72, "Mask", "0000");
                form.AddComponentParameter(73, "Value", Kart.SktYil);
                form.AddComponentParameter(74, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Kart.SktYil = value));
                form.AddComponentParameter(75, "ValueExpression", (Expression<Func<string>>)(() => Kart.SktYil));
                form.CloseComponent();
                form.CloseElement();
                form.AddMarkupContent(76, "\r\n                                    ");

                form.OpenElement(77, "div");
                form.AddAttribute(78, "class", "col-4");
                form.OpenElement(79, "span");
                form.AddAttribute(80, "class", "text-muted");
                form.AddMarkupContent(81, "\r\n                                            CVV No\r\n                                            ");
                form.OpenElement(82, "i");
                // Clicking the question icon opens a toast explaining where the CVV is printed; it
                // does not change any state.
                form.AddAttribute(83, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CvvAciklama));
                form.AddAttribute(84, "class", "fa-solid fa-location-question text-center text-primary");
                form.CloseElement();
                form.CloseElement();
                form.AddMarkupContent(85, "\r\n                                        ");
                form.OpenComponent<SfMaskedTextBox>(86);
                form.AddComponentParameter(87, "class", "text-center w-100 ");
                // Four digits are allowed so that 4-digit CVVs fit as well as 3-digit ones.
                form.AddComponentParameter(88, "Mask", "0000");
                form.AddComponentParameter(89, "Value", Kart.CVV);
                form.AddComponentParameter(90, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Kart.CVV = value));
                form.AddComponentParameter(91, "ValueExpression", (Expression<Func<string>>)(() => Kart.CVV));
                form.CloseComponent();
                form.CloseElement();

                // Closes the row that holds the month, year and CVV columns. The three validation
                // messages below are therefore rendered under the row, not inside each column.
                form.CloseElement();
                form.AddMarkupContent(92, "\r\n                                ");
                form.OpenComponent<ValidationMessage<string>>(93);
                form.AddComponentParameter(94, "For", (Expression<Func<string>>)(() => Kart.SktAy));
                form.AddAttribute(95, "class", ValidationClass);
                form.CloseComponent();
                form.AddMarkupContent(96, "\r\n                                ");
                form.OpenComponent<ValidationMessage<string>>(97);
                form.AddComponentParameter(98, "For", (Expression<Func<string>>)(() => Kart.SktYil));
                form.AddAttribute(99, "class", ValidationClass);
                form.CloseComponent();
                form.AddMarkupContent(100, "\r\n                                ");
                form.OpenComponent<ValidationMessage<string>>(101);
                form.AddComponentParameter(102, "For", (Expression<Func<string>>)(() => Kart.CVV));
                form.AddAttribute(103, "class", ValidationClass);
                form.CloseComponent();
                form.CloseElement();
                form.AddMarkupContent(104, "\r\n                            <hr>\r\n                            ");

                // Total and cancel
                form.OpenElement(105, "div");
                form.AddAttribute(106, "class", "row mb-3 py-3");
                form.AddMarkupContent(107, "<div class=\"col-4 text-start\"><h6> TOPLAM: </h6>\r\n                                    <span class=\"text-warning bold\">Tek Çekim</span></div>\r\n                                ");
                form.OpenElement(108, "div");
                form.AddAttribute(109, "class", "col-5 text-center");
                form.OpenElement(110, "button");
                form.AddAttribute(111, "class", "btn btn-sm btn-warning w-100");
                form.AddAttribute(112, "type", "button");
                // Shows the stored total exactly as it was saved, without formatting; a null value
                // renders nothing before the currency sign.
                form.AddContent(113, ToplamTutar);
                form.AddMarkupContent(114, " ₺");
                form.CloseElement();
                form.CloseElement();
                form.AddMarkupContent(115, "\r\n                                ");
                form.OpenElement(116, "div");
                form.AddAttribute(117, "class", "col-3 text-end");
                form.OpenElement(118, "button");
                // type="button" keeps this click from submitting the EditForm.
                form.AddAttribute(119, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OrderSubscriptionIptalEt));
                form.AddAttribute(120, "type", "button");
                form.AddAttribute(121, "class", "btn btn-sm text-danger btn-outline-danger bg-white px-3");
                form.AddMarkupContent(122, "<i class=\"fa-solid fa-trash-can-xmark\"></i>");
                form.CloseElement();
                form.CloseElement();
                form.CloseElement();
                form.AddMarkupContent(123, "\r\n                            <hr>\r\n                            ");

                // Submit
                form.OpenElement(124, "div");
                form.AddAttribute(125, "class", "mb-3 mx-5 mt-2");
                form.OpenElement(126, "button");
                // The only submit button, so it is what triggers EditForm validation and then
                // OdemeAl.
                form.AddAttribute(127, "type", "submit");
                // The value of disabled is appended to the Bootstrap class list.
                form.AddAttribute(128, "class", "btn btn-primary d-block w-100 " + disabled);
                form.AddMarkupContent(129, "\r\n                                    ONAYLA ve BİTİR\r\n                                    ");
                form.OpenElement(130, "span");
                form.AddAttribute(131, "class", _spinnerClass);
                form.AddAttribute(132, "role", "status");
                form.AddAttribute(133, "aria-hidden", "true");
                form.CloseElement();
                form.CloseElement();
                form.CloseElement();
            }));
            builder.CloseComponent();

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(134, "\r\n\r\n\r\n");

            builder.OpenElement(135, "div");
            builder.AddAttribute(136, "class", "loading-overlay");
            // The inline z-index is very large so the overlay covers everything else while a
            // request is running.
            builder.AddAttribute(137, "style", "display: " + (IsLoading ? "flex" : "none") + "; z-index: 10000000;");
            builder.AddMarkupContent(138, "<lottie-player src=\"/assets/gardanor_transparent.json\" background=\"Transparent\" speed=\"1\" style=\"width: 300px; height: 300px\" direction=\"1\" mode=\"normal\" loop autoplay></lottie-player>");
            builder.CloseElement();
        }

        /// <summary>
        /// Loads everything the page needs before the first full render, and turns on the overlay
        /// while it does so.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            IsLoading = true;
            // The total and order id come from SecureStorage; GetAsync returns null when a key is
            // absent, and both fields then stay null.
            ToplamTutar = await SecureStorage.Default.GetAsync("ToplamTutar");
            OrderId = await SecureStorage.Default.GetAsync("OrderId");
            string userDataString = await SecureStorage.Default.GetAsync("UserData");
            if (!string.IsNullOrWhiteSpace(userDataString))
            {
                // Data is replaced only when stored JSON exists; its UserId then selects the
                // account record to load.
                Data = JsonConvert.DeserializeObject<UserData>(userDataString);
                ResponseDto? cariResponse = await _MuhasebeService.GetCariById<ResponseDto>(Data.UserId);
                if (cariResponse != null && cariResponse.IsSuccess)
                {
                    // Result is turned back into a string and deserialized again as CariDto. If
                    // the call fails, Cari keeps its empty default.
                    Cari = JsonConvert.DeserializeObject<CariDto>(Convert.ToString(cariResponse.Result));
                }
            }
            // The overlay is turned off before the failure toast, so the alert is not hidden
            // behind the overlay.
            IsLoading = false;

            if (PaymentStatus == 1)
            {
                await Swal.FireAsync(new SweetAlertOptions
                {
                    Title = "Bilgi",
                    Text = $"Ödeme Başarısız !",
                    Icon = SweetAlertIcon.Info,
                    Toast = true,
                    ConfirmButtonColor = "#006633",
                    ConfirmButtonText = "Tamam"
                });
                // Re-renders after the toast has been awaited.
                StateHasChanged();
            }
        }

        /// <summary>
        /// Cancels the pending order subscription and, on success, reloads the subscription page.
        /// The overlay is shown first and StateHasChanged is called so it appears during the
        /// service call.
        /// </summary>
        private async Task OrderSubscriptionIptalEt()
        {
            IsLoading = true;
            StateHasChanged();

            if (!string.IsNullOrEmpty(OrderId))
            {
                // Convert.ToInt32 throws FormatException if OrderId is not numeric. The user's
                // access token goes along with the cancel request.
                var result = await _MuhasebeService.OrderSubscriptionIptalEt<ResponseDto>(Convert.ToInt32(OrderId), Data.AccessToken);
                if (result != null && result.IsSuccess)
                {
                    IsLoading = false;
                    // forceLoad true makes a full page load rather than an in-app route change.
                    _NavManager.NavigateTo("/NewSubscription", true);
                }
            }

            // Reached when there is no order id or the cancel call fails; it clears the overlay
            // again.
            IsLoading = false;
            StateHasChanged();
        }

        /// <summary>
        /// Looks up card details for the current card number through the PayTr service and stores
        /// the reply in BinResponse.
        /// </summary>
        private async Task CheckBin()
        {
            BinResponse = await _PayTrService.GetBIN(Kart.KartNo);
        }

        /// <summary>
        /// Accepts only 1 to 12 after integer parsing. For example, "07" gives 7 and is kept; "00"
        /// gives 0, "13" gives 13, and an empty value fails to parse, so all of these are rejected.
        /// A rejected value triggers a toast and clears the field.
        /// </summary>
        private async Task CheckAy()
        {
            if (!int.TryParse(Kart.SktAy, out var ay) || ay <= 0 || ay > 12)
            {
                await Swal.FireAsync(new SweetAlertOptions
                {
                    Title = "Bilgi",
                    Text = $"Hatalı Ay Girdiniz. Kontrol Edin.",
                    Icon = SweetAlertIcon.Info,
                    Toast = true,
                    ConfirmButtonColor = "#006633",
                    ConfirmButtonText = "Tamam"
                });
                // Clearing the field makes the Required-style rules on Kart, if any, block
                // submission until a valid month is typed again.
                Kart.SktAy = "";
                StateHasChanged();
            }
        }

        private async Task CheckYil()
        {
            // Accepts from the current UTC year up to ten years ahead, inclusive. With current
            // year Y, values Y through Y+10 pass; Y-1 and Y+11 are cleared after a toast.
            if (int.TryParse(Kart.SktYil, out var yil) && yil >= DateTime.UtcNow.Year && yil <= DateTime.UtcNow.AddYears(10).Year)
            {

            }
            else
            {
                await Swal.FireAsync(new SweetAlertOptions
                {
                    Title = "Bilgi",
                    Text = $"Hatalı Yıl Girdiniz. Kontrol Edin.",
                    Icon = SweetAlertIcon.Info,
                    Toast = true,
                    ConfirmButtonColor = "#006633",
                    ConfirmButtonText = "Tamam"
                });
                Kart.SktYil = "";
                StateHasChanged();
            }
        }

        /// <summary>
        /// Shows help text explaining that the CVV is the last three digits on the back of the
        /// card, or four digits on the front for American Express.
        /// </summary>
        private async Task CvvAciklama()
        {
            await Swal.FireAsync(new SweetAlertOptions
            {
                Title = "Bilgi",
                Text = $"Kartınızın arka yüzündeki son 3 rakamı yazınız. (American Express kartlar için ön yüzdeki 4 rakam)",
                Icon = SweetAlertIcon.Info,
                Toast = true,
                ConfirmButtonColor = "#006633",
                ConfirmButtonText = "Tamam"
            });
            StateHasChanged();
        }

        /// <summary>
        /// Runs only after data-annotation validation passes. It re-checks the expiry year, builds
        /// and signs the payment request, sends it, and reacts to the returned status.
        /// </summary>
        private async Task OdemeAl(EditContext context)
        {
            // Convert.ToInt32 returns 0 for a null year, so a missing year lands in this branch. A
            // non-numeric string throws instead. Only the year is compared here; the month is not
            // checked against today.
            if (Convert.ToInt32(Kart.SktYil) < DateTime.UtcNow.Year)
            {
                await Swal.FireAsync(new SweetAlertOptions
                {
                    Title = "Bilgi",
                    Text = $"Hatalı Yıl Girdiniz. Kontrol Edin.",
                    Icon = SweetAlertIcon.Info,
                    Toast = true,
                    ConfirmButtonColor = "#006633",
                    ConfirmButtonText = "Tamam"
                });
                Kart.SktYil = "";
                StateHasChanged();
            }
            else if (Convert.ToInt32(Kart.SktYil) < DateTime.UtcNow.Year)
            {
                await Swal.FireAsync(new SweetAlertOptions
                {
                    Title = "Bilgi",
                    Text = $"Hatalı Yıl Girdiniz. Kontrol Edin.",
                    Icon = SweetAlertIcon.Info,
                    Toast = true,
                    ConfirmButtonColor = "#006633",
                    ConfirmButtonText = "Tamam"
                });
                Kart.SktYil = "";
                StateHasChanged();
            }
            else
            {
                // The spinner and overlay are shown before the slow steps start: the IP lookup and
                // the payment call.
                _spinnerClass = "spinner-border spinner-border-sm";
                IsLoading = true;
                StateHasChanged();
                // The device IP is sent as user_ip and is also part of the signed string.
                IpAddress = await ConnectivityHelper.GetIPAddress();

                Request.merchant_id = 0;
                Request.merchant_salt = "YOUR_MERCHANT_SALT";
                Request.merchant_key = "YOUR_MERCHANT_KEY";
                Request.currency = "TL";
                Request.debug_on = 1;
                Request.email = Cari.CariEmail;
                Request.installment_count = 0;
                Request.merchant_fail_url = "https://shop.example";
                // The stored order id identifies this payment to the gateway and is part of the
                // token.
                Request.merchant_oid = OrderId;
                Request.merchant_ok_url = "https://shop.example";
                Request.payment_type = "card";
                Request.user_name = $"{Cari.Ad} {Cari.Soyad}";
                Request.user_address = Cari.CariAdres + " " + Cari.CariIlce + " " + Cari.CariIl;
                Request.user_ip = IpAddress;
                // The phone field is filled from the user's UserName.
                Request.user_phone = Data.UserName;

                Request.payment_amount = Convert.ToDouble(ToplamTutar);

                // non_3d = 1 and sync_mode = 1 ask for a direct charge whose final status comes
                // back in the same response, which the status branches below read.
                Request.non_3d = 1;
                Request.test_mode = 0;
                Request.sync_mode = 1;

                Request.cc_owner = Kart.KartSahibi;
                Request.card_number = Kart.KartNo;
                Request.expiry_month = Kart.SktAy;
                Request.expiry_year = Kart.SktYil;
                Request.cvv = Kart.CVV;

                // The concatenation order fixes the signed string, so reordering or adding fields
                // changes the token. Each value is turned into text by default conversion, so
                // payment_amount appears as the double's ToString output, for example "150.5".
                string hashStr = Request.merchant_id + Request.user_ip + Request.merchant_oid + Request.email + Request.payment_amount + Request.payment_type +
                    Request.installment_count + Request.currency + Request.test_mode + Request.non_3d + Request.merchant_salt;

                // The merchant key is the HMAC key and the salt is the last part of the message.
                // The Base64 of the 32-byte digest becomes paytr_token.
                using var hmac = new HMACSHA256(Encoding.UTF8.GetBytes(Request.merchant_key));
                var hashBytes = hmac.ComputeHash(Encoding.UTF8.GetBytes(hashStr));

                Request.paytr_token = Convert.ToBase64String(hashBytes);

                // The basket string is read ready-encoded from storage and passed through
                // unchanged.
                string encodedUserBasket = await SecureStorage.GetAsync("UserBasket");
                if (!string.IsNullOrWhiteSpace(encodedUserBasket))
                {
                    Request.user_basket = encodedUserBasket;
                }

                SyncMode_Response? paymentResult = null;
                try
                {
                    // Any exception from the gateway call is logged to App Center Crashes and
                    // leaves paymentResult null. Execution then skips the status handling and only
                    // resets the spinner and overlay.
                    paymentResult = await _PayTrService.MakePaymentWithDirectApi(Request);
                }
                catch (Exception ex)
                {
                    Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                }
                if (paymentResult != null)
                {
                    // On "failed", the gateway's own msg text is shown in an error toast and the
                    // form stays filled so the user can retry.
                    if (paymentResult.status == "failed")
                    {
                        _spinnerClass = "";
                        StateHasChanged();
                        IsLoading = false;
                        StateHasChanged();
                        await Swal.FireAsync(new SweetAlertOptions
                        {
                            Title = "Ödeme Başarısız !",
                            Text = paymentResult.msg,
                            Icon = SweetAlertIcon.Error,
                            Toast = true,
                            ConfirmButtonColor = "#006633",
                            ConfirmButtonText = "Devam"
                        });
                        StateHasChanged();
                    }
                    else if (paymentResult.status == "wait_callback")
                    {
                        _spinnerClass = "";
                        StateHasChanged();
                        IsLoading = false;
                        StateHasChanged();
                        await Swal.FireAsync(new SweetAlertOptions
                        {
                            Title = "Bilgi",
                            Text = "Ödeme Kontrol Ediliyor, Bildirimi Bekleyin.",
                            Icon = SweetAlertIcon.Info,
                            Toast = true,
                            ConfirmButtonColor = "#006633",
                            ConfirmButtonText = "Devam"
                        });
                        StateHasChanged();
                    }
                    else if (paymentResult.status == "success")
                    {
                        _spinnerClass = "";
                        StateHasChanged();
                        IsLoading = false;
                        StateHasChanged();
                        await Swal.FireAsync(new SweetAlertOptions
                        {
                            Title = "Ödeme Başarılı",
                            Text = "Teşekkürler ! Ödemeniz Alındı. ",
                            Icon = SweetAlertIcon.Info,
                            Toast = true,
                            ConfirmButtonColor = "#006633",
                            ConfirmButtonText = "Devam"
                        });
                        StateHasChanged();
                        _NavManager.NavigateTo("/Anasayfa", true);
                    }
                }

                // Runs after every path through this branch, including a null result, so the
                // spinner and overlay never stay on after the request ends.
                _spinnerClass = "";
                IsLoading = false;
                StateHasChanged();
            }
        }
    }
}
