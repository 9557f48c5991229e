using CurrieTechnologies.Razor.SweetAlert2;
using GardaNor.DAL;
using GardaNor.DAL.Dto.Requests;
using GardaNor.DAL.Dto.Responses;
using GardaNor.DAL.Models;
using Gardanor.Mobile.Helpers;
using Gardanor.Mobile.Services.IServices;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AppCenter.Crashes;
using Microsoft.IdentityModel.Tokens;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.ApplicationModel.Communication;

using Microsoft.Maui.Storage;
using Newtonsoft.Json;
using Syncfusion.Blazor.Inputs;
using System.Collections.Generic;
using System.IdentityModel.Tokens.Jwt;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System;


namespace Gardanor.Mobile.Pages
{
    /// <summary>
    /// The component writes against RenderTreeBuilder directly. Sequence numbers sit in separate
    /// ranges per method: 0–6, 108–127 and 251–258 here, 7–64 in RenderNakliyeArama, 65–107 in
    /// RenderKonumArama and 128–250 in RenderSaticiKart. A new frame needs an unused literal so
    /// Blazor's diff keeps matching frames between renders.
    /// </summary>
    [Route("/SaticiListele")]
    public class SaticiListele : ComponentBase

    {
        /// <summary>
        /// Category id from the query string. A value of 0, which is also the value when the key is
        /// absent, skips the category-name lookup. The values 6, 16 and 26 enable the city-pair
        /// option through IsNakliyeKategori. It is also sent as KategoriId in both the radius
        /// search and the keyword search.
        /// </summary>
        [Parameter]
        [SupplyParameterFromQuery(Name = "Id")]
        public int Id { get; set; }

        /// <summary>
        /// Only the value 1 matters: OnInitializedAsync then opens the city-pair form and stores
        /// IsNakliyeStr. Any other value makes OnInitializedAsync set IsNakliyeAra to false and
        /// remove IsNakliyeStr, even when restored history had set it. GetLastHistorySearch and
        /// ChangeToLocation write 0 back to it.
        /// </summary>
        [Parameter]
        [SupplyParameterFromQuery(Name = "IsNakliye")]
        public int IsNakliye { get; set; }

        [Inject]
        private IMagazaService _MagazaService { get; set; }

        [Inject]
        private IPttService _PttService { get; set; }

        [Inject]
        private NavigationManager _NavManager { get; set; }

        [Inject]
        private IUserActivityService _UserActivityService { get; set; }

        [Inject]
        private IKategoriService _KategoriService { get; set; }

        [Inject]
        private SweetAlertService Swal { get; set; }

        /// <summary>
        /// The location is read afresh in OnInitializedAsync and on every radius search; only
        /// OnInitializedAsync looks at its Error.
        /// </summary>
        [Inject]
        private ILocationProvider _locationProvider { get; set; }

        /// <summary>
        /// This is a second injection of IKategoriService beside _KategoriService; the category
        /// lookup by Id uses the other one, and both provider searches use this one.
        /// </summary>
        [Inject]
        private IKategoriService _kategoriService { get; set; }

        /// <summary>
        /// Drives the full-screen overlay at the end of BuildRenderTree. The search methods also
        /// clear it in their catch blocks, so a failed request does not leave the overlay up.
        /// </summary>
        private bool IsLoading { get; set; }
        private bool IsLoggedIn { get; set; } = false;
        /// <summary>
        /// Bound to the InputText. A non-blank value hides the distance slider and the distance
        /// labels on the cards. SearchIlIlce sends this value and stores it under the Keyword key.
        /// </summary>
        private String? Keyword { get; set; } = "";
        private string? KategoriAdi { get; set; } = "";

        /// <summary>
        /// Replaced in OnInitializedAsync by UserDataHelper.Check(); the radius search reads its
        /// own copy from the UserData storage key instead of this field.
        /// </summary>
        private UserData userData { get; set; } = new UserData();
        /// <summary>
        /// True while the list holds keyword results, and it hides the card distance labels.
        /// SearchIlIlce sets it, the radius search clears it, and GetLastHistorySearch restores it
        /// from the IlilceAra key.
        /// </summary>
        private bool IlilceAra { get; set; } = false;

        /// <summary>
        /// One card is rendered per entry. When the list is null or empty, a placeholder row is
        /// shown instead; the mode-switch handlers set it to null to show that row.
        /// </summary>
        private List<CariDto> SaticiList { get; set; } = new List<CariDto>();

        /// <summary>
        /// The radius sent to the service. OnInitializedAsync and ChangeToLocation reset it to 25,
        /// and the slider moves it in steps of 5 between 5 and 25. It is public but has no
        /// Parameter attribute, so it is never set from outside as a component parameter.
        /// </summary>
        public int Distance { get; set; } = 0;

        /// <summary>
        /// The selected departure value. It is compared with each option's Value when rendering, so
        /// a restored city shows as selected again.
        /// </summary>
        private string KalkisSehir { get; set; } = "";

        private string VarisSehir { get; set; } = "";

        /// <summary>
        /// Chooses which search form BuildRenderTree draws; while true, the cards hide their
        /// distance labels.
        /// </summary>
        private bool IsNakliyeAra { get; set; } = false;
        private List<string> Iller { get; set; } = new List<string>();


        /// <summary>
        /// Departure options from KalkisSehirListele. They are cached as raw JSON under
        /// KalkisIlListStr so a restore can refill them without a request.
        /// </summary>
        private List<DropdownItem> KalkisIlList { get; set; } = new List<DropdownItem>();

        /// <summary>
        /// Arrival options for the current departure. OnChangeKalkisIl fills them and caches them
        /// under VarisSehirListStr.
        /// </summary>
        private List<DropdownItem> VarisIlList { get; set; } = new List<DropdownItem>();

        /// <summary>
        /// Shared by both input-group rows; the slider row appends extra bottom padding to it.
        /// </summary>
        private const string InputGroupStyle = "text-align: center; margin-right: 0px; padding: 0px; padding-right: 25px; padding-left: 25px; border-color: var(--bs-primary-border-subtle); border-radius: 50px; padding-top: 15px;";

        private const string BadgeStyle = "color:orange; margin-top:-5px;";

        private const string DistanceLabelStyle = "color: var(--bs-primary-text-emphasis); font-weight: bold; font-size: 13px; text-align: center; margin-bottom: 0px;";

