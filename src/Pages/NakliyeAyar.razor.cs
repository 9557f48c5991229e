/*
 * Builds a page where a logged-in user switches a service on or off for their Magaza record. While
 * the service is on, the user picks a start city, up to three intermediate cities and an end city,
 * then saves them. On initialisation it reads the user from UserDataHelper, loads the Magaza
 * through IMagazaService and the city list through IPttService, and turns the activation timestamp
 * into a remaining-time percentage over a 48-hour window for a circular dial. The route editor
 * renders only when the switch is on and Magazam is set, and a full-screen overlay covers the page
 * while IsLoading is true. Turning the switch off clears the route and saves at once; turning it
 * on only reveals the editor, and MagazaGuncelle validates the choices before saving the whole
 * Magaza through UpsertMagaza with the user's access token.
 */
using CurrieTechnologies.Razor.SweetAlert2;
using GardaNor.DAL.Dto.Responses;
using GardaNor.DAL.Models;
using Gardanor.Mobile.Helpers;
using Gardanor.Mobile.Services.IServices;
using Microsoft.AppCenter.Crashes;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Newtonsoft.Json;
using Syncfusion.Blazor;
using Syncfusion.Blazor.Buttons;
using Syncfusion.Blazor.DropDowns;
using Syncfusion.Blazor.ProgressBar;
using System.Linq.Expressions;

