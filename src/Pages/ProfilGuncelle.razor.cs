/*
 * Renders and drives the /ProfilGuncelle page through a hand-written render tree.
 * OnInitializedAsync reads UserData from SecureStorage and loads the province list and the
 * account's CariDto. From that record it fills UserDto, TcDogrulanmadi, the service switch and the
 * district and neighbourhood lists. BuildRenderTree then shows one of two EditForms: a short name
 * form bound to UserDto while Cari.IsProfilCari is false, or a billing form bound to Cari once
 * CariEtkinlestir has set that flag. In the billing form, the number field, birth-year field and
 * check button depend on TcDogrulanmadi, which TcDogrula clears and UpdateCari checks before
 * saving. The saving and checking handlers raise IsLoading and call StateHasChanged around their
 * requests, while OnChangeIl and OnChangeIlce fetch lists without the overlay.
 */
using System.Linq.Expressions;
using CurrieTechnologies.Razor.SweetAlert2;
using Gardanor.Mobile.Services.IServices;
using GardaNor.DAL;
using GardaNor.DAL.Dto.Requests;
using GardaNor.DAL.Dto.Responses;
using GardaNor.DAL.Models;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Maui.Storage;
using Newtonsoft.Json;
using Syncfusion.Blazor.Buttons;
using Syncfusion.Blazor.DropDowns;
using SfTextBox = Syncfusion.Blazor.Inputs.SfTextBox;
using SfMaskedTextBox = Syncfusion.Blazor.Inputs.SfMaskedTextBox;

namespace Gardanor.Mobile.Pages
{
    /// <summary>
    /// Reached at /ProfilGuncelle. The delete button leaves for /Uyeliksil and a saved billing form
    /// leaves for /MyServices, both with a full reload.
    /// </summary>
    [Route("/ProfilGuncelle")]
    public class ProfilGuncelle : ComponentBase
    {
        /// <summary>
        /// CSS classes given to every ValidationMessage that AddValidationMessage builds, so each
        /// field's error appears as a white, rounded box under that field.
        /// </summary>
        private const string ValidationClass = "text-danger bg-white rounded-5 px-2 mt-1";
        /// <summary>
        /// Badge markup placed beside the name, surname and number labels of the billing form, only
        /// while TcDogrulanmadi is false, that is after a stored or freshly confirmed check.
        /// </summary>
        private const string VerifiedBadge = "<span class=\"badge text-warning\"><i class=\"fa-regular fa-circle-check\" style=\"font-size:15px;\"></i> Dogrulandı</span>";
        /// <summary>
        /// Stylesheet emitted as raw markup at the end of every render. The custom-iOS rules size
        /// and colour the service switch, whose CssClass is custom-iOS. The unscoped
        /// .e-switch-inner rule reaches any Syncfusion switch on the page. The radio-wrapper rules
        /// cover the e-success, e-info, e-warning and e-danger variants.
        /// </summary>
        private const string StyleMarkup = """
<style>
    .e-radio-wrapper.e-success .e-radio:checked + label::after { /* csslint allow: adjoining-classes */
        background-color: #689f38;
        color: #689f38;
    }

    .e-radio-wrapper.e-success .e-radio:checked:focus + label::after,
    .e-radio-wrapper.e-success .e-radio:checked + label:hover::after { /* csslint allow: adjoining-classes */
        background-color: #449d44;
    }

    .e-radio-wrapper.e-success .e-radio:checked + ::before {
        border-color: #689f38;
        background-color: #fff;
    }

    .e-radio-wrapper.e-success .e-radio:checked:focus + ::before,
    .e-radio-wrapper.e-success .e-radio:checked + label:hover::before { /* csslint allow: adjoining-classes */
        border-color: #449d44;
    }

    .e-radio-wrapper.e-success .e-radio + label:hover::before {
        border-color: #b1afaf;
    }

    .e-radio-wrapper.e-info .e-radio:checked + label::after { /* csslint allow: adjoining-classes */
        background-color: #2196f3;
        color: #2196f3;
    }

    .e-radio-wrapper.e-info .e-radio:checked:focus + label::after,
    .e-radio-wrapper.e-info .e-radio:checked + label:hover::after { /* csslint allow: adjoining-classes */
        background-color: #0b7dda;
    }

    .e-radio-wrapper.e-info .e-radio:checked + label::before {
        border-color: #2196f3;
        background-color: #fff;
    }

    .e-radio-wrapper.e-info .e-radio:checked:focus + label::before,
    .e-radio-wrapper.e-info .e-radio:checked + label:hover::before {
        border-color: #0b7dda;
    }

    .e-radio-wrapper.e-info .e-radio + label:hover::before {
        border-color: #b1afaf;
    }

    .e-radio-wrapper.e-warning .e-radio:checked + label::after { /* csslint allow: adjoining-classes */
        background-color: #ef6c00;
        color: #ef6c00;
    }

    .e-radio-wrapper.e-warning .e-radio:checked:focus + label::after,
    .e-radio-wrapper.e-warning .e-radio:checked + label:hover::after { /* csslint allow: adjoining-classes */
        background-color: #cc5c00;
    }

    .e-radio-wrapper.e-warning .e-radio:checked + label::before {
        border-color: #ef6c00;
        background-color: #fff;
    }

    .e-radio-wrapper.e-warning .e-radio:checked:focus + label::before,
    .e-radio-wrapper.e-warning .e-radio:checked + label:hover::before {
        border-color: #cc5c00;
    }

    .e-radio-wrapper.e-warning .e-radio + label:hover::before {
        border-color: #b1afaf;
    }

    .e-radio-wrapper.e-danger .e-radio:checked + label::after { /* csslint allow: adjoining-classes */
        background-color: #d84315;
        color: #d84315;
    }

    .e-radio-wrapper.e-danger .e-radio:checked:focus + label::after,
    .e-radio-wrapper.e-danger .e-radio:checked + label:hover::after { /* csslint allow: adjoining-classes */
        background-color: #ba330a;
    }

    .e-radio-wrapper.e-danger .e-radio:checked + label::before {
        border-color: #d84315;
        background-color: #fff;
    }

    .e-radio-wrapper.e-danger .e-radio:checked:focus + label::before,
    .e-radio-wrapper.e-danger .e-radio:checked + label:hover::before {
        border-color: #ba330a;
    }

    .e-radio-wrapper.e-danger .e-radio + label:hover::before {
        border-color: #b1afaf;
    }

    /* iOS Switch */
    .e-switch-wrapper.custom-iOS .e-switch-inner.e-switch-active,
    .e-switch-wrapper.custom-iOS:hover .e-switch-inner.e-switch-active .e-switch-on {
        background-color: #66FF00;
        border-color: #FFF;
        margin-right: 40px;
    }

    .e-switch-wrapper.custom-iOS {
        width: 85px;
        height: 30px;
    }

        .e-switch-wrapper.custom-iOS .e-switch-handle {
            width: 30px;
            height: 30px;
            background-color: #336600;
        }

            .e-switch-wrapper.custom-iOS .e-switch-handle.e-switch-active {
                margin-left: -32px;
            }

    .e-switch-inner {
        background-color: #66FF00;
        border-color: #FFF;
    }

</style>
""";

