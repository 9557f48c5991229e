/*
 * Renders a read-only profile page for the user whose id comes from the route. It combines a store
 * record, an account record, approved pictures and subcategories, all fetched from injected
 * services. OnInitializedAsync loads these one after another into fields that start as empty
 * objects, so the page can render before any data arrives. BuildRenderTree draws a header, a
 * profile card, a tab bar and whichever of four panels the Show flags select. The tab handlers
 * flip those flags so only one panel shows at a time. A picture viewer and a loading overlay are
 * always in the markup and are shown or hidden only through their display style.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CurrieTechnologies.Razor.SweetAlert2;
using GardaNor.DAL.Dto.Requests;
using GardaNor.DAL.Dto.Responses;
using GardaNor.DAL.Models;
using Gardanor.Mobile.Services.IServices;
using Microsoft.AppCenter.Crashes;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Maui.ApplicationModel.Communication;
using Microsoft.Maui.Storage;
using Newtonsoft.Json;

namespace Gardanor.Mobile.Pages
{
    /// <summary>
    /// The {UserId} route segment binds to the UserId parameter, and every load call in
    /// OnInitializedAsync passes that value to its service unchanged.
    /// </summary>
    [Route("/ProfilGoruntule/{UserId}")]
    public class ProfilGoruntule : ComponentBase
    {
        [Parameter]
        public string UserId { get; set; }
        /// <summary>
        /// These injected properties are filled by the component's dependency injection before any
        /// lifecycle method runs, so OnInitializedAsync and the click handlers can use them
        /// directly.
        /// </summary>
        [Inject]
        IKategoriService _KategoriService { get; set; }
        [Inject]
        NavigationManager _NavManager { get; set; }
        [Inject]
        IUserActivityService _UserActivityService { get; set; }
        [Inject]
        IMuhasebeService _MuhasebeService { get; set; }
        [Inject]
        SweetAlertService Swal { get; set; }
        [Inject]
        private IMagazaService _MagazaService { get; set; }

        /// <summary>
        /// Starts as an empty Magaza rather than null because the first render happens while
        /// OnInitializedAsync is still awaiting, and that render reads its properties. It is
        /// replaced only when the store call succeeds.
        /// </summary>
        private Magaza Magazam { get; set; } = new Magaza();
        /// <summary>
        /// Read from SecureStorage during initialisation, not from the route, and shown in the
        /// header. It stays null if nothing is stored or the read fails.
        /// </summary>
        public string KategoriAdi { get; set; }
        /// <summary>
        /// Starts as an empty object for the same reason as Magazam. Its ProfilePicUrl is set after
        /// loading, from the picture response rather than the account response.
        /// </summary>
        private CariDto cariDto { get; set; } = new CariDto();
        /// <summary>
        /// The four Show flags choose the panel under the tab bar. Only this one is on at first,
        /// and each tab handler turns exactly one flag on.
        /// </summary>
        public bool ShowHakkimizda { get; set; } = true;
        public bool ShowGaleri { get; set; }
        public bool ShowPuanlama { get; set; }
        public bool ShowNakliye { get; set; }
        /// <summary>
        /// Approved pictures for the user. They fill the gallery panel and also supply the profile
        /// picture chosen in OnInitializedAsync.
        /// </summary>
        private List<GardaNor.DAL.Models.Picture> Pictures { get; set; } = new List<GardaNor.DAL.Models.Picture>();
        /// <summary>
        /// ShowPicture and SelectedPictureUrl drive the full-screen viewer. FotoAc sets both, while
        /// FotoKapat only clears the flag, so the last URL stays on the hidden img.
        /// </summary>
        public bool ShowPicture { get; set; }
        private string SelectedPictureUrl { get; set; } = "";
        /// <summary>
        /// Holds every subcategory of the user. KategoriList is derived from it with one entry per
        /// distinct parent category id, and that list sets the grouping in the Hakkimizda panel.
        /// </summary>
        private List<AltKategori> AltKategoriList { get; set; } = new List<AltKategori>();
        private List<Kategori> KategoriList { get; set; } = new List<Kategori>();

        /// <summary>
        /// True while OnInitializedAsync runs, which shows the loading overlay. It is reset on both
        /// the success path and the exception path.
        /// </summary>
        private bool IsLoading { get; set; }

        /// <summary>
        /// Builds the whole page by hand with RenderTreeBuilder. Each sequence number is a fixed
        /// literal in source order so that diffing can match frames between renders. Numbers inside
        /// loops repeat on each pass, and conditional blocks keep their own numbers so that adding
        /// or dropping a block is recognised. Every OpenElement needs exactly one matching
        /// CloseElement on the same branch, so count closes carefully when moving markup.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Header: category, city, district
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "container mt-3 rounded");
            builder.AddAttribute(2, "style", "background: var(--bs-tertiary-color);");
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "px-3");
            builder.AddAttribute(5, "style", "padding-top: 5px;");
            // The header row holds three icon and label pairs using column widths 1+4, 1+2 and
            // 1+2, which is 11 of Bootstrap's 12 grid columns. The labels show KategoriAdi, CariIl
            // and CariIlce.
            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "row");
            builder.AddMarkupContent(8, "<div class=\"col-1\" style=\"text-align: right;\"><i class=\"icon ion-android-radio-button-on\" style=\"font-size: 11px;color: var(--bs-success);\"></i></div>\r\n            ");
            builder.OpenElement(9, "div");
            builder.AddAttribute(10, "class", "col-4");
            builder.AddAttribute(11, "style", "color: var(--bs-success);text-align: left;");
            builder.OpenElement(12, "label");
            builder.AddAttribute(13, "class", "col-form-label");
            builder.AddAttribute(14, "style", "font-size: 10px;text-align: left;padding: 0;color: var(--bs-success);");
            // A null value, either because nothing was stored or because loading has not finished,
            // renders as empty text rather than failing.
            builder.AddContent(15, KategoriAdi);
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(16, "\r\n            ");
            builder.AddMarkupContent(17, "<div class=\"col-1\" style=\"color: var(--bs-success);text-align: right;\"><i class=\"icon ion-android-radio-button-on\" style=\"font-size: 11px;color: var(--bs-success);\"></i></div>\r\n            ");
            builder.OpenElement(18, "div");
            builder.AddAttribute(19, "class", "col-2");
            builder.AddAttribute(20, "style", "color: var(--bs-success);text-align: left;");
            builder.OpenElement(21, "label");
            builder.AddAttribute(22, "class", "col-form-label");
            builder.AddAttribute(23, "style", "font-size: 10px;padding: 0;color: var(--bs-success);");
            // Blank until the account call succeeds, because cariDto starts as an empty object.
            builder.AddContent(24, cariDto.CariIl);
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(25, "\r\n            ");
            builder.AddMarkupContent(26, "<div class=\"col-1\" style=\"color: var(--bs-success);text-align: right;\"><i class=\"icon ion-android-radio-button-on\" style=\"font-size: 11px;color: var(--bs-success);\"></i></div>\r\n            ");
            builder.OpenElement(27, "div");
            builder.AddAttribute(28, "class", "col-2");
            builder.AddAttribute(29, "style", "color: var(--bs-success);text-align: left;");
            builder.OpenElement(30, "label");
            builder.AddAttribute(31, "class", "col-form-label");
            builder.AddAttribute(32, "style", "font-size: 10px;padding: 0;color: var(--bs-success);");
            builder.AddContent(33, cariDto.CariIlce);
            builder.CloseElement();
            builder.CloseElement();
            // These two closes end the row and the px-3 wrapper. The outer container opened at
            // sequence 0 stays open, so the profile card and the tab bar below are nested inside
            // it.
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(34, "\r\n    ");

            // Profile card
            builder.OpenElement(35, "div");
            builder.AddAttribute(36, "style", "background: var(--bs-primary);border-radius: 10px;margin-right: 25px;margin-left: 25px;border-bottom-right-radius: 10px;border-bottom-left-radius: 10px;border-top-right-radius: 10px;border-top-left-radius: 10px;");
            builder.OpenElement(37, "div");
            builder.AddAttribute(38, "class", "row");
            builder.AddAttribute(39, "style", "text-align: center;");
            builder.OpenElement(40, "div");
            builder.AddAttribute(41, "class", "col");
            builder.AddAttribute(42, "style", "text-align: center;");
            builder.OpenElement(43, "div");
            builder.OpenElement(44, "img");
            // ProfilePicUrl comes from the picture list in OnInitializedAsync, or a placeholder
            // image when no picture is flagged, so it is empty only before or without a successful
            // picture load.
            builder.AddAttribute(45, "src", cariDto.ProfilePicUrl);
            builder.AddAttribute(46, "width", "131");
            builder.AddAttribute(47, "style", "border-radius: 25px;margin-top: 25px;border: 4px double var(--bs-secondary-text-emphasis);");
            builder.CloseElement();
            builder.AddMarkupContent(48, "<br>\r\n                    ");
            builder.OpenElement(49, "div");
            builder.AddAttribute(50, "class", "mt-1 font");
            // The eye icon and count appear only when the store has a view count. A successful
            // increment in OnInitializedAsync makes it at least 1, so the count shows even for a
            // store that had none stored.
            if (Magazam.GoruntulenmeSay.HasValue)
            {
                builder.AddMarkupContent(51, "<i class=\"fa-duotone fa-eye\" style=\"font-size: 20px;\"></i> ");
                builder.OpenElement(52, "span");
                builder.AddAttribute(53, "class", "text-gray fs-10px");
                builder.AddContent(54, " \u00A0\u00A0");
                builder.AddContent(55, Magazam.GoruntulenmeSay);
                builder.AddMarkupContent(56, " görüntülenme ");
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(57, "\r\n                ");
            builder.OpenElement(58, "div");
            builder.AddAttribute(59, "style", "margin-top: 15px;text-align: center;border-radius: 25px;");
            builder.OpenElement(60, "div");
            builder.OpenElement(61, "label");
            builder.AddAttribute(62, "class", "form-label");
            builder.AddAttribute(63, "style", "color: var(--bs-emphasis-color);");
            builder.AddContent(64, cariDto.CariAdi);
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(65, "\r\n                    ");
            builder.OpenElement(66, "div");
            builder.OpenElement(67, "label");
            builder.AddAttribute(68, "class", "form-label");
            builder.AddAttribute(69, "style", "color: var(--bs-emphasis-color);font-weight: bold;font-size: 14px;");
            builder.AddContent(70, cariDto.Ad);
            builder.AddContent(71, "  ");
            builder.AddContent(72, cariDto.Soyad);
            builder.CloseElement();
            builder.AddMarkupContent(73, "\r\n                        ");
            builder.OpenElement(74, "div");
            builder.AddAttribute(75, "style", "margin-bottom: 20px;");
            builder.OpenElement(76, "button");
            // The lambda reads cariDto.Gsm when the button is clicked, not when it is rendered, so
            // it dials whatever number has loaded by then. TelefonAra adds the +90 prefix itself,
            // matching the "+90 " shown before the number further down.
            builder.AddAttribute(77, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, (MouseEventArgs args) => TelefonAra(cariDto.Gsm)));
            builder.AddAttribute(78, "class", "btn btn-primary");
            builder.AddAttribute(79, "type", "button");
            builder.AddAttribute(80, "style", "color: var(--bs-btn-border-color);background: #0097a2;font-weight: bold;");
            builder.AddMarkupContent(81, "<i class=\"icon ion-ios-telephone\" style=\"background: #ffffff;color: var(--bs-success);border-radius: 50px;padding-bottom: 5px;padding-right: 10px;padding-left: 10px;font-size: 18px;height: 50px;min-height: 15px;width: 50px;padding-top: 5px;\"></i>\u00A0 \u00A0 Hemmen Ara\u00A0 \u00A0\u00A0\r\n                            ");
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(82, "\r\n                        ");
            builder.OpenElement(83, "div");
            builder.OpenElement(84, "label");
            builder.AddAttribute(85, "class", "form-label");
            builder.AddAttribute(86, "style", "color: var(--bs-emphasis-color);padding-top: 0px;padding-right: 25px;padding-left: 25px;");
            builder.AddContent(87, cariDto.CariAdres);
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(88, "\r\n                        ");
            builder.OpenElement(89, "div");
            builder.OpenElement(90, "label");
            builder.AddAttribute(91, "class", "form-label");
            builder.AddAttribute(92, "style", "color: var(--bs-emphasis-color);font-weight: bold;");
            builder.AddContent(93, cariDto.CariIlce);
            builder.AddContent(94, " / ");
            builder.AddContent(95, cariDto.CariIl);
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(96, "\r\n\r\n                        ");
            builder.OpenElement(97, "div");
            builder.OpenElement(98, "label");
            builder.AddAttribute(99, "class", "form-label");
            builder.AddAttribute(100, "style", "color: var(--bs-emphasis-color);font-weight: bold;");
            builder.AddContent(101, "+90 ");
            builder.AddContent(102, cariDto.Gsm);
            builder.CloseElement();
            builder.CloseElement();
            // The landline row is emitted only when the landline value is not null, empty or
            // whitespace. A mobile number, by contrast, is always rendered even if blank.
            if (!string.IsNullOrWhiteSpace(cariDto.CariSabitTelefon))
            {
                builder.OpenElement(103, "div");
                builder.OpenElement(104, "label");
                builder.AddAttribute(105, "class", "form-label");
                builder.AddAttribute(106, "style", "color: var(--bs-emphasis-color);font-weight: bold;");
                builder.AddContent(107, "+90 ");
                builder.AddContent(108, cariDto.CariSabitTelefon);
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.OpenElement(109, "div");
            builder.OpenElement(110, "label");
            builder.AddAttribute(111, "class", "form-label");
            builder.AddAttribute(112, "style", "color: var(--bs-emphasis-color);");
            builder.AddContent(113, cariDto.CariEmail);
            builder.CloseElement();
            builder.CloseElement();
            // These five closes end, in order, the contact block, the text wrapper, the column,
            // the row and the card div from sequence 35. The container from sequence 0 is still
            // open.
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(114, "\r\n    ");

            // Tab buttons
            builder.OpenElement(115, "div");
            builder.AddAttribute(116, "class", "text-start");
            builder.AddAttribute(117, "style", "margin-top: 10px;margin-bottom: 0px;");
            builder.OpenElement(118, "div");
            builder.AddAttribute(119, "class", "col text-center");
            builder.OpenElement(120, "div");
            builder.AddAttribute(121, "class", "btn-group px-6");
            builder.AddAttribute(122, "role", "group");
            builder.AddAttribute(123, "aria-label", "Basic outlined example");
            builder.AddAttribute(124, "style", "margin-bottom: 10px;border-style: none;");
            builder.OpenElement(125, "button");
            // Handlers are passed as method groups. EventCallback.Factory.Create binds them to
            // this component, so Blazor re-renders it after each click in addition to the
            // StateHasChanged inside the handler.
            builder.AddAttribute(126, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, BtnHakkimizdaClick));
            builder.AddAttribute(127, "class", "btn btn-outline-primary");
            builder.AddAttribute(128, "type", "button");
            builder.AddAttribute(129, "style", "background: var(--bs-body-bg);border-style: none;font-size: 13px;border-bottom-left-radius: 15px;");
            builder.AddMarkupContent(130, "Hakkımızda\u00A0");
            builder.CloseElement();
            builder.AddMarkupContent(131, "\r\n                ");
            builder.OpenElement(132, "button");
            builder.AddAttribute(133, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, BtnGaleriClick));
            builder.AddAttribute(134, "class", "btn btn-outline-primary");
            builder.AddAttribute(135, "type", "button");
            builder.AddAttribute(136, "style", "background: var(--bs-body-bg);border-style: none;font-size: 13px;");
            builder.AddContent(137, "Galeri");
            builder.CloseElement();
            // GetValueOrDefault treats a null IsTasimaAktif as false, so this tab is hidden until
            // a loaded store has the flag set to true. Because BtnNakliyeClick is wired only here,
            // the Nakliye panel cannot be opened without this button.
            if (Magazam.IsTasimaAktif.GetValueOrDefault())
            {
                builder.OpenElement(138, "button");
                builder.AddAttribute(139, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, BtnNakliyeClick));
                builder.AddAttribute(140, "class", "btn btn-outline-primary");
                builder.AddAttribute(141, "type", "button");
                builder.AddAttribute(142, "style", "background: var(--bs-body-bg);border-style: none;font-size: 13px;");
                builder.AddContent(143, "Nakliye");
                builder.CloseElement();
            }
            builder.OpenElement(144, "button");
            builder.AddAttribute(145, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, BtnPuanlamaClick));
            builder.AddAttribute(146, "class", "btn btn-outline-primary");
            builder.AddAttribute(147, "type", "button");
            builder.AddAttribute(148, "style", "background: var(--bs-body-bg);border-style: none;font-size: 13px;border-bottom-right-radius: 15px;border-top-right-radius: 50px;");
            builder.AddMarkupContent(149, "Değerlendirme");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            // This close ends the container opened at sequence 0, so the header, profile card and
            // tab bar share one container. The panels that follow are siblings of it.
            builder.CloseElement();

            // The default panel shows the store description, then the user's subcategories grouped
            // under their parent categories.
            if (ShowHakkimizda)
            {
                builder.OpenElement(150, "div");
                builder.AddAttribute(151, "class", "container rounded pt-2");
                builder.AddAttribute(152, "style", "background: var(--bs-tertiary-color);margin-top: -10px;min-height:350px;");
                builder.OpenElement(153, "div");
                builder.AddAttribute(154, "style", "background: var(--bs-primary);border-radius: 10px;padding: 25px;padding-top: 25px;padding-bottom: 25px;padding-right: 25px;padding-left: 25px;margin-right: 25px;margin-left: 25px;");
                builder.OpenElement(155, "div");
                builder.AddAttribute(156, "class", "row");
                builder.OpenElement(157, "div");
                builder.AddAttribute(158, "class", "col");
                builder.OpenElement(159, "label");
                builder.AddAttribute(160, "class", "col-form-label");
                builder.AddAttribute(161, "style", "height:100%;width: 100%;color: var(--bs-primary-text-emphasis);");
                builder.AddContent(162, Magazam.MagazaAciklama);
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(163, "\r\n            ");
                builder.OpenElement(164, "div");
                builder.AddAttribute(165, "class", "row");
                builder.OpenElement(166, "div");
                builder.AddAttribute(167, "class", "col");
                // The services heading and lists appear only when at least one subcategory loaded.
                // KategoriList is derived from this same list right after it is fetched, and it
                // supplies the headings and their order.
                if (AltKategoriList != null && AltKategoriList.Count() > 0)
                {
                    builder.AddMarkupContent(168, "<h5>Hizmetler:</h5>");
                    foreach (Kategori kategori in KategoriList)
                    {
                        builder.OpenElement(169, "h6");
                        builder.AddContent(170, kategori.KategoriAdi);
                        builder.AddContent(171, ":");
                        builder.CloseElement();
                        builder.AddMarkupContent(172, "\r\n                            ");
                        builder.OpenElement(173, "ul");
                        builder.AddAttribute(174, "class", "list");
                        // Each category lists the subcategories whose KategoriId equals its Id.
                        // For example, subcategories with KategoriId 3, 3 and 5 give two headings,
                        // the first with two items and the second with one. ToList takes the
                        // filtered items before the inner loop runs.
                        foreach (AltKategori altKategori in AltKategoriList.Where(a => a.KategoriId == kategori.Id).ToList())
                        {
                            builder.OpenElement(175, "li");
                            builder.AddAttribute(176, "class", "text-info");
                            builder.AddContent(177, altKategori.AltKategoriAdi);
                            builder.CloseElement();
                        }
                        builder.CloseElement();
                    }
                }
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }

            // The transport panel shows an estimated departure, the departure city, any
            // intermediate stops and the arrival city from the store record.
            if (ShowNakliye)
            {
                builder.OpenElement(178, "div");
                builder.AddAttribute(179, "class", "container rounded pt-2");
                builder.AddAttribute(180, "style", "background: var(--bs-tertiary-color);margin-top: -10px;min-height:350px;");
                builder.OpenElement(181, "div");
                builder.AddAttribute(182, "style", "background: var(--bs-primary);border-radius: 10px;padding: 25px;padding-top: 25px;padding-bottom: 25px;padding-right: 25px;padding-left: 25px;margin-right: 25px;margin-left: 25px;");
                builder.OpenElement(183, "div");
                builder.AddAttribute(184, "class", "row");
                builder.OpenElement(185, "div");
                builder.AddAttribute(186, "class", "col-12 px-2");
                builder.OpenElement(187, "p");
                builder.AddAttribute(188, "style", "color:black;font-size:0.8em;");
                builder.AddMarkupContent(189, "Tahmini Kalkış: ");
                builder.OpenElement(190, "strong");
                // The estimated departure is the activation time plus two days, with the clock
                // time kept. An activation at 09:15 shows the date two days later at 09:15,
                // formatted day.month.year then hour:minute.
                builder.AddContent(191, Magazam.TasimaAktivasyonTarih.Value.AddDays(2).ToString("dd.MM.yyyy HH:mm"));
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(192, "\r\n                    ");
                builder.OpenElement(193, "p");
                builder.AddAttribute(194, "style", "color:blue;font-size:0.8em;");
                builder.AddMarkupContent(195, "Kalkış : ");
                builder.AddContent(196, Magazam.KalkisSehir);
                builder.CloseElement();
                // Intermediate stops are stored as one comma-separated string. Split(",") gives
                // one list item per piece with no trimming, so "A,B" yields "A" and "B", while "A,
                // B" yields "A" and " B". The block is skipped when the string is null or empty.
                if (!string.IsNullOrEmpty(Magazam.AraSehirler))
                {
                    builder.AddMarkupContent(197, "<span class=\"badge\" style=\"color:orange; margin-top:-5px;\">Ara Durak(lar)</span>");
                    string[] araSehirler = Magazam.AraSehirler.Split(",");
                    builder.OpenElement(198, "ul");
                    foreach (string sehir in araSehirler)
                    {
                        builder.OpenElement(199, "li");
                        builder.AddAttribute(200, "class", "badge");
                        builder.AddAttribute(201, "style", "color:orange; margin-top:-5px;");
                        builder.AddContent(202, sehir);
                        builder.CloseElement();
                    }
                    builder.CloseElement();
                }
                builder.OpenElement(203, "p");
                builder.AddAttribute(204, "style", "color:#990000; font-size:0.8em;");
                builder.AddMarkupContent(205, "Varış : ");
                builder.AddContent(206, Magazam.VarisSehir);
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }

            // The rating panel shows the account's score in large type with a star when Puan has a
            // value, and a placeholder message otherwise.
            if (ShowPuanlama)
            {
                builder.OpenElement(207, "div");
                builder.AddAttribute(208, "class", "container rounded pt-2");
                builder.AddAttribute(209, "style", "background: var(--bs-tertiary-color);margin-top: -10px;border-radius: 0px; min-height:350px;");
                builder.OpenElement(210, "div");
                builder.AddAttribute(211, "style", "background: var(--bs-primary);border-radius: 10px;padding: 25px;padding-top: 25px;padding-bottom: 25px;padding-right: 25px;padding-left: 25px;margin-right: 25px;margin-left: 25px;");
                builder.OpenElement(212, "div");
                builder.AddAttribute(213, "class", "row h-100");
                // A score of 0 still has a value and is shown as 0. Only a null Puan falls through
                // to the message.
                if (cariDto.Puan.HasValue)
                {
                    builder.OpenElement(214, "div");
                    builder.AddAttribute(215, "class", "col-12");
                    builder.AddAttribute(216, "style", "text-align: center;");
                    builder.OpenElement(217, "label");
                    builder.AddAttribute(218, "class", "form-label");
                    builder.AddAttribute(219, "style", "height:100%; color: var(--bs-primary-text-emphasis);font-size: 46px;");
                    builder.AddContent(220, cariDto.Puan);
                    builder.CloseElement();
                    builder.AddMarkupContent(221, "<i class=\"icon ion-star\" style=\"font-size: 51px;color: var(--bs-orange);\"></i>");
                    builder.CloseElement();
                }
                else
                {
                    builder.AddMarkupContent(222, "<p class=\"text-success\">Puanlama Bulunmuyor...</p>");
                }
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }

            // The gallery panel renders one clickable card per approved picture, or a message when
            // the list is empty. This includes the case where the picture call failed and the list
            // stayed at its initial empty value.
            if (ShowGaleri)
            {
                builder.OpenElement(223, "div");
                builder.AddAttribute(224, "class", "container rounded pt-2 pb-2");
                builder.AddAttribute(225, "style", "margin-top: -10px;border-radius: 0px; background: var(--bs-tertiary-color);");
                builder.OpenElement(226, "div");
                builder.AddAttribute(227, "style", "background: var(--bs-primary);border-radius: 10px;padding-top: 10px;padding-bottom: 10px;padding-right: 25px;padding-left: 25px;margin-right: 25px;margin-left: 25px;margin-bottom:10px;");
                builder.OpenElement(228, "div");
                builder.AddAttribute(229, "class", "card mt-0 border-0 ");
                builder.AddAttribute(230, "style", "background: transparent");
                builder.OpenElement(231, "div");
                builder.AddAttribute(232, "class", "card-body");
                if (Pictures.Count() > 0)
                {
                    foreach (GardaNor.DAL.Models.Picture pic in Pictures)
                    {
                        builder.OpenElement(233, "div");
                        builder.AddAttribute(234, "class", "text-center align-items-center mx-2 my-1");
                        builder.AddAttribute(235, "style", "padding-left: 0;padding-right: 0;text-align: center;position: relative;");
                        builder.OpenElement(236, "a");
                        // The lambda captures the loop variable pic. C# gives each foreach
                        // iteration its own variable, so every image opens its own URL in the
                        // viewer rather than the last one's.
                        builder.AddAttribute(237, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => FotoAc(pic.PictureUrl)));
                        builder.OpenElement(238, "img");
                        builder.AddAttribute(239, "class", "card-img-top border-2 rounded-3 p-2 ");
                        builder.AddAttribute(240, "src", pic.PictureUrl);
                        builder.AddAttribute(241, "style", "border-radius: 20px;  display: block;");
                        builder.CloseElement();
                        builder.AddMarkupContent(242, "\r\n\r\n                                    ");
                        // This icon badge is positioned absolutely in the top-right corner of the
                        // image. That works because the wrapper div above sets position: relative.
                        builder.AddMarkupContent(243, "<div style=\"position: absolute;top: 10px;right: 10px;background-color: rgba(0, 0, 0, 0.7); color: #fff; padding: 5px 10px; font-size: 14px;\"><i class=\"fa-solid fa-maximize\"></i></div>");
                        builder.CloseElement();
                        builder.CloseElement();
                    }
                }
                else
                {
                    builder.AddMarkupContent(244, "<p class=\"text-success\">Fotoğraf Bulunmuyor...</p>");
                }
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }

            // Full-screen picture viewer
            builder.OpenElement(245, "div");
            // The viewer is always in the tree, and only its display style switches between flex
            // and none. Opening or closing it therefore changes one attribute instead of inserting
            // or removing elements.
            builder.AddAttribute(246, "class", "map-overlay p-3");
            builder.AddAttribute(247, "style", "display: " + (ShowPicture ? "flex" : "none") + ";");
            builder.OpenElement(248, "img");
            // Starts as an empty string and keeps the last opened URL after the viewer is closed.
            builder.AddAttribute(249, "src", SelectedPictureUrl);
            builder.AddAttribute(250, "alt", "Image 1");
            builder.AddAttribute(251, "style", "width: 100%");
            builder.AddAttribute(252, "class", "rounded-1");
            builder.CloseElement();
            builder.AddMarkupContent(253, "\r\n    <br><br>\r\n    ");
            builder.OpenElement(254, "button");
            builder.AddAttribute(255, "class", "btn btn-white mb-1 px-4 x-button");
            // The close button calls FotoKapat, which hides the overlay without clearing the image
            // source.
            builder.AddAttribute(256, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, FotoKapat));
            builder.AddMarkupContent(257, "<i class=\"fa-regular fa-circle-xmark\" style=\"font-size:35px;\"></i>");
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(258, "\r\n");

            // Loading overlay
            builder.OpenElement(259, "div");
            builder.AddAttribute(260, "class", "loading-overlay");
            // Uses the same always-present pattern as the viewer. The very large z-index keeps the
            // animation above the rest of the page while IsLoading is true.
            builder.AddAttribute(261, "style", "display: " + (IsLoading ? "flex" : "none") + "; z-index: 10000000;");
            builder.AddMarkupContent(262, "<lottie-player src=\"/assets/gardanor_transparent.json\" background=\"Transparent\" speed=\"1\" style=\"width: 300px; height: 300px\" direction=\"1\" mode=\"normal\" loop autoplay></lottie-player>");
            builder.CloseElement();
        }

        /// <summary>
        /// Runs whenever parameters are set and only writes UserId to the console. No data is
        /// loaded here.
        /// </summary>
        protected override void OnParametersSet()
        {
            Console.WriteLine($"The value of Testing is " + UserId);
        }

        /// <summary>
        /// Loads all page data in a fixed sequence, awaiting each step before the next. A result is
        /// used only when the response is non-null and IsSuccess. A failed step leaves its field at
        /// the initial empty value and the next step still runs. An exception instead ends the
        /// sequence, leaving every later field at its default.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            try
            {
                // The explicit StateHasChanged renders the loading overlay before the first await,
                // so the overlay is visible while the calls below are pending.
                IsLoading = true;
                StateHasChanged();
                // SecureStorage is read inside a thread-pool task, and the awaited result becomes
                // the header's category text.
                KategoriAdi = await Task.Run(async () =>
                {
                    return await SecureStorage.Default.GetAsync("KategoriAdi");
                });
                ResponseDto responsemagaza = await _MagazaService.GetMagazaByUser<ResponseDto>(UserId);
                if (responsemagaza != null && responsemagaza.IsSuccess)
                {
                    // Result is an object. Convert.ToString turns it into its string form, and
                    // Json.NET parses that into a Magaza that replaces the empty placeholder, so
                    // Result has to stringify to the store's JSON.
                    Magazam = JsonConvert.DeserializeObject<Magaza>(Convert.ToString(responsemagaza.Result));
                    // Registers a view for this store id on the server. Only when that call
                    // reports success is the local count raised, so the page shows the new total
                    // without fetching the store again. A count of 41 becomes 42, and a null count
                    // becomes 1.
                    ResponseDto goruntulenmeResponse = await _MagazaService.MagazaGoruntulenmeSay<ResponseDto>(Magazam.Id);
                    if (goruntulenmeResponse != null && goruntulenmeResponse.IsSuccess)
                    {
                        if (Magazam.GoruntulenmeSay != null)
                            Magazam.GoruntulenmeSay += 1;
                        else
                            Magazam.GoruntulenmeSay = 1;
                    }
                }
                // Fetches the account record for the same UserId. On success it replaces the empty
                // cariDto, including any profile picture URL the record carries.
                ResponseDto cariresponse = await _MuhasebeService.GetCariById<ResponseDto>(UserId);
                if (cariresponse != null && cariresponse.IsSuccess)
                {
                    cariDto = JsonConvert.DeserializeObject<CariDto>(Convert.ToString(cariresponse.Result));
                }

                // Pictures must load after the account record. The chosen profile picture is
                // written into cariDto, and the account deserialisation replaces that whole
                // object, so reversing the order would drop the URL.
                ResponseDto picresponse = await _MagazaService.GetApprovedPictursByUser<ResponseDto>(UserId);

                if (picresponse != null && picresponse.IsSuccess)
                {
                    Pictures = JsonConvert.DeserializeObject<List<GardaNor.DAL.Models.Picture>>(Convert.ToString(picresponse.Result));
                    // The first picture flagged IsProfilePicture becomes the avatar, and with none
                    // flagged a fixed placeholder image is used. If the picture call fails,
                    // neither branch runs and ProfilePicUrl stays as the account record delivered
                    // it.
                    if (Pictures.Any(a => a.IsProfilePicture))
                    {
                        cariDto.ProfilePicUrl = Pictures.FirstOrDefault(a => a.IsProfilePicture)?.PictureUrl;
                    }
                    else
                    {
                        cariDto.ProfilePicUrl = "https://storage.photohost.example/img/no_avatar.jpg";
                    }
                }
               
                ResponseDto akresponse = await _KategoriService.Get_AltKategoriByUser<ResponseDto>(UserId);
                if (akresponse!=null && akresponse.IsSuccess)
                {
                    // The null check below is needed because deserialising a null result produces
                    // a null list, not an empty one.
                    AltKategoriList = JsonConvert.DeserializeObject<List<AltKategori>>(Convert.ToString(akresponse.Result));

                    if (AltKategoriList != null && AltKategoriList.Count() > 0)
                    {
                        // DistinctBy keeps the first subcategory for each KategoriId and takes its
                        // Kategori object. KategoriList therefore follows the order in which each
                        // parent id first appears; for KategoriId values 5, 3, 5 it holds the
                        // category for 5, then the one for 3.
                        KategoriList = AltKategoriList.DistinctBy(a => a.KategoriId).Select(a => a.Kategori).ToList();
                    }
                }

                // Hides the overlay and renders everything loaded above in one pass.
                IsLoading = false;
                StateHasChanged();
            }
            catch (Exception ex)
            {
                // On any exception the overlay is hidden and the page is rendered with whatever
                // loaded so far. The exception is reported through App Center Crashes and not
                // rethrown, so the page stays usable.
                IsLoading = false;
                StateHasChanged();
                Crashes.TrackError(ex);
            }

        }

        /// <summary>
        /// Opens the device dialer with +90 put before the stored number, so a stored number N is
        /// dialled as +90N. If the platform has no dialer, a toast alert is shown instead. Every
        /// exception is caught and reported, because an async void method has no task through which
        /// the caller could observe a failure.
        /// </summary>
        private async void TelefonAra(string gsmNo)
        {

            try
            {
                bool isSupported = PhoneDialer.Default.IsSupported;
                if (isSupported)
                {
                    PhoneDialer.Default.Open("+90" + gsmNo);
                }
                else
                {
                    await Swal.FireAsync(new SweetAlertOptions
                    {
                        Title = $"Üzgünüz..",
                        Text = "Telefonunuz Bu Aramayı desteklemiyor. Numarayı kaydettikten sonra arayabilirsiniz.",
                        Icon = SweetAlertIcon.Info,
                        Toast = true,
                        ConfirmButtonColor = "#053828",
                        ConfirmButtonText = "Tamam",
                    });
                    // Requests a re-render once the alert call has completed.
                    StateHasChanged();
                }

            }
            catch (Exception ex)
            {
                // Dialer and alert failures are only reported to App Center; the user sees no
                // error.
                Crashes.TrackError(ex);
            }
        }
        /// <summary>
        /// Each tab handler sets its own flag and clears the other three, so at most one panel is
        /// rendered at a time. StateHasChanged then requests the re-render.
        /// </summary>
        private void BtnGaleriClick()
        {
            ShowHakkimizda = false;
            ShowGaleri = true;
            ShowPuanlama = false;
            ShowNakliye = false;
            StateHasChanged();
        }
        /// <summary>
        /// Switches to the rating panel, which shows either the score or a message.
        /// </summary>
        private void BtnPuanlamaClick()
        {
            ShowHakkimizda = false;
            ShowGaleri = false;
            ShowPuanlama = true;
            ShowNakliye = false;
            StateHasChanged();
        }
        /// <summary>
        /// Restores the initial state, in which the description and services panel is shown.
        /// </summary>
        private void BtnHakkimizdaClick()
        {
            ShowHakkimizda = true;
            ShowGaleri = false;
            ShowPuanlama = false;
            ShowNakliye = false;
            StateHasChanged();
        }
        /// <summary>
        /// Reachable only through the Nakliye button, which is rendered only when IsTasimaAktif is
        /// true. The panel it opens reads TasimaAktivasyonTarih.
        /// </summary>
        private void BtnNakliyeClick()
        {
            ShowNakliye = true;
            ShowHakkimizda = false;
            ShowGaleri = false;
            ShowPuanlama = false;
            StateHasChanged();
        }
        /// <summary>
        /// Hides the viewer but leaves SelectedPictureUrl set. The next FotoAc call replaces it
        /// before showing the viewer again.
        /// </summary>
        private void FotoKapat()
        {
            ShowPicture = false;
            StateHasChanged();
        }
        /// <summary>
        /// Sets the URL and shows the viewer, so both changes appear in the same render. Each
        /// gallery image calls this with its own URL.
        /// </summary>
        private void FotoAc(string picUrl)
        {
            ShowPicture = true;
            SelectedPictureUrl = picUrl;
            StateHasChanged();
        }

    }
}