        /// <summary>
        /// Builds the page on each render: the form for the current mode, a title row with the
        /// category name, the card list, then the loading overlay and a style block for the slider
        /// handle. The helpers add their content inside the col-12 opened here, so opens and closes
        /// must stay paired across the helper calls.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "container");
            builder.AddAttribute(2, "style", "background: var(--bs-tertiary-color); width: 100%; height:100% ;margin-top: 10px; border-radius: 50px; margin-bottom: 25px; padding-bottom:25px;");
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "row");
            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "col-12");

            if (IsNakliyeAra)
            {
                RenderNakliyeArama(builder);
            }
            else
            {
                RenderKonumArama(builder);
            }

            // The title row and the list are rendered in both modes, below whichever form was
            // drawn above.
            builder.OpenElement(108, "div");
            builder.AddAttribute(109, "class", "container");

            builder.OpenElement(110, "div");
            builder.AddAttribute(111, "class", "row");
            builder.OpenElement(112, "div");
            builder.AddAttribute(113, "class", "col-6");
            builder.OpenElement(114, "label");
            builder.AddAttribute(115, "class", "form-label customLabel1");
            builder.AddContent(116, KategoriAdi);
            builder.CloseElement();
            builder.CloseElement();
            // The shortcut to the city-pair form appears only for the three transport category
            // ids, and only while the location form is shown.
            if (IsNakliyeKategori() && !IsNakliyeAra)
            {
                builder.OpenElement(117, "div");
                builder.AddAttribute(118, "class", "col-6 text-end justify-end");
                builder.OpenElement(119, "div");
                builder.AddAttribute(120, "class", "text-center w-100 my-2");
                builder.AddAttribute(121, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ChangeToNakliye));
                builder.AddMarkupContent(122, "<span style=\"font-size:12px;\" class=\"rounded bg-info p-2 my-1 bg-warning text-success\"><i class=\"fa-solid fa-route\"></i> Şehirden Şehire Ara\r\n\r\n</span>");
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.AddMarkupContent(123, "\r\n");

            builder.OpenElement(124, "div");
            builder.AddAttribute(125, "class", "row pb-2");
            builder.OpenElement(126, "div");
            builder.AddAttribute(127, "class", "col-12");
            // Null has to be handled because ChangeToNakliye and ChangeToLocation set SaticiList
            // to null; a null list and an empty reply show the same placeholder row.
            if (SaticiList != null && SaticiList.Any())
            {
                foreach (CariDto item in SaticiList)
                {
                    RenderSaticiKart(builder, item);
                }
            }
            else
            {
                builder.AddMarkupContent(251, "<div class=\" row mt-2 mb-2\" style=\"background: var(--bs-primary); border-radius: 25px;\"><div class=\"col\"><p class=\"text-success p-3\">Aradığınız Kategoride Hizmet Sağlayıcı Aranıyor... </p></div></div>");
            }
            builder.CloseElement();
            builder.CloseElement();

            // These four closes end, in order, the container opened at 116, then the col-12, the
            // row and the outer container opened at the top.
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(252, "\r\n");
            builder.OpenElement(253, "div");
            builder.AddAttribute(254, "class", "loading-overlay");
            // The overlay is always emitted and only toggled through display, so its very high
            // z-index keeps it above the page and blocks taps while IsLoading is true.
            builder.AddAttribute(255, "style", "display: " + (IsLoading ? "flex" : "none") + "; z-index: 10000000;");
            builder.AddMarkupContent(256, "<lottie-player src=\"/assets/gardanor_transparent.json\" background=\"Transparent\" speed=\"1\" style=\"width: 300px; height: 300px\" direction=\"1\" mode=\"normal\" loop autoplay></lottie-player>");
            builder.CloseElement();
            builder.AddMarkupContent(257, "\r\n");
            builder.AddMarkupContent(258, "<style>\r\n\r\n    #slider1.e-control.e-slider .e-handle {\r\n        height: 25px;\r\n        width: 24px;\r\n        background-size: 24px;\r\n    }\r\n\r\n    .material #slider1.e-control.e-slider .e-handle {\r\n        height: 20px;\r\n        width: 20px;\r\n        background-size: 20px;\r\n    }\r\n\r\n    .material #slider1.e-control.e-slider .e-handle {\r\n        background-image: url(./../slider/images/thumb-mat.png);\r\n        background-repeat: no-repeat;\r\n        background-color: transparent;\r\n        border: 0;\r\n    }\r\n\r\n    #slider1.e-control.e-slider .e-handle {\r\n        background-image: url(https://ej2.syncfusion.com/demos/src/slider/images/thumb.png);\r\n        background-repeat: no-repeat;\r\n        background-color: transparent;\r\n        border: 0;\r\n    }\r\n\r\n    e-btn {\r\n        background-color: #d9dada;\r\n        color: black;\r\n    }\r\n\r\n    .e-btn:hover .e-btn:focus {\r\n        background-color: #076d54;\r\n        color: yellow;\r\n    }\r\n\r\n    .e-btn:active {\r\n        background-color: yellow;\r\n        color: green;\r\n    }\r\n</style>");
        }

        /// <summary>
        /// True only for Id 6, 16 or 26. It decides the header image of the location form and
        /// whether the city-pair shortcut is offered.
        /// </summary>
        private bool IsNakliyeKategori()
        {
            return Id == 6 || Id == 16 || Id == 26;
        }

        /// <summary>
        /// Draws the two city selects, the button back to location search and the button that runs
        /// NakliyeAra. Each select runs its handler on change, so picking an arrival city already
        /// starts a search.
        /// </summary>
        private void RenderNakliyeArama(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(7, "<div class=\"row\"><div class=\"col-12 text-center align-items-center align-content-center\"><img height=\"115px\" src=\"/assets/img/sehirden_sehire_buton.png\"></div></div>\r\n");
            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "row");
            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "col-12 px-2");

            builder.OpenElement(12, "div");
            builder.AddAttribute(13, "class", "row mb-2");

            builder.OpenElement(14, "div");
            builder.AddAttribute(15, "class", "col-6");
            builder.AddMarkupContent(16, "<span class=\" text-success \">Nereden?</span>\r\n");
            builder.OpenElement(17, "select");
            // A raw onchange callback is used instead of binding, so only OnChangeKalkisIl writes
            // KalkisSehir; the selected attribute below is what shows the current value after a
            // re-render.
            builder.AddAttribute(18, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, OnChangeKalkisIl));
            builder.AddAttribute(19, "class", "form-select w-100 text-sm");
            builder.OpenElement(20, "option");
            builder.AddAttribute(21, "value");
            builder.AddMarkupContent(22, "Kalkış Şehir");
            builder.CloseElement();
            foreach (DropdownItem kalkis in KalkisIlList)
            {
                builder.OpenElement(23, "option");
                builder.AddAttribute(24, "value", kalkis.Value);
                // Marking the matching option as selected is how a city restored by
                // GetLastHistorySearch, or chosen earlier, appears again in the dropdown.
                if (kalkis.Value == KalkisSehir)
                {
                    builder.AddAttribute(25, "selected");
                }
                builder.AddContent(26, kalkis.Text);
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(30, "\r\n");

            builder.OpenElement(31, "div");
            builder.AddAttribute(32, "class", "col-6");
            builder.AddMarkupContent(33, "<span class=\"text-success \">Nereye?</span>\r\n");
            builder.OpenElement(34, "select");
            builder.AddAttribute(35, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, OnChangeVarisIl));
            builder.AddAttribute(36, "class", "form-select w-100 text-sm");
            builder.OpenElement(37, "option");
            builder.AddAttribute(38, "value");
            builder.AddMarkupContent(39, "Varış Şehir");
            builder.CloseElement();
            if (VarisIlList != null && VarisIlList.Count > 0)
            {
                foreach (DropdownItem varis in VarisIlList)
                {
                    builder.OpenElement(40, "option");
                    builder.AddAttribute(41, "value", varis.Value);
                    // Same rule as the departure list. After a new departure is chosen, an earlier
                    // VarisSehir is selected only if it is still among the arrival options.
                    if (varis.Value == VarisSehir)
                    {
                        builder.AddAttribute(42, "selected");
                    }
                    builder.AddContent(43, varis.Text);
                    builder.CloseElement();
                }
            }
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
            builder.AddMarkupContent(47, "\r\n");

            builder.OpenElement(48, "div");
            builder.AddAttribute(49, "class", "row mb-3  mt-1");

            builder.OpenElement(50, "div");
            builder.AddAttribute(51, "class", "col-6 justify-center text-center px-1");
            builder.OpenElement(52, "div");
            builder.AddAttribute(53, "class", "row");
            builder.OpenElement(54, "div");
            builder.AddAttribute(55, "class", "col-12 text-center w-100 my-2");
            // Runs ChangeToLocation, which clears all city-pair storage before it searches by
            // radius.
            builder.AddAttribute(56, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ChangeToLocation));
            builder.AddMarkupContent(57, "<span style=\"font-size:14px; color:darkblue\" class=\"rounded bg-info p-2 my-1\"><i class=\"fa-light fa-location-crosshairs\"></i>&nbsp;&nbsp; Konuma göre Ara\r\n</span>");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(58, "\r\n");

            builder.OpenElement(59, "div");
            builder.AddAttribute(60, "class", "col-6 justify-center text-center px-1");
            builder.OpenElement(61, "div");
            builder.AddAttribute(62, "class", "col-12 text-center w-100 my-2");
            // Runs NakliyeAra with the cities already chosen; choosing an arrival city fires the
            // same search.
            builder.AddAttribute(63, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, NakliyeAra));
            builder.AddMarkupContent(64, "<span style=\"font-size:14px;\" class=\"rounded bg-info p-2 my-1 bg-warning text-success\"><i class=\"fa-solid fa-truck-fast\"></i> Nakliye Araç Ara\r\n<i class=\"fa-regular fa-magnifying-glass-location\"></i></span>");
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Draws the keyword box and its search button, and also the radius slider while Keyword is
        /// blank. The header image depends only on IsNakliyeKategori.
        /// </summary>
        private void RenderKonumArama(RenderTreeBuilder builder)
        {
            if (IsNakliyeKategori())
            {
                builder.AddMarkupContent(65, "<div class=\"row\"><div class=\"col-12 text-center align-items-center align-content-center\"><img height=\"115px\" src=\"/assets/img/konuma_gore_buton.png\"></div></div>");
            }
            else
            {
                builder.AddMarkupContent(66, "<div class=\"row\"><div class=\"col-12 text-center align-items-center align-content-center\"><img height=\"115px\" src=\"/assets/img/hemmen_usta_ara.png\"></div></div>");
            }

            builder.OpenElement(67, "div");
            builder.AddAttribute(68, "class", "input-group mt-1");
            builder.AddAttribute(69, "style", InputGroupStyle);
            builder.AddMarkupContent(70, "<span class=\"input-group-text input-group-text text-success bold\">\r\n İl veya İlçe\r\n</span>\r\n");
            builder.OpenComponent<InputText>(71);
            builder.AddComponentParameter(72, "placeholder", "İl veya İlçe Yazın");
            builder.AddComponentParameter(73, "class", "form-control form-control-lg form-control");
            builder.AddComponentParameter(74, "type", "text");
            builder.AddComponentParameter(75, "style", "background: rgb(255, 255, 255); font-size:16px; padding-top: 10px; padding-bottom: 10px; color: var(--bs-emphasis-color);");
            // Value, ValueChanged and ValueExpression together are what @bind-Value would
            // generate. InputBase needs ValueExpression to build the field identifier for the
            // bound value.
            builder.AddComponentParameter(76, "Value", Keyword);
            builder.AddComponentParameter(77, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Keyword = value));
            builder.AddComponentParameter(78, "ValueExpression", (Expression<Func<string>>)(() => Keyword));
            builder.CloseComponent();
            builder.AddMarkupContent(79, "\r\n");
            builder.OpenElement(80, "button");
            builder.AddAttribute(81, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, SearchBtnClick));
            builder.AddAttribute(82, "class", "btn btn-primary btn-search");
            builder.AddAttribute(83, "type", "button");
            builder.AddMarkupContent(84, "\r\n&nbsp;&nbsp;<i class=\"icon ion-search\" style=\"color: var(--bs-primary-text-emphasis); font-size: 25px;\"></i>");
            builder.CloseElement();
            builder.CloseElement();

            // The keyword search sends no distance, so the slider is only offered while Keyword is
            // blank. InputText commits on its change event, so the slider goes away once the typed
            // text is committed, not on each keystroke.
            if (string.IsNullOrWhiteSpace(Keyword))
            {
                builder.OpenElement(85, "div");
                builder.AddAttribute(86, "class", "input-group mt-1");
                builder.AddAttribute(87, "style", InputGroupStyle + " padding-bottom:25px;");
                builder.AddMarkupContent(88, "\r\n En fazla ne kadar uzakta aramak istersiniz?:\r\n");
                // With Min 5, Max 25 and Step 5, the user can pick 5, 10, 15, 20 or 25. Each
                // change reruns the radius search through SliderChanged.
                builder.OpenComponent<SfSlider<int>>(89);
                builder.AddComponentParameter(90, "ID", "slider1");
                builder.AddComponentParameter(91, "Value", Distance);
                builder.AddComponentParameter(92, "Min", 5d);
                builder.AddComponentParameter(93, "Max", 25d);
                builder.AddComponentParameter(94, "Step", 5d);
                builder.AddComponentParameter(95, "ValueChanged", EventCallback.Factory.Create<int>(this, SliderChanged));
                builder.AddAttribute(96, "ChildContent", (RenderFragment)(sliderBuilder =>
                {
                    sliderBuilder.OpenComponent<SliderTooltip>(97);
                    sliderBuilder.AddComponentParameter(98, "IsVisible", true);
                    sliderBuilder.AddComponentParameter(99, "ShowOn", TooltipShowOn.Auto);
                    sliderBuilder.AddComponentParameter(100, "Placement", TooltipPlacement.Before);
                    sliderBuilder.AddComponentParameter(101, "Format", "## Km");
                    sliderBuilder.CloseComponent();
                    sliderBuilder.AddMarkupContent(102, "\r\n");
                    sliderBuilder.OpenComponent<SliderTicks>(103);
                    sliderBuilder.AddComponentParameter(104, "Placement", Placement.Both);
                    sliderBuilder.AddComponentParameter(105, "ShowSmallTicks", false);
                    sliderBuilder.AddComponentParameter(106, "LargeStep", 5d);
                    sliderBuilder.AddComponentParameter(107, "Format", "## Km");
                    sliderBuilder.CloseComponent();
                }));
                builder.CloseComponent();
                builder.CloseElement();
            }
        }

        /// <summary>
        /// Draws one card in three columns. The first holds the photo linking to
        /// /ProfilGoruntule/{Id}. The second holds the names, the location, the call button and the
        /// route badges. The third holds the distance, the chat link and the view count. A card
        /// counts as a carrier only when both KalkisSehir and VarisSehir are non-empty, and that
        /// adds the truck animation and the route badges.
        /// </summary>
        private void RenderSaticiKart(RenderTreeBuilder builder, CariDto item)
        {
            bool isTasiyici = !string.IsNullOrEmpty(item.KalkisSehir) && !string.IsNullOrEmpty(item.VarisSehir);
            string profilUrl = "/ProfilGoruntule/" + item.Id;

            builder.OpenElement(128, "div");
            builder.AddAttribute(129, "class", " row mb-3");
            builder.AddAttribute(130, "style", "background: var(--bs-primary); border-radius: 25px;");
            builder.OpenElement(131, "div");
            builder.AddAttribute(132, "class", "row pt-3 px-0 pb-2");

            // Resim sütunu
            builder.OpenElement(133, "div");
            builder.AddAttribute(134, "class", "col-3 p-3 text-center");
            builder.OpenElement(135, "div");
            builder.AddAttribute(136, "class", "row");
            builder.OpenElement(137, "a");
            // The same profilUrl is used for the photo, the name and the Detay link, so all three
            // open the same profile.
            builder.AddAttribute(138, "href", profilUrl);
            builder.OpenElement(139, "img");
            builder.AddAttribute(140, "style", "border-radius: 10px; height:Auto; width:75px;");
            builder.AddAttribute(141, "src", item.ProfilePicUrl + " ");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            if (isTasiyici)
            {
                builder.AddMarkupContent(142, "<div class=\"row\"><div class=\"col-12\"><lottie-player src=\"/assets/TruckAnimation.json\" background=\"Transparent\" speed=\"1\" style=\"width: 100px; height: 100px;\" direction=\"1\" mode=\"normal\" loop autoplay></lottie-player></div></div>");
            }
            builder.CloseElement();
            builder.AddMarkupContent(143, "\r\n");

            // Bilgi sütunu
            builder.OpenElement(144, "div");
            builder.AddAttribute(145, "class", "col-6");

            builder.OpenElement(146, "div");
            builder.OpenElement(147, "label");
            builder.AddAttribute(148, "class", "form-label");
            builder.AddAttribute(149, "style", "color: var(--bs-gray-900); font-size: 10px; font-weight: bold; margin-bottom: 0px;");
            builder.AddContent(150, item.CariAdi);
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(151, "\r\n");

            builder.OpenElement(152, "div");
            builder.OpenElement(153, "a");
            builder.AddAttribute(154, "href", profilUrl);
            builder.OpenElement(155, "label");
            builder.AddAttribute(156, "class", "form-label");
            builder.AddAttribute(157, "style", "color: var(--bs-gray-900); font-weight: bold; margin-bottom: 0px;");
            builder.AddContent(158, item.Ad);
            builder.AddContent(159, " ");
            builder.AddContent(160, item.Soyad);
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(161, "\r\n");
            builder.OpenElement(162, "a");
            builder.AddAttribute(163, "href", profilUrl);
            builder.AddAttribute(164, "style", "font-size:12px;");
            builder.AddAttribute(165, "class", "btn btn-xs btn-success border rounded-pill px-2 py-1");
            builder.AddMarkupContent(166, "\r\n Detay\r\n");
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(167, "\r\n");

            builder.OpenElement(168, "div");
            builder.OpenElement(169, "label");
            builder.AddAttribute(170, "class", "form-label");
            builder.AddAttribute(171, "style", "color: #076d54; font-size: 10px; font-weight: bold;");
            builder.AddContent(172, item.CariIl);
            builder.AddContent(173, " / ");
            builder.AddContent(174, item.CariIlce);
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(175, "\r\n");

            builder.OpenElement(176, "div");
            builder.OpenElement(177, "button");
            builder.AddAttribute(178, "class", "btn btn-xs btn-success btn-call rounded-3 px-2 py-2");
            builder.AddAttribute(179, "style", "font-size:12px;");
            // The lambda captures this card's item, so each button dials its own Gsm.
            builder.AddAttribute(180, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => TelefonAra(item)));
            builder.AddMarkupContent(181, "<i class=\"icon ion-ios-telephone icon1\"></i>\r\n");
            builder.AddMarkupContent(182, "<strong>Hemmen Ara</strong>");
            builder.CloseElement();
            if (isTasiyici)
            {
                builder.OpenElement(183, "div");
                builder.AddAttribute(184, "class", "row");
                builder.OpenElement(185, "div");
                builder.AddAttribute(186, "class", "col-8");

                builder.OpenElement(187, "span");
                builder.AddAttribute(188, "class", "badge");
                builder.AddAttribute(189, "style", "color:blue");
                builder.AddMarkupContent(190, "Kalkış : ");
                builder.AddContent(191, item.KalkisSehir);
                builder.CloseElement();

                // AraSehirler is a comma-separated list split with StringSplitOptions.None, so
                // spaces after commas and empty entries are kept as they are in the badges.
                if (!string.IsNullOrEmpty(item.AraSehirler))
                {
                    builder.AddMarkupContent(192, "<span class=\"badge\" style=\"color:orange; margin-top:-5px;\">Ara Durak(lar)</span>");
                    string[] araSehirler = item.AraSehirler.Split(",", StringSplitOptions.None);
                    builder.OpenElement(193, "ul");
                    // Up to three stops are listed in full. More than three are cut to the first
                    // two plus a count: for "A,B,C,D,E", Length is 5, so A and B are shown,
                    // followed by " +3  Şehir Daha".
                    if (araSehirler.Length <= 3)
                    {
                        foreach (string araSehir in araSehirler)
                        {
                            builder.OpenElement(194, "li");
                            builder.AddAttribute(195, "class", "badge");
                            builder.AddAttribute(196, "style", BadgeStyle);
                            builder.AddContent(197, araSehir);
                            builder.CloseElement();
                        }
                    }
                    else
                    {
                        int kalanSehirSayisi = araSehirler.Length - 2;

                        builder.OpenElement(198, "li");
                        builder.AddAttribute(199, "class", "badge");
                        builder.AddAttribute(200, "style", BadgeStyle);
                        builder.AddContent(201, araSehirler[0]);
                        builder.CloseElement();
                        builder.AddMarkupContent(202, "\r\n");

                        builder.OpenElement(203, "li");
                        builder.AddAttribute(204, "class", "badge");
                        builder.AddAttribute(205, "style", BadgeStyle);
                        builder.AddContent(206, araSehirler[1]);
                        builder.CloseElement();
                        builder.AddMarkupContent(207, "\r\n");

                        builder.OpenElement(208, "li");
                        builder.AddAttribute(209, "class", "badge");
                        builder.AddAttribute(210, "style", BadgeStyle);
                        builder.AddContent(211, " +");
                        builder.AddContent(212, kalanSehirSayisi);
                        builder.AddMarkupContent(213, "  Şehir Daha");
                        builder.CloseElement();
                    }
                    builder.CloseElement();
                }

                builder.OpenElement(214, "span");
                builder.AddAttribute(215, "class", "badge");
                builder.AddAttribute(216, "style", "color:#990000; margin-top:-25px;");
                builder.AddMarkupContent(217, "Varış : ");
                builder.AddContent(218, item.VarisSehir);
                builder.CloseElement();

                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();

            builder.CloseElement();
            builder.AddMarkupContent(219, "\r\n");

            // Mesafe ve iletişim sütunu
            builder.OpenElement(220, "div");
            builder.AddAttribute(221, "class", "col-3 text-center");
            builder.AddAttribute(222, "style", "padding: 0; text-align: center;");

            builder.OpenElement(223, "div");
            // Distance is shown only for radius results. It is hidden after a keyword or city-pair
            // search, and also while Keyword holds text.
            if (!IlilceAra && !IsNakliyeAra && string.IsNullOrWhiteSpace(Keyword))
            {
                // AliciyaMesafe is treated as km. Below 1 it is shown in metres, with a floor of
                // 500 m. For example, 0.3 gives 300, which is under 500, so the card shows "500
                // m". A value of 0.75 gives "750 m", and 3.2 is shown in Km unchanged.
                if (item.AliciyaMesafe < 1d)
                {
                    if (item.AliciyaMesafe * 1000d < 500d)
                    {
                        builder.AddMarkupContent(224, "<label class=\"form-label\" style=\"" + DistanceLabelStyle + "\">\r\n 500 m\r\n</label>");
                    }
                    else
                    {
                        builder.OpenElement(225, "label");
                        builder.AddAttribute(226, "class", "form-label");
                        builder.AddAttribute(227, "style", DistanceLabelStyle);
                        builder.AddContent(228, item.AliciyaMesafe * 1000d);
                        builder.AddMarkupContent(229, " m\r\n");
                        builder.CloseElement();
                    }
                }
                else
                {
                    builder.OpenElement(230, "label");
                    builder.AddAttribute(231, "class", "form-label");
                    builder.AddAttribute(232, "style", DistanceLabelStyle);
                    builder.AddContent(233, item.AliciyaMesafe);
                    builder.AddMarkupContent(234, " Km\r\n");
                    builder.CloseElement();
                }
            }
            builder.CloseElement();
            builder.AddMarkupContent(235, "\r\n");

            builder.OpenElement(236, "div");
            builder.OpenElement(237, "a");
            // The anchor has no href; its click handler opens the chat for this card's item
            // through WhatsappMesaj.
            builder.AddAttribute(238, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => WhatsappMesaj(item)));
            builder.AddMarkupContent(239, "<img src=\"/assets/img/Whatsapp_logo50px.png\" width=\"40\" height=\"40\">");
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(240, "\r\n");

            builder.OpenElement(241, "div");
            builder.AddAttribute(242, "style", "margin-top: 10px; padding-right:5px;");
            builder.AddMarkupContent(243, "<i class=\"fa-duotone fa-eye\" style=\"font-size: 20px;\"></i><br>\r\n");
            builder.OpenElement(244, "label");
            builder.AddAttribute(245, "class", "form-label");
            builder.AddAttribute(246, "style", "font-size: 10px; color: var(--bs-primary-text-emphasis);");
            builder.OpenElement(247, "strong");
            builder.AddContent(248, item.GoruntulenmeSay);
            builder.AddContent(249, " Kez ");
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(250, "\r\n<br>");
            builder.CloseElement();

            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
        }


        /// <summary>
        /// Runs once per page instance. It reads the stored login and loads the category name. It
        /// then restores history or loads the departure list, and applies the IsNakliye query
        /// value. In location mode it also asks for permission, reads the position, and restores
        /// history or runs a radius search. The whole body is one try block, so any failure, such
        /// as a malformed token or a null deserialized category, is only logged and hides the
        /// overlay.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            IsLoading = true;
            // Rendering before the first await makes the overlay visible while the steps below
            // run.
            StateHasChanged();
            try
            {
                userData = UserDataHelper.Check();

                if (userData is not null)
                {
                    // ReadToken only parses the JWT and throws on a malformed string, which the
                    // outer catch handles. The "as" cast yields null for other token types, and
                    // IsLoggedIn then depends only on ValidTo being later than now.
                    var jwtToken = new JwtSecurityTokenHandler().ReadToken(userData.AccessToken) as JwtSecurityToken;
                    // SD.UserData is assigned whenever stored data exists, whether or not the
                    // token has expired.
                    SD.UserData = userData;
                    if (jwtToken != null && (jwtToken.ValidTo > DateTime.UtcNow))
                    {
                        IsLoggedIn = true;
                        StateHasChanged();
                    }
                }


                if (Id != 0)
                {
                    var kategori = await _KategoriService.GetKategoriById<ResponseDto>(Id);
                    if (kategori != null)
                    {
                        if (kategori.IsSuccess)
                        {
                            // Service replies carry Result as an untyped object. It is turned back
                            // into a string and deserialized, and every reply in this page is
                            // handled with the same Convert.ToString and DeserializeObject
                            // pattern.
                            GardaNor.DAL.Models.Kategori kategoridto = JsonConvert.DeserializeObject<GardaNor.DAL.Models.Kategori>(Convert.ToString(kategori.Result));
                            KategoriAdi = kategoridto.KategoriAdi;
                            // Throughout the page, SecureStorage calls are wrapped in Task.Run and
                            // awaited, so they run on a pool thread.
                            await Task.Run(async () =>
                            {
                                await SecureStorage.Default.SetAsync("KategoriAdi", KategoriAdi);
                            });
                           


                        }
                    }



                }

                // Task.Run(...).Result blocks until SearchHistory is read. Any non-empty value
                // means an earlier search exists, so its state is restored instead of fetching
                // departure cities.
                if (!(Task.Run(async () =>
                {
                    return await SecureStorage.Default.GetAsync("SearchHistory");
                }).Result).IsNullOrEmpty())
                {
                    GetLastHistorySearch();

                }
                else
                {
                    // Without history, the departure list is fetched and cached so the city-pair
                    // form has options. With history, GetLastHistorySearch fills KalkisIlList from
                    // KalkisIlListStr instead, and the list stays empty when that key is missing.
                    var resultIller = await _MagazaService.KalkisSehirListele<ResponseDto>();
                    if (resultIller != null)
                    {
                        if (resultIller.IsSuccess)
                        {


                            KalkisIlList = JsonConvert.DeserializeObject<List<DropdownItem>>(Convert.ToString(resultIller.Result));
                            await Task.Run(async () =>
                            {
                                await SecureStorage.Default.SetAsync("KalkisIlListStr", Convert.ToString(resultIller.Result));
                            });
                         

                           
                        }
                    }
                }


                // The query value overrides whatever GetLastHistorySearch restored. IsNakliye 1
                // forces the city-pair form; any other value forces location mode, and that path
                // also removes IsNakliyeStr below.
                if (IsNakliye == 1)
                {

                    IsNakliyeAra = true;


                    await Task.Run(async () =>
                    {
                        await SecureStorage.Default.SetAsync("IsNakliyeStr", "true");
                    });
                


                }
                else
                {
                    IsNakliyeAra = false;

                }

                // In city-pair mode no location is requested; the restored list, if any, is shown
                // and the user picks cities.
                if (IsNakliyeAra == true)
                {

                    IsLoading = false;
                    StateHasChanged();
                }
                else
                {
                    await Task.Run(() =>
                    {
                        return SecureStorage.Default.Remove("IsNakliyeStr");
                    });

                    // 25 is the slider's maximum, so a fresh radius search starts with the widest
                    // range offered.
                    Distance = 25; //Sıfırlayalım..


                    bool requestResult = false;

                    // The Unknown value is replaced at once by the real check; LocationWhenInUse
                    // is the only permission this page asks for.
                    PermissionStatus status = new PermissionStatus();
                    status = PermissionStatus.Unknown;
                    status = await Permissions.CheckStatusAsync<Permissions.LocationWhenInUse>();

                    // Because && binds tighter than ||, this asks only when the status is
                    // Disabled (and neither Granted nor Restricted), or when it is Denied. The
                    // explanatory dialog and the OS permission request are made once; if the
                    // permission is still refused, the location read below fails and the
                    // "Lokasyon Servisi Kapalı" toast is shown.
                    if (status != PermissionStatus.Granted && status != PermissionStatus.Restricted && status == PermissionStatus.Disabled || status == PermissionStatus.Denied)
                    {
                        if (!requestResult)
                        {
                            requestResult = await RequestLocationPermission();
                        }
                        // The OS request follows the explanatory dialog whether it was accepted or
                        // declined; the status it returns is not checked again here.
                        status = await Permissions.RequestAsync<Permissions.LocationWhenInUse>();
                    }

                    // The position is read before the history check, so the prompt and the read
                    // happen even when a stored result will be shown; Error is only examined on
                    // the no-history path below.
                    var location = await _locationProvider.GetLocation();

                    // History is checked a second time. IsNakliyeStr was just removed, so
                    // GetLastHistorySearch here sets IsNakliyeAra to false and IsNakliye to 0.
                    if (!(Task.Run(async () =>
                {
                    return await SecureStorage.Default.GetAsync("SearchHistory");
                }).Result).IsNullOrEmpty())
                    {
                        GetLastHistorySearch();
                        IsLoading = false;
                        StateHasChanged();

                    }
                    else
                    {
                        IsLoading = true;
                        StateHasChanged();
                        // An empty Error means the provider returned a usable position. Otherwise
                        // a warning toast is shown and the list stays as it was.
                        if (string.IsNullOrEmpty(location.Error))
                        {
                            // The IlilceAra key is written before SearchIlIlce runs, so a later
                            // restore treats the stored list as keyword results.
                            if (IlilceAra)
                            {
                                await Task.Run(async () =>
                                {
                                    await SecureStorage.Default.SetAsync("IlilceAra", "true");
                                });
                               
                                await SearchIlIlce();
                            }
                            else
                            {
                                await GetSaticiListByKategoriDistance();
                            }

                        }
                        else
                        {
                            IsLoading = false;
                            StateHasChanged();
                            await Swal.FireAsync(new SweetAlertOptions
                            {
                                Title = "Lokasyon Servisi Kapalı",
                                Text = "Lokasyon Servisini Açın!",
                                Icon = CurrieTechnologies.Razor.SweetAlert2.SweetAlertIcon.Warning,
                                ConfirmButtonText = "Tamam",
                                Toast = true,
                                ConfirmButtonColor = "#053828"
                            });

                        }
                    }

                }




                // This point is reached on every path that does not throw, so the overlay is
                // hidden even where a branch above already did so.
                IsLoading = false;
                StateHasChanged();
            }
            catch (Exception ex)
            {
                // The App Center Crashes API records the exception; the user sees no message, only
                // the overlay going away.
                Crashes.TrackError(ex);
                IsLoading = false;
                StateHasChanged();
            }
        }

        /// <summary>
        /// Each slider stop writes Distance and at once reruns the radius search. That search
        /// clears the keyword state and, when a stored user exists, overwrites SearchHistory.
        /// </summary>
        async Task SliderChanged(int newValue)
        {
            Distance = newValue;
            await GetSaticiListByKategoriDistance();
        }

        /// <summary>
        /// Shows the consent dialog with accept and decline buttons, and returns true only when the
        /// result's Value is non-empty. The overlay is hidden first so it does not cover the
        /// dialog; later code in OnInitializedAsync turns it on again.
        /// </summary>
        async Task<bool> RequestLocationPermission()
        {
            IsLoading = false;
            StateHasChanged();
            var checkintent = await Swal.FireAsync(new SweetAlertOptions
            {
                Title = "Lokasyon Onayı",
                Text =
                "Gardanor, kullanılırken veya uygulama  kapatılsa/kullanım dışı olsa bile her zaman arka planda lokasyon bilgisini kaydeder ve yakınınızda aradığınız hizmeti bulmak ve size bildirmek amacıyla kullanır. Gardanor Bu bilgiyi size uygulama reklamı veya destekleyici reklamlar yayınlamak üzere kullanabilir.",
                Icon = CurrieTechnologies.Razor.SweetAlert2.SweetAlertIcon.Warning,
                ShowCancelButton = true,
                ConfirmButtonText = "Kabul Et",
                CancelButtonText = "Reddet",
                CancelButtonColor = "#FF0000",
                ConfirmButtonColor = "#053828",
            });




            if (!string.IsNullOrEmpty(checkintent.Value))
            {
                return true;

            }
            return false;



        }

        /// <summary>
        /// A non-blank Keyword runs SearchIlIlce. A blank one shows an info toast and leaves the
        /// list and storage unchanged; exceptions are only logged.
        /// </summary>
        private async Task SearchBtnClick()
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(Keyword))
                {
                    await SearchIlIlce();
                }
                else
                {
                    await Swal.FireAsync(new SweetAlertOptions
                    {
                        Title = "Uyarı",
                        Text = "Arama yapmak için bir kelime yazın",
                        Icon = SweetAlertIcon.Info,
                        Toast = true,
                        ConfirmButtonColor = "#053828",
                        ConfirmButtonText = "Tamam"
                    });
                    StateHasChanged();
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
             

            }
          
        }


        /// <summary>
        /// Dials the provider by prefixing "+90" to Gsm as stored. On devices without a dialer, a
        /// toast is shown instead. Exceptions from the dialer are logged and not shown to the user.
        /// </summary>
        private async Task TelefonAra(CariDto dto)
        {
            try
            {
                if (PhoneDialer.Default.IsSupported)
                {
                    PhoneDialer.Default.Open("+90" + dto.Gsm);
                }
                else
                {
                    await Swal.FireAsync(new SweetAlertOptions
                    {
                        Title = "Üzgünüz..",
                        Text = "Telefonunuz Bu Aramayı desteklemiyor. Profile gidip Numarayı kaydedin.",
                        Icon = SweetAlertIcon.Info,
                        Toast = true,
                        ConfirmButtonColor = "#053828",
                        ConfirmButtonText = "Tamam"
                    });
                    StateHasChanged();
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
               

            }
        }

        private async Task WhatsappMesaj(CariDto dto)
        {
            try
            {
                var text = "Merhaba, gardanor uygulaması üzerinden ulaşıyorum.";

                await Launcher.OpenAsync(new Uri("whatsapp://send?text=" + text + "&phone=" + "+90" + dto.Gsm));

            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
               

            }
        }

        /// <summary>
        /// Restores page state synchronously from eight SecureStorage keys, and each read blocks
        /// through Task.Run(...).Result. The two flags work by presence: any non-empty IlilceAra or
        /// IsNakliyeStr value counts as true, and a missing one sets the field to false. Every
        /// other field is left unchanged when its key is missing or empty.
        /// </summary>
        private void GetLastHistorySearch()
        {

            var sonucstr = Task.Run(async () =>
            {
                return await SecureStorage.Default.GetAsync("SearchHistory");
            }).Result;

            var sonucIlilceAra = Task.Run(async () =>
            {
                return await SecureStorage.Default.GetAsync("IlilceAra");
            }).Result;

            var sonucKalkisSehir = Task.Run(async () =>
            {
                return await SecureStorage.Default.GetAsync("KalkisSehirStr");
            }).Result;

            var sonucVarisSehir = Task.Run(async () =>
            {
                return await SecureStorage.Default.GetAsync("VarisSehirStr");
            }).Result;

            var sonucIsNakliye = Task.Run(async () =>
            {
                return await SecureStorage.Default.GetAsync("IsNakliyeStr");
            }).Result;

            var sonucKeyword = Task.Run(async () =>
            {
                return await SecureStorage.Default.GetAsync("Keyword");
            }).Result;

            var sonucVarisSehirList = Task.Run(async () =>
            {
                return await SecureStorage.Default.GetAsync("VarisSehirListStr");
            }).Result;

            var sonucKalkisStr = Task.Run(async () =>
            {
                return await SecureStorage.Default.GetAsync("KalkisIlListStr");
            }).Result;

            if (!string.IsNullOrEmpty(sonucstr))
            {
                SaticiList = JsonConvert.DeserializeObject<List<CariDto>>(sonucstr);
            }

            // A stored Keyword also sets IlilceAra here, but the IlilceAra key check further down
            // decides the final value. A Keyword stored without an IlilceAra key therefore ends
            // with IlilceAra false.
            if (!string.IsNullOrEmpty(sonucKeyword))
            {
                Keyword = sonucKeyword;
                IlilceAra = true;
            }

            if (!string.IsNullOrEmpty(sonucVarisSehirList))
            {
                VarisIlList = JsonConvert.DeserializeObject<List<DropdownItem>>(sonucVarisSehirList);
            }

            if (!string.IsNullOrEmpty(sonucKalkisStr))
            {
                KalkisIlList = JsonConvert.DeserializeObject<List<DropdownItem>>(sonucKalkisStr);
            }

            if (!string.IsNullOrEmpty(sonucKalkisSehir))
            {
                KalkisSehir = sonucKalkisSehir;
            }

            if (!string.IsNullOrEmpty(sonucVarisSehir))
            {
                VarisSehir = sonucVarisSehir;
            }



            if (!string.IsNullOrEmpty(sonucIlilceAra))
            {
                IlilceAra = true;

            }
            else
            {
                IlilceAra = false;
            }

            // Without IsNakliyeStr, the query value is reset to 0 as well, which matches location
            // mode.
            if (!string.IsNullOrEmpty(sonucIsNakliye))
            {
                IsNakliyeAra = true;

            }
            else
            {
                IsNakliyeAra = false;
                IsNakliye = 0;

            }
        }

        /// <summary>
        /// This runs a radius search around the current position. The IlilceAra and Keyword keys
        /// are removed first, so a later restore does not treat these results as a keyword search.
        /// </summary>
        private async Task GetSaticiListByKategoriDistance()
        {
            try
            {
                // IlilceAra is cleared before the request, so the cards rendered after this call
                // show their distance labels whenever Keyword is blank.
                IsLoading = true;
                IlilceAra = false;
                StateHasChanged();
                await Task.Run(() =>
                {
                    SecureStorage.Default.Remove("Keyword");
                    return SecureStorage.Default.Remove("IlilceAra");
                });


                // The stored UserData decides the branch. With it, the request carries UserId and
                // the reply is saved as SearchHistory. Without it, the request omits UserId and
                // nothing is saved, so that list cannot be restored on a later visit.
                var sonucuserData = Task.Run(async () =>
                {
                    return await SecureStorage.Default.GetAsync("UserData");
                }).Result;

                if (!string.IsNullOrWhiteSpace(sonucuserData))
                {

                    UserData savedUser = JsonConvert.DeserializeObject<UserData>(sonucuserData);
                    // The position is read again on each call, so a device that has moved gets
                    // results around its new position.
                    var location = await _locationProvider.GetLocation();
                    KategoriDistanceDto dto = new KategoriDistanceDto()
                    {
                        Distance = Distance,
                        KategoriId = Id,
                        UserId = savedUser.UserId,
                        AliciLong = location.Longitude,
                        AliciLat = location.Latitude
                    };

                    var resultSaticiList = await _kategoriService.GetAll_SaticilarByKategoriAndDistance<ResponseDto>(dto);

                    // Only a successful reply with a non-null Result replaces SaticiList;
                    // otherwise the previous cards stay.
                    if (resultSaticiList != null && resultSaticiList.IsSuccess && resultSaticiList.Result != null)
                    {
                        await Task.Run(async () =>
                        {
                            await SecureStorage.Default.SetAsync("SearchHistory", Convert.ToString(resultSaticiList.Result));
                        });
                        

                        SaticiList = JsonConvert.DeserializeObject<List<CariDto>>(Convert.ToString(resultSaticiList.Result));
                        StateHasChanged();
                    }

                }
                else
                {

                    var location = await _locationProvider.GetLocation();
                    KategoriDistanceDto dto = new KategoriDistanceDto()
                    {
                        Distance = Distance,
                        KategoriId = Id,
                        AliciLong = location.Longitude,
                        AliciLat = location.Latitude
                    };
                    var resultSaticiList = await _kategoriService.GetAll_SaticilarByKategoriAndDistance<ResponseDto>(dto);

                    if (resultSaticiList != null)
                    {
                        if (resultSaticiList.IsSuccess && resultSaticiList.Result != null)
                        {
                            SaticiList = JsonConvert.DeserializeObject<List<CariDto>>(Convert.ToString(resultSaticiList.Result));
                        }
                    }
                }
                IsLoading = false;
                StateHasChanged();
            }
            catch (Exception ex)
            {
                IsLoading = false;
                StateHasChanged();
                Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Runs the keyword search for the current category with whatever Keyword holds; only
        /// SearchBtnClick checks that the keyword is non-blank. Keyword is stored only when
        /// non-blank, and the IlilceAra key is not written here.
        /// </summary>
        private async Task SearchIlIlce()
        {
            try
            {
                IsLoading = true;
                StateHasChanged();
                IlilceAra = true;
                IsLoading = true;

                if (!string.IsNullOrWhiteSpace(Keyword))
                {
                    await Task.Run(async () =>
                    {
                        await SecureStorage.Default.SetAsync("Keyword", Keyword);
                    });
                }

                // The request carries only the category and the keyword; Distance and location
                // play no part in this search.
                KategoriIlIlceDto dto = new KategoriIlIlceDto
                {
                    KategoriId = Id,
                    Ililce = Keyword
                };
                var result = await _kategoriService.GetAll_SaticilarByIlIlceAndKategori<ResponseDto>(dto);

                if (result != null)
                {
                    if (result.IsSuccess && result.Result != null)
                    {
                        // A successful reply overwrites SearchHistory and the list; on failure
                        // both keep their previous values.
                        await Task.Run(async () =>
                        {
                            await SecureStorage.Default.SetAsync("SearchHistory", Convert.ToString(result.Result));
                        });
                        

                        SaticiList = JsonConvert.DeserializeObject<List<CariDto>>(Convert.ToString(result.Result));
                    }

                }


                IsLoading = false;
                StateHasChanged();
            }
            catch (Exception ex)
            {
                IsLoading = false;
                StateHasChanged();
                Crashes.TrackError(ex);

            }


        }


        /// <summary>
        /// Checks that both cities are chosen and differ; otherwise it shows a toast and returns
        /// without the overlay. It then fetches carriers for the pair. Only after a successful
        /// reply does it persist the result, both cities and the IsNakliyeStr flag, and remove
        /// IlilceAra, so a restore reopens this same search.
        /// </summary>
        private async Task NakliyeAra()
        {
            if (string.IsNullOrEmpty(KalkisSehir) || string.IsNullOrEmpty(VarisSehir))
            {
                await Swal.FireAsync(new SweetAlertOptions
                {
                    Title = "Hata",
                    Text = "Kalkış ve varış şehirlerini seçin!",
                    Icon = SweetAlertIcon.Info,
                    Toast = true,
                    ConfirmButtonColor = "#053828",
                    ConfirmButtonText = "Tamam"
                });
                return;
            }

            // The comparison is an ordinal string equality on the option values. Picking the same
            // city on both sides is refused with a toast pointing to location search.
            if (KalkisSehir == VarisSehir)
            {
                await Swal.FireAsync(new SweetAlertOptions
                {
                    Title = "Hata",
                    Text = "Kalkış ve varış şehirleri aynı olamaz. Aynı şehir içinde bir hizmet aramak için konuma göre arama yapın.",
                    Icon = SweetAlertIcon.Info,
                    Toast = true,
                    ConfirmButtonColor = "#053828",
                    ConfirmButtonText = "Tamam"
                });

                return;
            }
            try
            {
                IsLoading = true;
                StateHasChanged();
                var result = await _MagazaService.GetTasiyicilarByKalkisVaris<ResponseDto>(KalkisSehir, VarisSehir);

                if (result != null)
                {
                    if (result.IsSuccess && result.Result != null)
                    {
                        // The storage writes run one after another before SaticiList is replaced.
                        // If one throws, the catch hides the overlay and the old list stays.
                        await Task.Run(async () =>
                        {
                            await SecureStorage.Default.SetAsync("SearchHistory", Convert.ToString(result.Result));
                        });

                        await Task.Run(async () =>
                        {
                            await SecureStorage.Default.SetAsync("KalkisSehirStr", KalkisSehir);
                        });
                     

                        await Task.Run(async () =>
                        {
                            await SecureStorage.Default.SetAsync("VarisSehirStr", VarisSehir);
                        });
                       

                        await Task.Run(async () =>
                        {
                            await SecureStorage.Default.SetAsync("IsNakliyeStr", "true");
                        });

                        await Task.Run(() =>
                        {
                            return SecureStorage.Default.Remove("IlilceAra");
                        });

                        SaticiList = JsonConvert.DeserializeObject<List<CariDto>>(Convert.ToString(result.Result));
                    }
                }


                IsLoading = false;
                StateHasChanged();
            }
            catch (Exception ex)
            {
                IsLoading = false;
                StateHasChanged();
                Crashes.TrackError(ex);

            }


        }

        /// <summary>
        /// Switches to the city-pair form. It removes the keys of any location or keyword search
        /// and reloads and caches the departure list. It then sets SaticiList to null, so the
        /// placeholder row shows until NakliyeAra returns results. It shows no overlay while the
        /// departure list loads.
        /// </summary>
        private async Task ChangeToNakliye()
        {
            await Task.Run(() =>
            {
                return SecureStorage.Default.Remove("SearchHistory");
            });

            await Task.Run(() =>
            {
                return SecureStorage.Default.Remove("IlilceAra");
            });

            await Task.Run(() =>
            {
                return SecureStorage.Default.Remove("Keyword");
            });

            var result = await _MagazaService.KalkisSehirListele<ResponseDto>();
            if (result != null)
            {
                if (result.IsSuccess)
                {
                    KalkisIlList = JsonConvert.DeserializeObject<List<DropdownItem>>(Convert.ToString(result.Result));
                    await Task.Run(async () =>
                    {
                        await SecureStorage.Default.SetAsync("KalkisIlListStr", Convert.ToString(result.Result));
                    });
                }
            }

            IsNakliyeAra = true;
            SaticiList = null;
            StateHasChanged();
        }

        /// <summary>
        /// Reverses ChangeToNakliye. It resets IsNakliye and removes SearchHistory and all
        /// city-pair keys. It clears the chosen cities and the list, sets Distance back to 25, and
        /// runs a fresh radius search, which manages its own overlay.
        /// </summary>
        private async Task ChangeToLocation()
        {
            IsNakliye = 0;


            await Task.Run(() =>
            {
                return SecureStorage.Default.Remove("SearchHistory");
            });

            await Task.Run(() =>
            {
                return SecureStorage.Default.Remove("IsNakliyeStr");
            });

            await Task.Run(() =>
            {
                return SecureStorage.Default.Remove("KalkisSehirStr");
            });

            await Task.Run(() =>
            {
                return SecureStorage.Default.Remove("VarisSehirStr");
            });
            await Task.Run(() =>
            {
                return SecureStorage.Default.Remove("VarisSehirListStr");
            });
            await Task.Run(() =>
            {
                return SecureStorage.Default.Remove("KalkisIlListStr");
            });

            KalkisSehir = "";
            VarisSehir = "";







            IsNakliyeAra = false;
            SaticiList = null;





            Distance = 25;
            await GetSaticiListByKategoriDistance();

        }

        /// <summary>
        /// Handles a departure choice: it stores the choice, loads the arrival cities served from
        /// it, and caches both. Blazor re-renders when the handler first awaits, so the overlay
        /// appears without an explicit StateHasChanged. A failed reply empties the arrival list and
        /// VarisSehir; a successful one keeps VarisSehir as it was.
        /// </summary>
        private async Task OnChangeKalkisIl(ChangeEventArgs e)
        {
            IsLoading = true;
            KalkisSehir = e.Value.ToString();

            var result = await _MagazaService.VarisSehirlerByKalkisSehir<ResponseDto>(KalkisSehir);

            if (result != null && result.IsSuccess)
            {
                VarisIlList = JsonConvert.DeserializeObject<List<DropdownItem>>(Convert.ToString(result.Result));


                await Task.Run(async () =>
                {
                    await SecureStorage.Default.SetAsync("VarisSehirListStr", Convert.ToString(result.Result));
                });
                

                 await Task.Run(async () =>
                {
                    await SecureStorage.Default.SetAsync("KalkisSehirStr", KalkisSehir);
                });

               
            }
            else
            {
                VarisIlList = new List<DropdownItem>();
                VarisSehir = "";
            }




            IsLoading = false;
            StateHasChanged();
        }

        /// <summary>
        /// Choosing an arrival city searches at once. NakliyeAra shows a toast instead when the
        /// departure is missing or equals the arrival.
        /// </summary>
        private async Task OnChangeVarisIl(ChangeEventArgs e)
        {
            VarisSehir = e.Value.ToString();
            StateHasChanged();
            await NakliyeAra();
        }
    }
}