        /// <summary>
        /// Blazor injects these services after construction, so they are usable from
        /// OnInitializedAsync onward. Swal shows every toast on this page, _PttService serves the
        /// location lists, and _MuhasebeService loads and saves the record and runs the number
        /// check.
        /// </summary>
        [Inject] SweetAlertService Swal { get; set; }
        [Inject] IPttService _PttService { get; set; }
        [Inject] NavigationManager _NavManager { get; set; }
        [Inject] IMuhasebeService _MuhasebeService { get; set; }
        /// <summary>
        /// Record bound to the billing form and sent whole by every UpdateCari call. It starts as a
        /// fresh CariDto and is replaced by the loaded one, so until loading ends the form choice
        /// rests on a fresh object's IsProfilCari.
        /// </summary>
        CariDto Cari { get; set; } = new CariDto();
        /// <summary>
        /// Model of the short form. OnInitializedAsync copies Ad, Soyad, Gsm and Id into it from
        /// the loaded record, and UpdateUserProfile sends it.
        /// </summary>
        UserUpdateDto UserDto { get; set; } = new UserUpdateDto();
        /// <summary>
        /// Class given to the spinner span inside each button.
        /// </summary>
        string _spinnerClass = "";
        /// <summary>
        /// Session data read from the SecureStorage key UserData. Its UserId selects the record to
        /// load, and its AccessToken goes with the update, district and neighbourhood requests.
        /// After a successful activation or billing save it is replaced by the stored copy with
        /// Role set to Satici.
        /// </summary>
        UserData userData { get; set; } = new UserData();
        /// <summary>
        /// Birth year typed into the four-digit mask. Only TcDogrula reads it, and converts it to
        /// an int for the request.
        /// </summary>
        string DogumTarih { get; set; } = "";
        /// <summary>
        /// The three company-type choices. Their exact texts are compared in BuildCariForm,
        /// OnInitializedAsync, OnChangeSirketTuru and UpdateCari, so changing an entry here means
        /// changing those comparisons too.
        /// </summary>
        List<string> SirketTurleri = new List<string> { "Şahıs Şirketi", "Tüzel Şirket", "Vergi Mukellefi Değil" };
        /// <summary>
        /// While true, the overlay built at the end of BuildRenderTree is displayed as flex instead
        /// of none.
        /// </summary>
        private bool IsLoading { get; set; }
        /// <summary>
        /// Dropdown sources that stay null until their request succeeds. Ilceler depends on the
        /// chosen province, and Mahalleler on both province and district.
        /// </summary>
        private List<string> Iller { get; set; }
        private List<string> Ilceler { get; set; }
        private List<string> Mahalleler { get; set; }
        /// <summary>
        /// Enable the district and neighbourhood dropdowns once their parent choice is known,
        /// whether loaded or picked. OnChangeIl clears EnableMahalle again when the province
        /// changes.
        /// </summary>
        private bool EnableIlce { get; set; }
        private bool EnableMahalle { get; set; }
        /// <summary>
        /// Shows the tax office field. It is false only after loading or picking the type Vergi
        /// Mukellefi Değil.
        /// </summary>
        private bool ShowVergiDairesi { get; set; }
        /// <summary>
        /// While true, it unlocks the name, surname and number boxes and hides the badges. For the
        /// two non-corporate types it also shows the birth-year box and the check button. Its
        /// default, false, is the locked state.
        /// </summary>
        private bool TcDogrulanmadi { get; set; }