namespace Gardanor.Mobile.Pages
{
    /// <summary>
    /// Reachable at /NakliyeAyar; all state lives in the component's own properties and is reloaded
    /// in OnInitializedAsync.
    /// </summary>
    [Route("/NakliyeAyar")]
    public class NakliyeAyar : ComponentBase
    {
        /// <summary>
        /// Emits the page markup in a fixed order; each sequence number is tied to one position in
        /// this method, which lets the renderer diff the conditional block in and out without
        /// disturbing the elements around it.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            __builder.OpenElement(0, "section");
            __builder.AddAttribute(1, "class", "d-flex flex-column position-relative py-4 py-xl-5");
            __builder.OpenElement(2, "div");
            __builder.AddAttribute(3, "class", "container");
            __builder.OpenElement(4, "div");
            __builder.AddAttribute(5, "class", "row d-flex justify-content-center");
            __builder.OpenElement(6, "div");
            __builder.AddAttribute(7, "class", "col-12");
            __builder.OpenElement(8, "div");
            __builder.AddAttribute(9, "class", "card");
            __builder.AddAttribute(10, "style", "background-color:#4D968B");
            __builder.OpenElement(11, "div");
            __builder.AddAttribute(12, "class", "card-body d-flex flex-column");
            __builder.AddMarkupContent(13, "<span class=\" text-white  text-center\"><strong>Nakliye Servis Ayarları</strong></span>\r\n\r\n                        ");
            __builder.OpenElement(14, "div");
            __builder.AddAttribute(15, "class", "row mt-2");
            __builder.AddMarkupContent(16, "<div class=\"col-8 text-start text-warning\">\r\n                                Hizmet Durum\r\n                            </div>\r\n                            ");
            __builder.OpenElement(17, "div");
            __builder.AddAttribute(18, "class", "col-4 text-end ");
            // Switch bound two ways to IsTasimaServisAktif: CheckedChanged writes the new value
            // back, and ValueChange also runs ChangeServisDurum, which clears and saves the route
            // when the switch goes off.
            __builder.OpenComponent<SfSwitch<bool>>(19);
            __builder.AddComponentParameter(20, "OffLabel", "Kapalı");
            __builder.AddComponentParameter(21, "OnLabel", "Açık");
            __builder.AddComponentParameter(22, "ValueChange", EventCallback.Factory.Create<ChangeEventArgs<bool>>(this, ChangeServisDurum));
            __builder.AddComponentParameter(23, "CssClass", "custom-iOS");
            __builder.AddComponentParameter(24, "Checked", IsTasimaServisAktif);
            __builder.AddComponentParameter(25, "CheckedChanged", EventCallback.Factory.Create<bool>(this, __value => IsTasimaServisAktif = __value));
            __builder.AddComponentParameter(26, "CheckedExpression", (Expression<Func<bool>>)(() => IsTasimaServisAktif));
            __builder.CloseComponent();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(27, "\r\n\r\n                        <hr>\r\n                        ");
            __builder.OpenElement(28, "div");
            __builder.AddAttribute(29, "class", "row  px-2 py-1 mb-3 text-center");
            // The route editor and dial exist only while the switch is on and a Magaza is present;
            // when this is false, sequence numbers 30 to 102 are skipped entirely.
            if (IsTasimaServisAktif && Magazam != null)
            {
                __builder.OpenElement(30, "div");
                __builder.AddAttribute(31, "class", "text-center");
                __builder.AddMarkupContent(32, "<span class=\" text-white \">Kalan Süre</span>\r\n                                        ");
                // Dial sweeps from 240 to 120 degrees over a 0 to 100 range, with ProgressValue as
                // both its value and the number printed in its centre annotation.
                __builder.OpenComponent<SfProgressBar>(33);
                __builder.AddComponentParameter(34, "Type", ProgressType.Circular);
                __builder.AddComponentParameter(35, "ProgressColor", "Yellow");
                __builder.AddComponentParameter(36, "StartAngle", 240);
                __builder.AddComponentParameter(37, "EndAngle", 120);
                __builder.AddComponentParameter(38, "Width", "125px");
                __builder.AddComponentParameter(39, "Height", "125px");
                __builder.AddComponentParameter(40, "Value", (double)ProgressValue);
                __builder.AddComponentParameter(41, "TrackThickness", 10d);
                __builder.AddComponentParameter(42, "ProgressThickness", 10d);
                __builder.AddComponentParameter(43, "CornerRadius", CornerType.Round);
                __builder.AddComponentParameter(44, "Minimum", 0d);
                __builder.AddComponentParameter(45, "Maximum", 100d);
                __builder.AddComponentParameter(46, "Theme", Theme.Bootstrap5);
                // ChildContent nests an animation lasting 2000 ms and an annotation template, each
                // a RenderFragment that builds its own subtree.
                __builder.AddAttribute(47, "ChildContent", (RenderFragment)((__builder2) => {
                    __builder2.OpenComponent<ProgressBarAnimation>(48);
                    __builder2.AddComponentParameter(49, "Enable", true);
                    __builder2.AddComponentParameter(50, "Duration", 2000);
                    __builder2.AddComponentParameter(51, "Delay", 0);
                    __builder2.CloseComponent();
                    __builder2.AddMarkupContent(52, "\r\n                                            ");
                    __builder2.OpenComponent<ProgressBarAnnotations>(53);
                    __builder2.AddAttribute(54, "ChildContent", (RenderFragment)((__builder3) => {
                        __builder3.OpenComponent<ProgressBarAnnotation>(55);
                        __builder3.AddAttribute(56, "ContentTemplate", (RenderFragment)((__builder4) => {
                            __builder4.OpenElement(57, "div");
                            __builder4.AddAttribute(58, "style", "font-size:24px;font-weight:bold;color:#FFF;");
                            __builder4.OpenElement(59, "span");
                            __builder4.AddContent(60, " % ");
                            __builder4.AddContent(61, ProgressValue);
                            __builder4.CloseElement();
                            __builder4.CloseElement();
                        }
                        ));
                        __builder3.CloseComponent();
                    }
                    ));
                    __builder2.CloseComponent();
                }
                ));
                // ProgressDial is assigned only while this block is rendered, so it holds no reference
                // while the service is off.
                __builder.AddComponentReferenceCapture(62, (__value) => {
                    ProgressDial = (SfProgressBar)__value;
                }
                );
                __builder.CloseComponent();
                __builder.CloseElement();
                __builder.AddMarkupContent(63, "\r\n                                    ");
                __builder.OpenElement(64, "div");
                __builder.AddAttribute(65, "class", "row mb-3");
                __builder.AddMarkupContent(66, "<span class=\" text-white \">Nereden?</span>\r\n                                        ");
                // Start city picker; its DataSource is Iller, which stays null if the city request
                // failed, and its value writes straight into Magazam.KalkisSehir without saving.
                __builder.OpenComponent<SfDropDownList<string, string>>(67);
                __builder.AddComponentParameter(68, "PopupHeight", "230px");
                __builder.AddComponentParameter(69, "Placeholder", "Kalkış Şehir");
                __builder.AddComponentParameter(70, "DataSource", Iller);
                __builder.AddComponentParameter(71, "Value", Magazam.KalkisSehir);
                __builder.AddComponentParameter(72, "ValueChanged", EventCallback.Factory.Create<string>(this, __value => Magazam.KalkisSehir = __value));
                __builder.AddComponentParameter(73, "ValueExpression", (Expression<Func<string>>)(() => Magazam.KalkisSehir));
                __builder.CloseComponent();
                __builder.CloseElement();
                __builder.AddMarkupContent(74, "\r\n                                    ");
                __builder.OpenElement(75, "div");
                __builder.AddAttribute(76, "class", "row mb-3");
                __builder.AddMarkupContent(77, "<span class=\" text-white \">Uğrayacağınız Şehirler (Varsa)</span>\r\n                                        ");
                // The intermediate-city multi-select is built through TypeInference so its generic
                // arguments can be given explicitly; its value is the single string
                // Magazam.AraSehirler, which MagazaGuncelle treats as comma-separated.
                TypeInference.CreateSfMultiSelect<string, string>(__builder, 78, 79, VisualMode.CheckBox, 80, "Ara Durak Şehirler", 81, Iller, 82, Magazam.AraSehirler, 83, EventCallback.Factory.Create<string>(this, __value => Magazam.AraSehirler = __value), 84, () => Magazam.AraSehirler);
                __builder.CloseElement();
                __builder.AddMarkupContent(85, "\r\n                                    ");
                __builder.OpenElement(86, "div");
                __builder.AddAttribute(87, "class", "row mb-3");
                __builder.AddMarkupContent(88, "<span class=\" text-white \">Nereye?</span>\r\n                                        ");
                __builder.OpenComponent<SfDropDownList<string, string>>(89);
                __builder.AddComponentParameter(90, "PopupHeight", "230px");
                __builder.AddComponentParameter(91, "Placeholder", "Varış Şehir");
                __builder.AddComponentParameter(92, "DataSource", Iller);
                __builder.AddComponentParameter(93, "Value", Magazam.VarisSehir);
                __builder.AddComponentParameter(94, "ValueChanged", EventCallback.Factory.Create<string>(this, __value => Magazam.VarisSehir = __value));
                __builder.AddComponentParameter(95, "ValueExpression", (Expression<Func<string>>)(() => Magazam.VarisSehir));
                __builder.CloseComponent();
                __builder.CloseElement();
                __builder.AddMarkupContent(96, "\r\n                                    ");
                __builder.OpenElement(97, "div");
                __builder.AddAttribute(98, "class", "row mb-3 text-center align-center");
                __builder.OpenElement(99, "button");
                // Save button; MagazaGuncelle checks the three city fields before anything is
                // sent.
                __builder.AddAttribute(100, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, MagazaGuncelle));
                __builder.AddAttribute(101, "class", "btn btn-success mt-2 d-block w-100 ");
                __builder.AddMarkupContent(102, "\r\n                                            Kaydet\r\n                                        ");
                __builder.CloseElement();
                __builder.CloseElement();
            }
                // These seven closes end, innermost first, the row div, card body, card, column,
                // row, container and section opened at the top, and they run whether or not the
                // conditional block rendered.
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.AddMarkupContent(103, "\r\n\r\n\r\n");
                __builder.OpenElement(104, "div");
                __builder.AddAttribute(105, "class", "loading-overlay");
                // The overlay is always in the tree and only toggled through its inline display
                // value, so showing it needs IsLoading set plus a render; the very high z-index
                // keeps it above the rest of the page.
                __builder.AddAttribute(106, "style", "display: " + (IsLoading ? "flex" : "none") + "; z-index: 10000000;");
                __builder.AddMarkupContent(107, "<lottie-player src=\"/assets/gardanor_transparent.json\" background=\"Transparent\" speed=\"1\" style=\"width: 300px; height: 300px\" direction=\"1\" mode=\"normal\" loop autoplay></lottie-player>");
                __builder.CloseElement();
                __builder.AddMarkupContent(108, "\r\n\r\n\r\n\r\n\r\n");
                // Style block for radio colour variants and for the custom-iOS class applied to
                // the switch above.
                __builder.AddMarkupContent(109, "<style>\r\n    .e-radio-wrapper.e-success .e-radio:checked + label::after { /* csslint allow: adjoining-classes */\r\n        background-color: #689f38;\r\n        color: #689f38;\r\n    }\r\n\r\n    .e-radio-wrapper.e-success .e-radio:checked:focus + label::after,\r\n    .e-radio-wrapper.e-success .e-radio:checked + label:hover::after { /* csslint allow: adjoining-classes */\r\n        background-color: #449d44;\r\n    }\r\n\r\n    .e-radio-wrapper.e-success .e-radio:checked + ::before {\r\n        border-color: #689f38;\r\n        background-color: #fff;\r\n    }\r\n\r\n    .e-radio-wrapper.e-success .e-radio:checked:focus + ::before,\r\n    .e-radio-wrapper.e-success .e-radio:checked + label:hover::before { /* csslint allow: adjoining-classes */\r\n        border-color: #449d44;\r\n    }\r\n\r\n    .e-radio-wrapper.e-success .e-radio + label:hover::before {\r\n        border-color: #b1afaf;\r\n    }\r\n\r\n    .e-radio-wrapper.e-info .e-radio:checked + label::after { /* csslint allow: adjoining-classes */\r\n        background-color: #2196f3;\r\n        color: #2196f3;\r\n    }\r\n\r\n    .e-radio-wrapper.e-info .e-radio:checked:focus + label::after,\r\n    .e-radio-wrapper.e-info .e-radio:checked + label:hover::after { /* csslint allow: adjoining-classes */\r\n        background-color: #0b7dda;\r\n    }\r\n\r\n    .e-radio-wrapper.e-info .e-radio:checked + label::before {\r\n        border-color: #2196f3;\r\n        background-color: #fff;\r\n    }\r\n\r\n    .e-radio-wrapper.e-info .e-radio:checked:focus + label::before,\r\n    .e-radio-wrapper.e-info .e-radio:checked + label:hover::before {\r\n        border-color: #0b7dda;\r\n    }\r\n\r\n    .e-radio-wrapper.e-info .e-radio + label:hover::before {\r\n        border-color: #b1afaf;\r\n    }\r\n\r\n    .e-radio-wrapper.e-warning .e-radio:checked + label::after { /* csslint allow: adjoining-classes */\r\n        background-color: #ef6c00;\r\n        color: #ef6c00;\r\n    }\r\n\r\n    .e-radio-wrapper.e-warning .e-radio:checked:focus + label::after,\r\n    .e-radio-wrapper.e-warning .e-radio:checked + label:hover::after { /* csslint allow: adjoining-classes */\r\n        background-color: #cc5c00;\r\n    }\r\n\r\n    .e-radio-wrapper.e-warning .e-radio:checked + label::before {\r\n        border-color: #ef6c00;\r\n        background-color: #fff;\r\n    }\r\n\r\n    .e-radio-wrapper.e-warning .e-radio:checked:focus + label::before,\r\n    .e-radio-wrapper.e-warning .e-radio:checked + label:hover::before {\r\n        border-color: #cc5c00;\r\n    }\r\n\r\n    .e-radio-wrapper.e-warning .e-radio + label:hover::before {\r\n        border-color: #b1afaf;\r\n    }\r\n\r\n    .e-radio-wrapper.e-danger .e-radio:checked + label::after { /* csslint allow: adjoining-classes */\r\n        background-color: #d84315;\r\n        color: #d84315;\r\n    }\r\n\r\n    .e-radio-wrapper.e-danger .e-radio:checked:focus + label::after,\r\n    .e-radio-wrapper.e-danger .e-radio:checked + label:hover::after { /* csslint allow: adjoining-classes */\r\n        background-color: #ba330a;\r\n    }\r\n\r\n    .e-radio-wrapper.e-danger .e-radio:checked + label::before {\r\n        border-color: #d84315;\r\n        background-color: #fff;\r\n    }\r\n\r\n    .e-radio-wrapper.e-danger .e-radio:checked:focus + label::before,\r\n    .e-radio-wrapper.e-danger .e-radio:checked + label:hover::before {\r\n        border-color: #ba330a;\r\n    }\r\n\r\n    .e-radio-wrapper.e-danger .e-radio + label:hover::before {\r\n        border-color: #b1afaf;\r\n    }\r\n\r\n    /* iOS Switch */\r\n    .e-switch-wrapper.custom-iOS .e-switch-inner.e-switch-active,\r\n    .e-switch-wrapper.custom-iOS:hover .e-switch-inner.e-switch-active .e-switch-on {\r\n        background-color: #66FF00;\r\n        border-color: #FFF;\r\n        margin-right: 40px;\r\n    }\r\n\r\n    .e-switch-wrapper.custom-iOS {\r\n        width: 85px;\r\n        height: 30px;\r\n    }\r\n\r\n        .e-switch-wrapper.custom-iOS .e-switch-handle {\r\n            width: 30px;\r\n            height: 30px;\r\n            background-color: #336600;\r\n        }\r\n\r\n            .e-switch-wrapper.custom-iOS .e-switch-handle.e-switch-active {\r\n                margin-left: -28px;\r\n                background-color: #66FF00;\r\n            }\r\n\r\n    .e-switch-inner {\r\n        background-color: #66FF00;\r\n        border-color: #FFF;\r\n    }\r\n\r\n</style>");
        }

    public SfProgressBar ProgressDial;

    private bool IsLoggedIn { get; set; }
    private bool IsLoading { get; set; }

    /// <summary>
    /// Mirrors Magazam.IsTasimaAktif after load and decides whether the route editor is rendered.
    /// </summary>
    private bool IsTasimaServisAktif { get; set; }

    /// <summary>
    /// City names shown in all three pickers; filled only when both the Magaza request and the city
    /// request succeed.
    /// </summary>
    private List<string> Iller { get; set; }
    
    [Inject]
    IPttService _PttService { get; set; }
    
    [Inject]
    IMagazaService _MagazaService { get; set; }

    [Inject]
    SweetAlertService Swal { get; set; }

    /// <summary>
    /// Remaining share of the 48-hour window in percent, shown on the dial; set to 100 when the
    /// switch is turned on.
    /// </summary>
    public int ProgressValue { get; set; }


    private UserData userData { get; set; } = new();

    /// <summary>
    /// Starts as an empty Magaza so the bindings have an object before loading finishes; replaced
    /// by the deserialised record on a successful response.
    /// </summary>
    private Magaza Magazam { get; set; } = new Magaza();

    /// <summary>
    /// Loads the user, their Magaza and the city list, and computes the dial value. IsLoading is
    /// cleared at the end on both paths; on the exception path the error is first reported to App
    /// Center Crashes.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        try
        {

            // Set before the first await so the overlay is visible during the render Blazor
            // performs while the requests are pending.
            IsLoading = true;

            userData = UserDataHelper.Check();

            if (userData != null)
            {
                IsLoggedIn = true;
            }

            // The Magaza is looked up by the user's id; its Result is turned into text with
            // Convert.ToString and then parsed as JSON into a Magaza.
            var magazaResponse = await _MagazaService.GetMagazaByUser<ResponseDto>(userData.UserId);

            if (magazaResponse != null && magazaResponse.IsSuccess)
            {
                Magazam = JsonConvert.DeserializeObject<Magaza>(Convert.ToString(magazaResponse.Result));

                // An Id of 0 leaves the switch off and the dial unset, but the city list is still
                // fetched below.
                if (Magazam.Id != 0)
                {
                    IsTasimaServisAktif = Magazam.IsTasimaAktif ?? false;

                    if (IsTasimaServisAktif)
                    {
                        // The current time is taken as UTC plus three hours, so the stored
                        // activation timestamp must use that same offset for the difference to
                        // match; a null timestamp becomes DateTime.MinValue.
                        TimeSpan elapsed = DateTime.UtcNow.AddHours(3) - Magazam.TasimaAktivasyonTarih.GetValueOrDefault();
                        // This span is always exactly 48 hours, since the activation time is added
                        // and then subtracted again.
                        TimeSpan listingWindow = Magazam.TasimaAktivasyonTarih.GetValueOrDefault().AddHours(48) - Magazam.TasimaAktivasyonTarih.GetValueOrDefault();
                        // Dividing one TimeSpan by another yields a double ratio; 12 hours elapsed
                        // gives 0.25, so value is 25.
                        double value = (elapsed / listingWindow) * 100;
                        // Rounds half to even before inverting: 6 hours elapsed gives 12.5, which
                        // rounds to 12, so the dial shows 88; 12 hours elapsed gives 75.
                        ProgressValue = 100 - (int)Math.Round(value,0,MidpointRounding.ToEven);
                    }
                }

                var resultIller = await _PttService.GetIller<ResponseDto>();

                if (resultIller != null && resultIller.IsSuccess)
                {
                    // Iller is assigned only here, so a failed city request leaves it null and the
                    // pickers empty.
                    Iller = JsonConvert.DeserializeObject<List<string>>(Convert.ToString(resultIller.Result));
                }

            }

            // Clearing the flag and then calling StateHasChanged hides the overlay and renders the
            // loaded state in one pass.
            IsLoading = false;

            StateHasChanged();

        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);

            IsLoading = false;

            StateHasChanged();
        }


    }

    /// <summary>
    /// Handles the switch's ValueChange. Turning on only updates local state and resets the dial;
    /// nothing is saved until the Save button is pressed. Turning off blanks the route and the
    /// activation timestamp on Magazam and saves the record immediately, with a toast shown only
    /// when the save succeeds.
    /// </summary>
    private async Task ChangeServisDurum(ChangeEventArgs<bool> args)
    {
        IsTasimaServisAktif = args.Checked;
        // Keeps the Magaza in step with the switch so that the next UpsertMagaza, here or in
        // MagazaGuncelle, sends the new state.
        Magazam.IsTasimaAktif = args.Checked;

        if (args.Checked)
        {
            // A newly enabled service shows a full dial until the page is loaded again and the
            // value is recomputed from the stored timestamp.
            ProgressValue = 100;
        }
        else
        {
            // Empty strings rather than null are stored for the cities, and the activation
            // timestamp is nulled, so a later load starts with a blank route.
            Magazam.AraSehirler = "";
            Magazam.KalkisSehir = "";
            Magazam.VarisSehir = "";
            Magazam.TasimaAktivasyonTarih = null;

            // Sends the whole Magaza with the user's access token; no overlay is shown during this
            // call.
            var magazaResponse = await _MagazaService.UpsertMagaza<ResponseDto>(Magazam, userData.AccessToken);

            if (magazaResponse != null && magazaResponse.IsSuccess)
            {
                var alert = await Swal.FireAsync(new SweetAlertOptions
                {
                    Title = "Hizmet Kapatıldı !",
                    Text = "Nakliye bilgileri sıfırlandı.",
                    Icon = SweetAlertIcon.Success,
                    Toast = true,
                    ConfirmButtonColor = "#006633",
                    ConfirmButtonText = "Tamam"
                });
            }
        }
    }


    /// <summary>
    /// Saves the route only after four checks pass in order: both end cities set, neither end city
    /// among the intermediates, end cities different, and at most three intermediates. Each failing
    /// check shows an error toast and returns without saving. After the checks pass, the overlay is
    /// shown and UpsertMagaza is called; exceptions are reported to Crashes and the overlay is
    /// cleared.
    /// </summary>
    private async Task MagazaGuncelle()
    {
        try
        {
            // Whitespace-only picks count as missing, so the later checks can rely on both end
            // cities being non-empty.
            if (string.IsNullOrWhiteSpace(Magazam.KalkisSehir) || string.IsNullOrWhiteSpace(Magazam.VarisSehir))
            {
                var alert = await Swal.FireAsync(new SweetAlertOptions
                {
                    Title = "Hata !",
                    Text = "Varış ve Kalkış Şehir Seçmelisiniz.",
                    Icon = SweetAlertIcon.Error,
                    Toast = true,
                    ConfirmButtonColor = "#006633",
                    ConfirmButtonText = "Tamam"
                });

                StateHasChanged();

                return;
            }

            // AraSehirler is one string, so this is a substring search within it; the check is
            // skipped when AraSehirler is null or empty.
            if (!string.IsNullOrEmpty(Magazam.AraSehirler) && (Magazam.AraSehirler.Contains(Magazam.VarisSehir) || Magazam.AraSehirler.Contains(Magazam.KalkisSehir)))
            {
                var alert = await Swal.FireAsync(new SweetAlertOptions
                {
                    Title = "Hata !",
                    Text = "Kalkış veya Varış Noktasını ara durak olarak seçemezsiniz.",
                    Icon = SweetAlertIcon.Error,
                    Toast = true,
                    ConfirmButtonColor = "#006633",
                    ConfirmButtonText = "Tamam"
                });

                StateHasChanged();

                return;
            }

            // Uses ordinal string equality; the blank check above has already ensured both values
            // are set.
            if (Magazam.VarisSehir == Magazam.KalkisSehir)
            {
                var alert = await Swal.FireAsync(new SweetAlertOptions
                {
                    Title = "Hata !",
                    Text = "Kalkış veya Varış Noktası Aynı Şehir Olamaz.",
                    Icon = SweetAlertIcon.Error,
                    Toast = true,
                    ConfirmButtonColor = "#006633",
                    ConfirmButtonText = "Tamam"
                });

                StateHasChanged();

                return;
            }

            // Turning null into an empty string lets the Split below run; an empty string splits
            // into one empty entry, which counts as 1 and passes.
            if (string.IsNullOrEmpty(Magazam.AraSehirler))
            {
                Magazam.AraSehirler= "";
            }

            // Counts comma-separated entries with whitespace trimmed: "A, B, C" gives 3 and is
            // allowed, while "A, B, C, D" gives 4 and is rejected.
            if (Magazam.AraSehirler.Split(",", StringSplitOptions.TrimEntries).Count()>3)
            {
                var alert = await Swal.FireAsync(new SweetAlertOptions
                {
                    Title = "Hata !",
                    Text = "Varış noktanızdan başka en fazla 3 ara şehir seçebilirsiniz.",
                    Icon = SweetAlertIcon.Error,
                    Toast = true,
                    ConfirmButtonColor = "#006633",
                    ConfirmButtonText = "Tamam"
                });

                StateHasChanged();

                return;
            }

            // Set only once validation passes, so none of the error toasts above leaves the
            // overlay visible.
            IsLoading = true;

            // The same call as in ChangeServisDurum, now carrying the chosen cities and
            // IsTasimaAktif true.
            var magazaResponse = await _MagazaService.UpsertMagaza<ResponseDto>(Magazam, userData.AccessToken);

            if (magazaResponse != null && magazaResponse.IsSuccess)
            {

                // Confirms the switch state on success, keeping the editor and dial rendered.
                IsTasimaServisAktif = true;

                IsLoading = false;

                // Renders before the toast is awaited so the overlay disappears while the toast is
                // open; the second StateHasChanged renders again once the toast's task completes.
                StateHasChanged();

                var alert = await Swal.FireAsync(new SweetAlertOptions
                {
                    Title = "İşlem Başarılı !",
                    Text = " Bu ilan 48 saat süre ile geçerli kalacaktır.",
                    Icon = SweetAlertIcon.Success,
                    Toast = true,
                    ConfirmButtonColor = "#006633",
                    ConfirmButtonText = "Tamam"
                });

                StateHasChanged();
            }
            else
            {
                // A failed save turns the switch off, which hides the route fields on the next
                // render, and clears the overlay.
                IsTasimaServisAktif = false;
                IsLoading = false;
            }
        }
        catch (Exception ex)
        {
            // Clears the overlay set before the save so an exception from UpsertMagaza does not
            // leave the page blocked.
            IsLoading = false;
            Crashes.TrackError(ex);

            StateHasChanged();
        }
    }
    }
}
namespace Gardanor.Mobile.Pages
{
    /// <summary>
    /// Helper that opens a component whose generic arguments are passed explicitly as type
    /// parameters rather than inferred from markup.
    /// </summary>
    internal static class TypeInference
    {
        /// <summary>
        /// Each parameter arrives paired with the sequence number the caller reserved for it, so
        /// the emitted frames keep the positions the page uses for this component, 78 to 84.
        /// </summary>
        public static void CreateSfMultiSelect<TValue, TItem>(RenderTreeBuilder __builder, int sequence, int modeSequence, VisualMode mode, int placeholderSequence, string placeholder, int dataSourceSequence, IEnumerable<TItem> dataSource, int valueSequence, string value, int valueChangedSequence, EventCallback<string> valueChanged, int valueExpressionSequence, Expression<Func<string>> valueExpression)
        {
            // TValue and TItem are forwarded unchanged, while the value, its change callback and
            // its expression are always string-typed whatever TValue is.
            __builder.OpenComponent<SfMultiSelect<TValue, TItem>>(sequence);
            __builder.AddComponentParameter(modeSequence, "Mode", mode);
            __builder.AddComponentParameter(placeholderSequence, "Placeholder", placeholder);
            __builder.AddComponentParameter(dataSourceSequence, "DataSource", dataSource);
            __builder.AddComponentParameter(valueSequence, "Value", value);
            __builder.AddComponentParameter(valueChangedSequence, "ValueChanged", valueChanged);
            __builder.AddComponentParameter(valueExpressionSequence, "ValueExpression", valueExpression);
            __builder.CloseComponent();
        }
    }
}