        /// <summary>
        /// Builds the page card: a heading, one EditForm chosen by Cari.IsProfilCari, the
        /// activation button while that flag is false, and the delete button in both cases. The
        /// overlay and stylesheet follow outside the card. Sequence numbers are fixed per source
        /// position so the diff can match frames across renders, and the two form branches use
        /// separate ranges, 14–18 and 69–73.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Opens section, container, row, column, card and card-body. All six close after the
            // delete button.
            builder.OpenElement(0, "section");
            builder.AddAttribute(1, "class", "position-relative py-4 py-xl-5");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "container");
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "row d-flex justify-content-center");
            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "col-md-4 col-xl-4");
            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "card");
            builder.AddAttribute(10, "style", "background-color:#4D968B");
            builder.OpenElement(11, "div");
            builder.AddAttribute(12, "class", "card-body d-flex flex-column align-items-center text-center");
            builder.AddMarkupContent(13, "<p class=\"text-white text-center \"><strong>Profil Günelle</strong></p>");
            // The short form shows while the record is not yet a profile account. Its submit
            // reaches UpdateUserProfile only after the DataAnnotationsValidator inside it passes.
            if (!Cari.IsProfilCari)
            {
                builder.OpenComponent<EditForm>(14);
                builder.AddAttribute(15, "class", "text-center align-items-center");
                builder.AddAttribute(16, "Model", UserDto);
                builder.AddAttribute(17, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, UpdateUserProfile));
                // The lambda ignores the EditContext and returns BuildUserForm as a
                // RenderFragment, so the form body reads UserDto directly.
                builder.AddAttribute(18, "ChildContent", (RenderFragment<EditContext>)(context => BuildUserForm));
                builder.CloseComponent();
            }
            else
            {
                // Billing form bound to Cari. OnValidSubmit runs UpdateCari, which adds its own
                // number-confirmation check on top of the annotation rules.
                builder.OpenComponent<EditForm>(69);
                builder.AddAttribute(70, "class", "text-center align-items-center");
                builder.AddAttribute(71, "Model", Cari);
                builder.AddAttribute(72, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, UpdateCari));
                builder.AddAttribute(73, "ChildContent", (RenderFragment<EditContext>)(context => BuildCariForm));
                builder.CloseComponent();
            }
            // The activation button disappears once CariEtkinlestir succeeds, because
            // Cari.IsProfilCari then stays true.
            if (!Cari.IsProfilCari)
            {
                builder.OpenElement(325, "div");
                builder.AddAttribute(326, "class", "mb-3 mx-5");
                builder.OpenElement(327, "button");
                builder.AddAttribute(328, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CariEtkinlestir));
                builder.AddAttribute(329, "type", "button");
                builder.AddAttribute(330, "class", "btn btn-warning d-block w-100 ");
                builder.AddMarkupContent(331, "Hizmet Veren Hesabını Etkinleştir ");
                builder.OpenElement(332, "span");
                builder.AddAttribute(333, "class", _spinnerClass);
                builder.AddAttribute(334, "role", "status");
                builder.AddAttribute(335, "aria-hidden", "true");
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }
            // The delete button is emitted for both forms.
            builder.OpenElement(336, "div");
            builder.AddAttribute(337, "class", "mb-3 mx-5");
            builder.OpenElement(338, "button");
            builder.AddAttribute(339, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, DeleteMembership));
            builder.AddAttribute(340, "type", "button");
            builder.AddAttribute(341, "class", "btn btn-danger btn-lg d-block w-100 ");
            builder.AddMarkupContent(342, "Hesabı Sil");
            builder.CloseElement();
            builder.CloseElement();
            // These six closes end card-body, card, column, row, container and section, in that
            // order. Their count must match the six opens at the top, or the overlay below would
            // nest inside the card.
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // The overlay sits outside the section so it can cover the whole page. It is always
            // emitted, and only its display switches between flex and none with IsLoading.
            builder.OpenElement(344, "div");
            builder.AddAttribute(345, "class", "loading-overlay");
            builder.AddAttribute(346, "style", "display: " + (IsLoading ? "flex" : "none") + "; z-index: 10000000;");
            builder.AddMarkupContent(347, "<lottie-player src=\"/assets/gardanor_transparent.json\" background=\"Transparent\" speed=\"1\" style=\"width: 300px; height: 300px\" direction=\"1\" mode=\"normal\" loop autoplay></lottie-player>");
            builder.CloseElement();
            // The stylesheet is appended last on every render, after the overlay.
            builder.AddMarkupContent(349, StyleMarkup);
        }

        /// <summary>
        /// Body of the short form: the validator, upper-cased name and surname boxes, a read-only
        /// phone box and the submit button. Each binding takes three sequence numbers, for example
        /// 27, 28 and 29, so the next call starts three or more higher.
        /// </summary>
        private void BuildUserForm(RenderTreeBuilder builder)
        {
            builder.OpenComponent<DataAnnotationsValidator>(19);
            builder.CloseComponent();

            builder.OpenElement(21, "div");
            builder.AddAttribute(22, "class", "mb-3 mx-5 w-75");
            builder.AddMarkupContent(23, "<span class=\" text-white\">Adınız</span>");
            builder.OpenComponent<SfTextBox>(24);
            builder.AddAttribute(25, "class", "w-100  py-3 ");
            // OnInput stores the upper-cased text as it is typed, and the two-way binding below
            // also writes UserDto.Ad.
            builder.AddAttribute(26, "OnInput", EventCallback.Factory.Create<ChangeEventArgs>(this, OnInputUserAd));
            AddStringBinding(builder, 27, UserDto.Ad, value => UserDto.Ad = value, () => UserDto.Ad);
            builder.CloseComponent();
            // Region 31 keeps the message's inner sequence numbers 0–2 apart from this builder's
            // own numbers.
            AddValidationMessage(builder, 31, () => UserDto.Ad);
            builder.CloseElement();

            builder.OpenElement(35, "div");
            builder.AddAttribute(36, "class", "mb-3 mx-5 w-75");
            builder.AddMarkupContent(37, "<span class=\" text-white\">Soyadınız</span>");
            builder.OpenComponent<SfTextBox>(38);
            builder.AddAttribute(39, "class", "w-100  py-3 ");
            builder.AddAttribute(40, "OnInput", EventCallback.Factory.Create<ChangeEventArgs>(this, OnInputUserSoyad));
            AddStringBinding(builder, 41, UserDto.Soyad, value => UserDto.Soyad = value, () => UserDto.Soyad);
            builder.CloseComponent();
            AddValidationMessage(builder, 45, () => UserDto.Soyad);
            builder.CloseElement();

            builder.OpenElement(49, "div");
            builder.AddAttribute(50, "class", "mb-3 mx-5 w-75");
            builder.AddMarkupContent(51, "<span class=\" text-white\">Cep Tel.</span>");
            builder.OpenComponent<SfTextBox>(52);
            // The phone is shown but cannot be edited. Its loaded value still travels in UserDto
            // on submit.
            builder.AddAttribute(53, "Enabled", false);
            builder.AddAttribute(54, "class", "w-100  py-3 text-center");
            AddStringBinding(builder, 55, UserDto.Gsm, value => UserDto.Gsm = value, () => UserDto.Gsm);
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(59, "div");
            builder.AddAttribute(60, "class", "mb-3 mx-5");
            builder.OpenElement(61, "button");
            builder.AddAttribute(62, "type", "submit");
            builder.AddAttribute(63, "class", "btn btn-primary d-block w-100 ");
            builder.AddMarkupContent(64, "Güncelle ");
            builder.OpenElement(65, "span");
            builder.AddAttribute(66, "class", _spinnerClass);
            builder.AddAttribute(67, "role", "status");
            builder.AddAttribute(68, "aria-hidden", "true");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Body of the billing form. Which parts appear depends on TcDogrulanmadi, Cari.CariTipi
        /// and ShowVergiDairesi, and the location dropdowns open according to EnableIlce and
        /// EnableMahalle.
        /// </summary>
        private void BuildCariForm(RenderTreeBuilder builder)
        {
            builder.OpenComponent<DataAnnotationsValidator>(74);
            builder.CloseComponent();

            builder.OpenElement(76, "div");
            builder.AddAttribute(77, "class", "mb-3 mx-5 w-75");
            builder.AddMarkupContent(78, "<span class=\" text-white\">Adınız</span>");
            // The badge marks a confirmed name, and the same flag disables the box, so a confirmed
            // name cannot drift from the one that was checked.
            if (!TcDogrulanmadi)
            {
                builder.AddMarkupContent(79, VerifiedBadge);
            }
            builder.OpenComponent<SfTextBox>(80);
            builder.AddAttribute(81, "class", "w-100  py-3 ");
            builder.AddAttribute(82, "Enabled", TcDogrulanmadi);
            builder.AddAttribute(83, "OnInput", EventCallback.Factory.Create<ChangeEventArgs>(this, OnInputAd));
            AddStringBinding(builder, 84, Cari.Ad, value => Cari.Ad = value, () => Cari.Ad);
            builder.CloseComponent();
            AddValidationMessage(builder, 88, () => Cari.Ad);
            builder.CloseElement();

            builder.OpenElement(92, "div");
            builder.AddAttribute(93, "class", "mb-3 mx-5 w-75");
            builder.AddMarkupContent(94, "<span class=\" text-white\">Soyadınız</span>");
            if (!TcDogrulanmadi)
            {
                builder.AddMarkupContent(95, VerifiedBadge);
            }
            builder.OpenComponent<SfTextBox>(96);
            builder.AddAttribute(97, "class", "w-100  py-3 ");
            builder.AddAttribute(98, "Enabled", TcDogrulanmadi);
            builder.AddAttribute(99, "OnInput", EventCallback.Factory.Create<ChangeEventArgs>(this, OnInputSoyad));
            AddStringBinding(builder, 100, Cari.Soyad, value => Cari.Soyad = value, () => Cari.Soyad);
            builder.CloseComponent();
            AddValidationMessage(builder, 104, () => Cari.Soyad);
            builder.CloseElement();

            builder.OpenElement(108, "div");
            builder.AddAttribute(109, "class", "mb-3 mx-5 w-75");
            builder.AddMarkupContent(110, "<span class=\" text-white\">Cep Tel.</span>");
            builder.OpenComponent<SfMaskedTextBox>(111);
            builder.AddAttribute(112, "Enabled", false);
            builder.AddAttribute(113, "class", "w-100  py-3");
            // Ten-digit mask in the (000) 000-00-00 pattern. The box is disabled like the short
            // form's phone box.
            builder.AddAttribute(114, "Mask", "(000) 000-00-00");
            AddStringBinding(builder, 115, Cari.Gsm, value => Cari.Gsm = value, () => Cari.Gsm);
            builder.CloseComponent();
            AddValidationMessage(builder, 119, () => Cari.Gsm);
            builder.CloseElement();

            builder.AddMarkupContent(122, "<hr>");
            builder.AddMarkupContent(123, "<span class=\" text-white\"><strong>Fatura Bilgileri</strong></span>");

            builder.OpenElement(124, "div");
            builder.AddAttribute(125, "class", "mb-3 mx-5 w-75 ");
            builder.AddMarkupContent(126, "<span class=\" text-white\">Şirket Türü</span><hr>");
            // Company type. The binding writes Cari.CariTipi, and the ValueChange child event runs
            // OnChangeSirketTuru to show or hide the tax office field.
            builder.OpenComponent<SfDropDownList<string, string>>(127);
            builder.AddAttribute(128, "Placeholder", "Lütfen Seçin");
            builder.AddAttribute(129, "DataSource", SirketTurleri);
            // The binding uses 130–132, so the ChildContent takes 133.
            AddStringBinding(builder, 130, Cari.CariTipi, value => Cari.CariTipi = value, () => Cari.CariTipi);
            builder.AddAttribute(133, "ChildContent", (RenderFragment)(events =>
            {
                events.OpenComponent<DropDownListEvents<string, string>>(134);
                events.AddAttribute(135, "ValueChange", EventCallback.Factory.Create<ChangeEventArgs<string, string>>(this, OnChangeSirketTuru));
                events.CloseComponent();
            }));
            builder.CloseComponent();
            AddValidationMessage(builder, 137, () => Cari.CariTipi);
            builder.CloseElement();

            // The company-name box shows only for Tüzel Şirket. For the other two types,
            // UpdateCari builds CariAdi from Ad and Soyad.
            if (Cari.CariTipi == "Tüzel Şirket")
            {
                builder.OpenElement(140, "div");
                builder.AddAttribute(141, "class", "mb-3 mx-5 w-75");
                builder.AddMarkupContent(142, "<span class=\" text-white\">Şirket Adı</span>");
                builder.OpenComponent<SfTextBox>(143);
                builder.AddAttribute(144, "class", "w-100  py-3 ");
                builder.AddAttribute(145, "OnInput", EventCallback.Factory.Create<ChangeEventArgs>(this, OnInputCariAdi));
                AddStringBinding(builder, 146, Cari.CariAdi, value => Cari.CariAdi = value, () => Cari.CariAdi);
                builder.CloseComponent();
                AddValidationMessage(builder, 150, () => Cari.CariAdi);
                builder.CloseElement();
            }

            // Example: TcDogrulanmadi true with type Şahıs Şirketi gives true, which shows the
            // year box and the check button. The same flag with Tüzel Şirket or with no type gives
            // false, and so does any type once the number is confirmed.
            bool needsTcCheck = TcDogrulanmadi && (Cari.CariTipi == "Şahıs Şirketi" || Cari.CariTipi == "Vergi Mukellefi Değil");
            // A single wrapper holds the year box, the number box and the check button, so they
            // sit together under one margin.
            builder.OpenElement(153, "div");
            builder.AddAttribute(154, "class", "mb-3 mx-5 w-75");
            if (needsTcCheck)
            {
                builder.AddMarkupContent(155, "<span class=\" text-white\">Doğum Yılınız</span>");
                builder.OpenComponent<SfMaskedTextBox>(156);
                builder.AddAttribute(157, "class", "w-100  py-3 ");
                builder.AddAttribute(158, "Mask", "0000");
                builder.AddAttribute(159, "Placeholder", "----");
                // The year is held outside Cari, so it is never saved with the record.
                AddStringBinding(builder, 160, DogumTarih, value => DogumTarih = value, () => DogumTarih);
                builder.CloseComponent();
            }
            // For "Tüzel Şirket" the number is always editable and never needs ID verification,
            // so a number typed there counts as unverified. For other types it is locked once
            // verified.
            if (Cari.CariTipi == "Tüzel Şirket")
            {
                builder.AddMarkupContent(163, "<span class=\" text-white\">Vergi No / TC No</span>");
                builder.OpenComponent<SfTextBox>(164);
                builder.AddAttribute(165, "class", "w-100  py-3 ");
                builder.AddAttribute(166, "Enabled", true);
                // Any edit here sets TcDogrulanmadi. If the type is then switched to Şahıs Şirketi
                // or Vergi Mukellefi Değil, the number stays unlocked and a new check is demanded.
                // Only a successful TcDogrula, or a fresh load of a stored number, sets the flag
                // back.
                AddStringBinding(builder, 167, Cari.CariVergiNo, value => { Cari.CariVergiNo = value; TcDogrulanmadi = true; }, () => Cari.CariVergiNo);
                builder.CloseComponent();
                AddValidationMessage(builder, 171, () => Cari.CariVergiNo);
            }
            else
            {
                builder.AddMarkupContent(174, "<span class=\" text-white\">Vergi No / TC No</span>");
                if (!TcDogrulanmadi)
                {
                    builder.AddMarkupContent(175, VerifiedBadge);
                }
                builder.OpenComponent<SfTextBox>(176);
                builder.AddAttribute(177, "class", "w-100  py-3 ");
                // The box is editable only while the number is unconfirmed. After TcDogrula
                // succeeds, it turns read-only and the badge appears.
                builder.AddAttribute(178, "Enabled", TcDogrulanmadi);
                AddStringBinding(builder, 179, Cari.CariVergiNo, value => Cari.CariVergiNo = value, () => Cari.CariVergiNo);
                builder.CloseComponent();
                AddValidationMessage(builder, 183, () => Cari.CariVergiNo);
            }
            if (needsTcCheck)
            {
                builder.OpenElement(186, "button");
                // type=button keeps this click from submitting the surrounding EditForm.
                builder.AddAttribute(187, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, TcDogrula));
                builder.AddAttribute(188, "class", "btn btn-warning text-success w-100 mt-2");
                builder.AddAttribute(189, "type", "button");
                builder.AddMarkupContent(190, "<i class=\"fa-solid fa-shield\" style=\"font-size:25px;\"></i> &nbsp; TC Kimlik No Doğrula");
                builder.CloseElement();
            }
            builder.CloseElement();

            // The field is hidden for Vergi Mukellefi Değil, where OnChangeSirketTuru fills
            // CariVergiDairesi with that same text.
            if (ShowVergiDairesi)
            {
                builder.OpenElement(191, "div");
                builder.AddAttribute(192, "class", "mb-3 mx-5 w-75");
                builder.AddMarkupContent(193, "<span class=\" text-white\">Vergi Dairesi</span>");
                builder.OpenComponent<SfTextBox>(194);
                builder.AddAttribute(195, "class", "w-100  py-3");
                builder.AddAttribute(196, "OnInput", EventCallback.Factory.Create<ChangeEventArgs>(this, OnInputVergiDairesi));
                AddStringBinding(builder, 197, Cari.CariVergiDairesi, value => Cari.CariVergiDairesi = value, () => Cari.CariVergiDairesi);
                builder.CloseComponent();
                AddValidationMessage(builder, 201, () => Cari.CariVergiDairesi);
                builder.CloseElement();
            }

            builder.OpenElement(204, "div");
            builder.AddAttribute(205, "class", "mb-3 mx-5 w-75");
            builder.AddMarkupContent(206, "<span class=\" text-white\">Adres</span>");
            builder.OpenComponent<SfTextBox>(207);
            builder.AddAttribute(208, "class", "w-100  py-3 ");
            // Multiline address box with a fixed height of 150px.
            builder.AddAttribute(209, "Multiline", true);
            builder.AddAttribute(210, "style", "height:150px");
            AddStringBinding(builder, 211, Cari.CariAdres, value => Cari.CariAdres = value, () => Cari.CariAdres);
            builder.CloseComponent();
            AddValidationMessage(builder, 215, () => Cari.CariAdres);
            builder.CloseElement();

            builder.OpenElement(219, "div");
            builder.AddAttribute(220, "class", "mb-3 mx-5 w-75");
            builder.AddMarkupContent(221, "<span class=\" text-white\">İl</span>");
            builder.OpenComponent<SfDropDownList<string, string>>(222);
            builder.AddAttribute(223, "Placeholder", "Il Seçin");
            // Province list, which stays null until GetIller succeeds.
            builder.AddAttribute(224, "DataSource", Iller);
            AddStringBinding(builder, 225, Cari.CariIl, value => Cari.CariIl = value, () => Cari.CariIl);
            builder.AddAttribute(228, "ChildContent", (RenderFragment)(events =>
            {
                events.OpenComponent<DropDownListEvents<string, string>>(229);
                // Picking a province clears the district and neighbourhood and fetches the new
                // district list.
                events.AddAttribute(230, "ValueChange", EventCallback.Factory.Create<ChangeEventArgs<string, string>>(this, OnChangeIl));
                events.CloseComponent();
            }));
            builder.CloseComponent();
            AddValidationMessage(builder, 232, () => Cari.CariIl);
            builder.CloseElement();

            builder.OpenElement(236, "div");
            builder.AddAttribute(237, "class", "mb-3 mx-5 w-75");
            builder.AddMarkupContent(238, "<span class=\" text-white\">İlçe</span>");
            builder.OpenComponent<SfDropDownList<string, string>>(239);
            builder.AddAttribute(240, "PopupHeight", "230px");
            builder.AddAttribute(241, "Placeholder", "Ilçe Seçin");
            builder.AddAttribute(242, "DataSource", Ilceler);
            // Stays disabled until a province is known.
            builder.AddAttribute(243, "Enabled", EnableIlce);
            AddStringBinding(builder, 244, Cari.CariIlce, value => Cari.CariIlce = value, () => Cari.CariIlce);
            builder.AddAttribute(247, "ChildContent", (RenderFragment)(events =>
            {
                events.OpenComponent<DropDownListEvents<string, string>>(248);
                events.AddAttribute(249, "ValueChange", EventCallback.Factory.Create<ChangeEventArgs<string, string>>(this, OnChangeIlce));
                events.CloseComponent();
            }));
            builder.CloseComponent();
            AddValidationMessage(builder, 251, () => Cari.CariIlce);
            builder.CloseElement();

            builder.OpenElement(255, "div");
            builder.AddAttribute(256, "class", "mb-3 mx-5 w-75");
            builder.AddMarkupContent(257, "<span class=\" text-white\">Mahalle</span>");
            builder.OpenComponent<SfDropDownList<string, string>>(258);
            builder.AddAttribute(259, "PopupHeight", "230px");
            builder.AddAttribute(260, "Placeholder", "Mahalle Seçin");
            builder.AddAttribute(261, "DataSource", Mahalleler);
            // Enabled after a district is loaded or picked. No change handler is attached, since
            // no other list depends on the neighbourhood.
            builder.AddAttribute(262, "Enabled", EnableMahalle);
            AddStringBinding(builder, 263, Cari.CariMahalle, value => Cari.CariMahalle = value, () => Cari.CariMahalle);
            builder.CloseComponent();
            AddValidationMessage(builder, 267, () => Cari.CariMahalle);
            builder.CloseElement();

            builder.OpenElement(271, "div");
            builder.AddAttribute(272, "class", "mb-3 mx-5 w-75");
            builder.AddMarkupContent(273, "<span class=\" text-white\">Sabit Telefon (varsa)</span>");
            builder.OpenComponent<SfMaskedTextBox>(274);
            builder.AddAttribute(275, "class", "w-100  py-4 ");
            builder.AddAttribute(276, "Mask", "(000) 000-00-00");
            AddStringBinding(builder, 277, Cari.CariSabitTelefon, value => Cari.CariSabitTelefon = value, () => Cari.CariSabitTelefon);
            builder.CloseComponent();
            AddValidationMessage(builder, 281, () => Cari.CariSabitTelefon);
            builder.CloseElement();

            builder.OpenElement(285, "div");
            builder.AddAttribute(286, "class", "mb-3 mx-5 w-75");
            builder.AddMarkupContent(287, "<span class=\" text-white\">Şirket Email (Fatura Gönderimi için) </span>");
            builder.OpenComponent<SfTextBox>(288);
            builder.AddAttribute(289, "class", "w-100  py-4 ");
            AddStringBinding(builder, 290, Cari.CariEmail, value => Cari.CariEmail = value, () => Cari.CariEmail);
            builder.CloseComponent();
            AddValidationMessage(builder, 294, () => Cari.CariEmail);
            builder.CloseElement();

            builder.OpenElement(298, "div");
            builder.AddAttribute(299, "class", "mb-3 mx-5 w-75");
            builder.OpenElement(300, "div");
            builder.AddAttribute(301, "class", "row");
            builder.AddMarkupContent(302, "<div class=\"col-8 text-start text-warning\">Hizmet Durum <div class=\"text-start text-white\" style=\"font-size:10px;\">Açık olduğunda arama sonuçlarında görüntülenirsiniz.</div></div>");
            builder.OpenElement(303, "div");
            builder.AddAttribute(304, "class", "col-4 text-end");
            // Service switch. CheckedChanged keeps isChecked in step with the control, and
            // ValueChange saves the new state at once through ChangeCariHizmetDurum, without
            // waiting for the form's submit.
            builder.OpenComponent<SfSwitch<bool>>(305);
            builder.AddAttribute(306, "OffLabel", "Kapalı");
            builder.AddAttribute(307, "OnLabel", "Açık");
            builder.AddAttribute(308, "ValueChange", EventCallback.Factory.Create<ChangeEventArgs<bool>>(this, ChangeCariHizmetDurum));
            builder.AddAttribute(309, "CssClass", "custom-iOS");
            builder.AddAttribute(310, "Checked", isChecked);
            builder.AddAttribute(311, "CheckedChanged", EventCallback.Factory.Create<bool>(this, value => isChecked = value));
            builder.AddAttribute(312, "CheckedExpression", (Expression<Func<bool>>)(() => isChecked));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(313, "<div class=\"row\"></div>");
            builder.CloseElement();

            builder.OpenElement(315, "div");
            builder.AddAttribute(316, "class", "mb-3 mx-5 mt-5");
            builder.OpenElement(317, "button");
            // Submit button. The EditForm validates the annotations before UpdateCari runs.
            builder.AddAttribute(318, "type", "submit");
            builder.AddAttribute(319, "class", "btn btn-primary d-block w-100 ");
            builder.AddMarkupContent(320, "Güncelle ");
            builder.OpenElement(321, "span");
            builder.AddAttribute(322, "class", _spinnerClass);
            builder.AddAttribute(323, "role", "status");
            builder.AddAttribute(324, "aria-hidden", "true");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Adds the three attributes of a two-way Value binding: the current value, a ValueChanged
        /// callback that calls setter, and the ValueExpression naming the field. They take
        /// sequence, sequence+1 and sequence+2. Example: sequence 84 uses 84, 85 and 86, and the
        /// caller's next number is 88.
        /// </summary>
        private void AddStringBinding(RenderTreeBuilder builder, int sequence, string value, Action<string> setter, Expression<Func<string>> expression)
        {
            builder.AddAttribute(sequence, "Value", value);
            // The callback is created with this as receiver, so the component re-renders after the
            // setter runs.
            builder.AddAttribute(sequence + 1, "ValueChanged", EventCallback.Factory.Create<string>(this, setter));
            // The expression names the model field, which lets the EditContext and
            // ValidationMessage connect errors to this input.
            builder.AddAttribute(sequence + 2, "ValueExpression", expression);
        }

        /// <summary>
        /// Emits a ValidationMessage for the field, styled with ValidationClass. The region gives
        /// its contents a private sequence range starting at 0, so the same numbers 0–2 can be
        /// reused at every call site.
        /// </summary>
        private static void AddValidationMessage(RenderTreeBuilder builder, int sequence, Expression<Func<string>> field)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<ValidationMessage<string>>(0);
            builder.AddAttribute(1, "For", field);
            builder.AddAttribute(2, "class", ValidationClass);
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Loads the page data in order: UserData, provinces, the record, and then districts and
        /// neighbourhoods for the saved province and district. A failed request leaves its list
        /// null and loading moves on. An exception is reported to App Center and clears the
        /// overlay.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            try
            {
                IsLoading = true;
                // Task.Run starts the storage read off the current context, and .Result below
                // blocks until the read finishes.
                var jsonData = Task.Run(async () =>
                {
                    return await SecureStorage.Default.GetAsync("UserData");
                });
                // Everything below, including clearing the overlay, runs only when a UserData
                // value is stored.
                if (!string.IsNullOrWhiteSpace(jsonData.Result))
                {
                    userData = JsonConvert.DeserializeObject<UserData>(jsonData.Result);
                    var illerResp = await _PttService.GetIller<ResponseDto>();
                    if (illerResp != null && illerResp.IsSuccess)
                    {
                        // Result is turned back into a string and then parsed again as a list of
                        // names.
                        Iller = JsonConvert.DeserializeObject<List<string>>(Convert.ToString(illerResp.Result));
                    }
                    // The record is looked up by the session's UserId. A failed lookup keeps the
                    // fresh Cari, so the short form shows.
                    var gelenCari = await _MuhasebeService.GetCariById<ResponseDto>(userData.UserId);
                    if (gelenCari != null && gelenCari.IsSuccess)
                    {
                        var jsonCari = JsonConvert.DeserializeObject<CariDto>(Convert.ToString(gelenCari.Result));
                        if (jsonCari != null)
                        {
                            // The tax office shows for every type except Vergi Mukellefi Değil,
                            // including a record with no type at all.
                            if (jsonCari.CariTipi != "Vergi Mukellefi Değil")
                            {
                                ShowVergiDairesi = true;
                            }
                            Cari = jsonCari;
                            // A stored tax/ID number counts as verified unless it was saved under
                            // "Tüzel Şirket", which needs no ID check. An empty or such a number
                            // means verification is still needed, which unlocks the name and ID
                            // fields.
                            if (string.IsNullOrWhiteSpace(Cari.CariVergiNo) || Cari.CariTipi == "Tüzel Şirket")
                            {
                                TcDogrulanmadi = true;
                            }
                            else
                            {

                                TcDogrulanmadi = false;
                            }
                            // The short form gets the same name, phone and id, so both forms start
                            // from the loaded record.
                            UserDto.Ad = jsonCari.Ad;
                            UserDto.Gsm = jsonCari.Gsm;
                            UserDto.Soyad = jsonCari.Soyad;
                            UserDto.Id = jsonCari.Id;
                            // The switch starts from the stored service state.
                            isChecked = jsonCari.IsCariHizmetAktif;
                            // Districts are fetched only for a saved province, and neighbourhoods
                            // only for a saved district, so a reopened page shows the saved
                            // choices along with their lists.
                            if (!string.IsNullOrEmpty(jsonCari.CariIl))
                            {
                                EnableIlce = true;
                                var ilceResp = await _PttService.GetIlcelerByIlAdi<ResponseDto>(jsonCari.CariIl, userData.AccessToken);
                                if (ilceResp != null && ilceResp.IsSuccess)
                                {
                                    Ilceler = JsonConvert.DeserializeObject<List<string>>(Convert.ToString(ilceResp.Result));

                                }
                            }
                            if (!string.IsNullOrEmpty(jsonCari.CariIlce))
                            {

                                EnableMahalle = true;
                                // Cari was set to jsonCari above, so these are the same province
                                // and district values.
                                var mahalleResp = await _PttService.GetMahallelerByIlIlceAdi<ResponseDto>(Cari.CariIl, Cari.CariIlce, userData.AccessToken);
                                if (mahalleResp != null && mahalleResp.IsSuccess)
                                {
                                    Mahalleler = JsonConvert.DeserializeObject<List<string>>(Convert.ToString(mahalleResp.Result));

                                }
                            }
                        }
                    }
                    // The overlay clears only after every request has finished, so the form
                    // appears already filled.
                    IsLoading = false;
                    StateHasChanged();
                }
            }
            catch (Exception ex)
            {
                // The error is reported through App Center Crashes, and the overlay is then
                // removed so the page stays usable.
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                IsLoading = false;
                StateHasChanged();
            }
        }
        /// <summary>
        /// Runs when a company type is picked. Vergi Mukellefi Değil hides the tax office and
        /// stores that same text as the office, so the field is not left empty. Any other type
        /// shows the field again with whatever value it holds.
        /// </summary>
        private void OnChangeSirketTuru(ChangeEventArgs<string, string> args)
        {
            if (args.Value == "Vergi Mukellefi Değil")
            {
                ShowVergiDairesi = false;
                Cari.CariVergiDairesi = "Vergi Mukellefi Değil";
            }
            else
            {
                ShowVergiDairesi = true;
            }
        }
        /// <summary>
        /// Each OnInput handler stores the typed text in upper case and ignores values that are not
        /// strings. ToUpper follows the current culture, so letters such as i are mapped by the
        /// device's culture rules.
        /// </summary>
        private void OnInputUserAd(ChangeEventArgs e)
        {
            if (e.Value is string inputValue)
            {
                UserDto.Ad = inputValue.ToUpper();
            }
        }
        private void OnInputUserSoyad(ChangeEventArgs e)
        {
            if (e.Value is string inputValue)
            {
                UserDto.Soyad = inputValue.ToUpper();
            }
        }
        /// <summary>
        /// Billing-form counterparts of the two handlers above, writing to Cari instead of UserDto.
        /// </summary>
        private void OnInputAd(ChangeEventArgs e)
        {
            if (e.Value is string inputValue)
            {
                Cari.Ad = inputValue.ToUpper();
            }
        }
        private void OnInputSoyad(ChangeEventArgs e)
        {
            if (e.Value is string inputValue)
            {
                Cari.Soyad = inputValue.ToUpper();
            }
        }
        /// <summary>
        /// Upper-cases the company name typed for Tüzel Şirket.
        /// </summary>
        private void OnInputCariAdi(ChangeEventArgs e)
        {
            if (e.Value is string inputValue)
            {
                Cari.CariAdi = inputValue.ToUpper();
            }
        }
        /// <summary>
        /// Upper-cases the tax office as it is typed.
        /// </summary>
        private void OnInputVergiDairesi(ChangeEventArgs e)
        {
            if (e.Value is string inputValue)
            {
                Cari.CariVergiDairesi = inputValue.ToUpper();
            }
        }
        /// <summary>
        /// Leaves for /Uyeliksil with a full reload. Nothing is removed on this page itself.
        /// </summary>
        private void DeleteMembership()
        {
            _NavManager.NavigateTo("/Uyeliksil", true);
        }
        /// <summary>
        /// Switch state, kept apart from Cari.IsCariHizmetAktif so the control can be set back when
        /// a save fails.
        /// </summary>
        bool isChecked;

        /// <summary>
        /// Saves the service switch immediately. The whole Cari is sent, so any unsaved edits to
        /// other billing fields go with it.
        /// </summary>
        private async Task ChangeCariHizmetDurum(ChangeEventArgs<bool> args)
        {
            try
            {
                IsLoading = true;
                StateHasChanged();
                // The value sent is the switch's new state. isChecked takes it after a successful
                // response and goes back to the old state otherwise.
                Cari.IsCariHizmetAktif = args.Checked;
                var resp = await _MuhasebeService.UpdateCari<ResponseDto>(Cari, userData.AccessToken);
                if (resp != null && resp.IsSuccess)
                {
                    isChecked = args.Checked;
                }
                else
                {
                    isChecked = !args.Checked;
                }
                IsLoading = false;
                StateHasChanged();
            }
            catch (Exception ex)
            {
                IsLoading = false;
                StateHasChanged();
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);

            }
        }

        /// <summary>
        /// Checks the number against the name, surname and birth year. All four must be filled, the
        /// year must have four characters, and the number must parse as a long before a request is
        /// sent. Only a successful response clears TcDogrulanmadi, which locks the three boxes and
        /// shows the badges.
        /// </summary>
        private async Task TcDogrula()
        {
            if (!string.IsNullOrWhiteSpace(Cari.Ad) && !string.IsNullOrWhiteSpace(Cari.Soyad) && !string.IsNullOrWhiteSpace(DogumTarih) && !string.IsNullOrWhiteSpace(Cari.CariVergiNo))
            {
                // Example: a three-character year such as 199 stops here with an error toast.
                if (DogumTarih.Length < 4)
                {
                    await Swal.FireAsync(new SweetAlertOptions
                    {
                        Title = "Hatalı Bilgi ",
                        Text = $"Doğum Tarihini Kontrol Edin.",
                        Icon = SweetAlertIcon.Error,
                        Toast = true,
                        ConfirmButtonColor = "#006633",
                        ConfirmButtonText = "Tamam"
                    });
                }
                else
                {
                    IsLoading = true;
                    StateHasChanged();
                    // A number that is not all digits fails the check without a request.
                    ResponseDto resp = !long.TryParse(Cari.CariVergiNo, out long tcNo) ? null : await _MuhasebeService.CheckTcKimlikNo<ResponseDto>(new TcKimlikNoDto()
                    {
                        Ad = Cari.Ad,
                        Soyad = Cari.Soyad,
                        DogumYil = Convert.ToInt32(DogumTarih),
                        TCNo = tcNo
                    });
                    // A null resp means either the number did not parse or the service returned
                    // nothing. Both cases show the same failure toast.
                    if (resp != null && resp.IsSuccess)
                    {
                        // This re-render swaps the unlocked boxes for locked ones with badges
                        // before the toast appears.
                        TcDogrulanmadi = false;
                        IsLoading = false;
                        StateHasChanged();
                        await Swal.FireAsync(new SweetAlertOptions
                        {
                            Title = $"Doğrulama Başarılı",
                            Text = $"Profil Bilgilerinizi Kaydedebilirsiniz.",
                            Icon = SweetAlertIcon.Success,
                            Toast = true,
                            ConfirmButtonColor = "#006633",
                            ConfirmButtonText = "Tamam"
                        });
                    }
                    else
                    {
                        IsLoading = false;
                        StateHasChanged();
                        await Swal.FireAsync(new SweetAlertOptions
                        {
                            Title = $"Doğrulama Başarısız",
                            Text = $"Ad, Soyad, TC. Kimlik No ve Doğum Tarihini Kontrol Edin.",
                            Icon = SweetAlertIcon.Error,
                            Toast = true,
                            ConfirmButtonColor = "#006633",
                            ConfirmButtonText = "Tamam"
                        });
                    }
                }
            }
            else
            {
                await Swal.FireAsync(new SweetAlertOptions
                {
                    Title = "Eksik Bilgi ",
                    Text = $"Ad, Soyad, TC. Kimlik No ve Doğum Tarihini Kontrol Edin.",
                    Icon = SweetAlertIcon.Error,
                    Toast = true,
                    ConfirmButtonColor = "#006633",
                    ConfirmButtonText = "Tamam"
                });
            }
        }

        /// <summary>
        /// Saves the short form's UserDto. Success shows a toast and stays on the page. A null or
        /// failed response goes to ShowProfileNotSaved, and an exception only clears the overlay.
        /// </summary>
        private async Task UpdateUserProfile()
        {
            try
            {
                IsLoading = true;
                StateHasChanged();
                var resp = await _MuhasebeService.UpdateProfile<ResponseDto>(UserDto, userData.AccessToken);
                if (resp != null && resp.IsSuccess)
                {
                    IsLoading = false;
                    StateHasChanged();
                    await Swal.FireAsync(new SweetAlertOptions
                    {
                        Title = "Tebrikler !",
                        Text = $"Profil Kaydedildi. !",
                        Icon = SweetAlertIcon.Success,
                        Toast = true,
                        ConfirmButtonColor = "#006633",
                        ConfirmButtonText = "Tamam"
                    });
                }
                else
                {
                    await ShowProfileNotSaved();

                }
            }
            catch (Exception ex)
            {
                IsLoading = false;
                StateHasChanged();
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            }

        }

        /// <summary>
        /// Saves the billing form. It refuses while the number is unconfirmed unless the type is
        /// Tüzel Şirket. Otherwise it fills the derived fields, sends Cari, marks the stored
        /// session as Satici and reloads into /MyServices.
        /// </summary>
        private async Task UpdateCari()
        {
            try
            {
                // Tüzel Şirket needs no number check. Example: Şahıs Şirketi with TcDogrulanmadi
                // true stops here with a toast and sends nothing.
                if (TcDogrulanmadi && Cari.CariTipi != "Tüzel Şirket")
                {
                    await Swal.FireAsync(new SweetAlertOptions
                    {
                        Title = "TC Kimlik No ",
                        Text = $"Doğrulama Yapın.",
                        Icon = SweetAlertIcon.Error,
                        Toast = true,
                        ConfirmButtonColor = "#006633",
                        ConfirmButtonText = "Tamam"
                    });
                }
                else
                {

                    IsLoading = true;
                    StateHasChanged();
                    // For the two personal types, the company name is built from the person.
                    // Example: Ad X and Soyad Y give CariAdi X Y.
                    if (Cari.CariTipi == "Vergi Mukellefi Değil" || Cari.CariTipi == "Şahıs Şirketi")
                    {
                        Cari.CariAdi = Cari.Ad + " " + Cari.Soyad;
                    }
                    // Sends the switch's current state, so the saved flag matches what the user
                    // sees.
                    Cari.IsCariHizmetAktif = isChecked;
                    var resp = await _MuhasebeService.UpdateCari<ResponseDto>(Cari, userData.AccessToken);
                    if (resp != null && resp.IsSuccess)
                    {
                        // Re-reads the stored session, changes only Role, writes it back, and
                        // gives the same object to SD.UserData. If nothing is stored, the save
                        // still counts as done and the success path continues.
                        var jsonOldData = Task.Run(async () =>
                        {
                            return await SecureStorage.Default.GetAsync("UserData");
                        });
                        if (!string.IsNullOrWhiteSpace(jsonOldData.Result))
                        {
                            userData = JsonConvert.DeserializeObject<UserData>(jsonOldData.Result);
                            userData.Role = "Satici";
                            var jsonNewData = JsonConvert.SerializeObject(userData);
                            await SecureStorage.SetAsync("UserData", jsonNewData);
                            SD.UserData = userData;
                        }
                    }
                    else
                    {
                        // A refused or unanswered update keeps the user on the form.
                        await ShowProfileNotSaved();
                        return;
                    }
                    IsLoading = false;
                    StateHasChanged();
                    await Swal.FireAsync(new SweetAlertOptions
                    {
                        Title = "Tebrikler !",
                        Text = $"Profil Kaydedildi. !",
                        Icon = SweetAlertIcon.Success,
                        Toast = true,
                        ConfirmButtonColor = "#006633",
                        ConfirmButtonText = "Tamam"
                    });
                    // The success toast is awaited first, and then NavigateTo with true makes a
                    // full reload into /MyServices.
                    _NavManager.NavigateTo("/MyServices", true);  
                }
            }
            catch (Exception ex)
            {
                IsLoading = false;
                StateHasChanged();
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            }

        }
        /// <summary>
        /// Turns the account into a profile account. On success, the session's Role becomes Satici,
        /// and the re-render switches to the billing form because Cari.IsProfilCari is now true.
        /// </summary>
        private async Task CariEtkinlestir()
        {
            try
            {
                IsLoading = true;
                StateHasChanged();
                // The flags are set before the call and rolled back when the server refuses or does
                // not answer, so the billing form shows only for a stored activation.
                bool hizmetAktif = Cari.IsCariHizmetAktif;
                Cari.IsProfilCari = true;
                Cari.IsCariHizmetAktif = true;
                isChecked = true;
                // The request carries the whole edited Cari, so the server receives both flags
                // together with the other fields.
                var resp =  await _MuhasebeService.UpdateCari<ResponseDto>(Cari, userData.AccessToken);
                if (resp != null && resp.IsSuccess)
                {
                    var jsonData = Task.Run(async () =>
                    {
                        return await SecureStorage.Default.GetAsync("UserData");
                    });
                    if (!string.IsNullOrWhiteSpace(jsonData.Result))
                    {
                        userData = JsonConvert.DeserializeObject<UserData>(jsonData.Result);
                        userData.Role = "Satici";
                        var jsonNewData = JsonConvert.SerializeObject(userData);
                        await SecureStorage.SetAsync("UserData", jsonNewData);
                        SD.UserData = userData;
                    }
                }
                else
                {
                    Cari.IsProfilCari = false;
                    // Example: the record had IsCariHizmetAktif false. It was set to true for the
                    // request, and on failure both it and isChecked return to false.
                    isChecked = Cari.IsCariHizmetAktif = hizmetAktif;
                    await ShowProfileNotSaved();
                }
                IsLoading = false;
                StateHasChanged();
            }
            catch (Exception ex)
            {
                IsLoading = false;
                StateHasChanged();
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            }
        }
        /// <summary>
        /// Runs when a province is picked. The new district list is fetched for Cari.CariIl with
        /// the session token.
        /// </summary>
        private async Task OnChangeIl(ChangeEventArgs<string, string> args)
        {
            // A district and neighbourhood of the old province do not belong to the new one.
            Cari.CariIlce = null;
            Cari.CariMahalle = null;
            var getIlcelerResp = await _PttService.GetIlcelerByIlAdi<ResponseDto>(Cari.CariIl, userData.AccessToken);
            if (getIlcelerResp != null && getIlcelerResp.IsSuccess)
            {
                // If the request fails, the district and neighbourhood stay cleared and the
                // previous district list remains.
                Ilceler = JsonConvert.DeserializeObject<List<string>>(Convert.ToString(getIlcelerResp.Result));
                EnableIlce = true;
                // The neighbourhood list stays disabled until a district is picked again.
                EnableMahalle = false;
            }
        }

        /// <summary>
        /// Runs when a district is picked. It fetches neighbourhoods for the current province and
        /// district and enables that dropdown. A failed request keeps the previous list and enable
        /// state, and the neighbourhood already chosen is not cleared here.
        /// </summary>
        private async Task OnChangeIlce(ChangeEventArgs<string, string> args)
        {
            string secilenIl = Cari.CariIl;
            var mahalleResp = await _PttService.GetMahallelerByIlIlceAdi<ResponseDto>(secilenIl, Cari.CariIlce, userData.AccessToken);
            if (mahalleResp != null && mahalleResp.IsSuccess)
            {
                Mahalleler = JsonConvert.DeserializeObject<List<string>>(Convert.ToString(mahalleResp.Result));
                EnableMahalle = true;
            }
        }

        /// <summary>
        /// Clears the overlay, then tells the user that the profile was not saved.
        /// </summary>
        private async Task ShowProfileNotSaved()
        {
            // Clearing first lets the overlay vanish before the toast waits for the user to
            // dismiss it.
            IsLoading = false;
            StateHasChanged();
            await Swal.FireAsync(new SweetAlertOptions
            {
                Title = "Hata !",
                Text = $"Profil Kaydedilemedi. !",
                Icon = SweetAlertIcon.Error,
                Toast = true,
                ConfirmButtonColor = "#006633",
                ConfirmButtonText = "Tamam"
            });
        }
    }
}
