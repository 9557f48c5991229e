/*
 * Shows the signed-in user's store card. On initialization it loads the store through the store
 * service. It then lets the user create a store, edit its description or open a map overlay. The
 * state is a few boolean flags plus the Magazam model: event handlers flip the flags, and the
 * hand-written render tree reads them to choose which branch to emit. Creating and editing both
 * use the same upsert call with the user's access token. Each service call shows the loading
 * overlay while it runs and reports thrown exceptions to App Center instead of showing them.
 */
using CurrieTechnologies.Razor.SweetAlert2;
using GardaNor.DAL.Dto.Responses;
using GardaNor.DAL.Models;
using Gardanor.Mobile.Helpers;
using Gardanor.Mobile.Services.IServices;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Newtonsoft.Json;
using Syncfusion.Blazor.Inputs;
using System;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace Gardanor.Mobile.Pages
{
    /// <summary>
    /// The page answers at /mystore and builds its markup in BuildRenderTree instead of from a
    /// template.
    /// </summary>
    [Route("/mystore")]

    public class MyStore : ComponentBase
    {
        #region servisler
        [Inject]
        private NavigationManager? _NavManager { get; set; }
        [Inject]
        private IMagazaService _MagazaService { get; set; }
        [Inject]
        private SweetAlertService Swal { get; set; }


        #endregion
        #region değişkenimiz
        /// <summary>
        /// Replaced by UserDataHelper.Check on init; its UserId and AccessToken feed every service
        /// call below.
        /// </summary>
        private UserData userData { get; set; } = new UserData();
        /// <summary>
        /// Starts as an empty Magaza so the page can render before loading finishes. A null value
        /// has meaning here: the render tree treats it as having no store yet and shows the add
        /// button.
        /// </summary>
        private Magaza Magazam { get; set; } = new Magaza();
        #endregion

        #region State

        private bool IsLoggedIn { get; set; }
        /// <summary>
        /// True while the description form replaces the read-only view; it also hides the header
        /// edit button.
        /// </summary>
        private bool ShowMagazaEdit { get; set; }
        /// <summary>
        /// Drives the display style of the full-screen loading overlay.
        /// </summary>
        private bool IsLoading { get; set; }
        /// <summary>
        /// Drives the display style of the map overlay; the map component stays in the tree either
        /// way.
        /// </summary>
        private bool ShowMapEdit { get; set; }
        #endregion
        #region Yükleme
        /// <summary>
        /// Runs once per component instance. A successful response replaces Magazam with the parsed
        /// Result. A failed response leaves the empty default, so the page shows the description
        /// branch rather than the add button.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            try
            {
                IsLoading = true;
                userData = UserDataHelper.Check();
                if (userData != null)
                {
                    IsLoggedIn = true;
                }


                ResponseDto? response = await _MagazaService.GetMagazaByUser<ResponseDto>(userData.UserId);
                if (response != null && response.IsSuccess)
                {
                    // Result is converted to its string form and parsed as a Magaza; a JSON null
                    // here sets Magazam to null, which switches the view to the add button.
                    Magazam = JsonConvert.DeserializeObject<Magaza>(Convert.ToString(response.Result));
                }
                IsLoading = false;
                // Explicit re-render so the overlay hides and the loaded store appears.
                StateHasChanged();
            }
            catch (Exception ex)
            {

                // The exception is only reported to App Center Crashes, not shown; the overlay is
                // still cleared so the page is not left blocked.
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                IsLoading = false;
                StateHasChanged();
            }
        }
        #endregion
        #region Mağaza Methodları
        /// <summary>
        /// The explicit StateHasChanged is extra, because Blazor re-renders after an EventCallback
        /// bound to this component returns; Cancel, ShowMap and HideMap rely on that automatic
        /// render.
        /// </summary>
        private void MagazaEdit()
        {
            ShowMagazaEdit = true;
            StateHasChanged();
        }
        /// <summary>
        /// Only hides the form. Text already typed has been written into Magazam by ValueChanged
        /// and is not reverted, but nothing is sent until MagazaGuncelle runs.
        /// </summary>
        private void Cancel()
        {
            ShowMagazaEdit = false;
        }
        /// <summary>
        /// Shows the map by switching its overlay to display flex; the GoogleMap component is not
        /// re-created.
        /// </summary>
        private void ShowMap()
        {
            ShowMapEdit = true;
        }

        private void HideMap()
        {
            ShowMapEdit = false;
        }



        /// <summary>
        /// OnValidSubmit handler for the edit form; it sends the whole Magazam with the access
        /// token. On success the form closes and the page re-renders before the toast is awaited,
        /// so the overlay is already gone while the alert shows.
        /// </summary>
        private async Task MagazaGuncelle()
        {
            try
            {
                IsLoading = true;

                ResponseDto? response = await _MagazaService.UpsertMagaza<ResponseDto>(Magazam, userData.AccessToken);
                if (response != null && response.IsSuccess)
                {
                    ShowMagazaEdit = false;
                    IsLoading = false;
                    StateHasChanged();
                    await Swal.FireAsync(new SweetAlertOptions
                    {
                        Title = "Tebrikler !",
                        Text = "İşlem Başarılı !",
                        Icon = SweetAlertIcon.Success,
                        Toast = true,
                        ConfirmButtonColor = "#006633",
                        ConfirmButtonText = "Tamam"
                    });

                    StateHasChanged();
                }
                else
                {
                    // A non-success response keeps the form open with the typed text; the
                    // automatic render after the event handler hides the overlay.
                    IsLoading = false;
                }
            }
            catch (Exception ex)
            {

                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                IsLoading = false;
                StateHasChanged();
            }
        }
        /// <summary>
        /// Reached only from the add button, which appears when Magazam is null. It creates a store
        /// holding just the user id and a placeholder description, using the same upsert call as
        /// updates. The returned store replaces Magazam, and the edit form then opens so the user
        /// can replace the placeholder.
        /// </summary>
        private async Task MagazaEkle()
        {
            try
            {
                IsLoading = true;
                Magaza model = new Magaza
                {
                    UserId = userData.UserId,
                    MagazaAciklama = "Henüz Bir Açıklama Eklenmedi!"
                };
                ResponseDto? response = await _MagazaService.UpsertMagaza<ResponseDto>(model, userData.AccessToken);
                if (response != null && response.IsSuccess)
                {
                    Magazam = JsonConvert.DeserializeObject<Magaza>(Convert.ToString(response.Result));
                    IsLoading = false;
                    StateHasChanged();
                    await Swal.FireAsync(new SweetAlertOptions
                    {
                        Title = "Magaza Oluşturuldu",
                        Text = "Açıklama Girmelisiniz",
                        Icon = SweetAlertIcon.Success,
                        Toast = true,
                        ConfirmButtonColor = "#006633",
                        ConfirmButtonText = "Tamam"
                    });
                    // Set only after FireAsync completes, so the form appears once the alert has
                    // been handled.
                    ShowMagazaEdit = true;
                    StateHasChanged();
                }
                else
                {
                    IsLoading = false;
                }

            }
            catch (Exception ex)
            {

                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                IsLoading = false;
                StateHasChanged();
            }
        }
        #endregion

        #region Görünüm
        /// <summary>
        /// Sequence numbers are fixed per source position, not per output element, so Blazor's diff
        /// can match elements across renders. Each conditional branch therefore keeps its own
        /// range: the add button uses 37–40 and the edit form 41–67.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // kart: section > container > row > col-12 > card > card-body > row
            builder.OpenElement(0, "section");
            builder.AddAttribute(1, "class", "d-flex flex-column position-relative py-4 py-xl-5");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "container");
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "row d-flex justify-content-center");
            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "col-12");
            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "card");
            builder.AddAttribute(10, "style", "background-color:#4D968B");
            builder.OpenElement(11, "div");
            builder.AddAttribute(12, "class", "card-body d-flex flex-column");
            builder.OpenElement(13, "div");
            builder.AddAttribute(14, "class", "row");
            builder.AddMarkupContent(15, "<div class=\"col-9 text-center align-bottom\"><span class=\" text-white\"><strong>Mağazam</strong></span></div>\r\n\r\n                            ");

            // düzenle butonu
            builder.OpenElement(16, "div");
            builder.AddAttribute(17, "class", "col-3 text-end align-content-end ");
            // The edit button is hidden while editing and while there is no store yet.
            if (!ShowMagazaEdit && Magazam != null)
            {
                builder.OpenElement(18, "button");
                builder.AddAttribute(19, "class", "btn btn-success mb-1");
                builder.AddAttribute(20, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, MagazaEdit));
                builder.AddMarkupContent(21, "<i class=\"fa-solid fa-pen-to-square\"></i>");
                builder.CloseElement();
            }
            // Closes the col-3 wrapper, which is emitted even when empty so the header keeps its
            // layout.
            builder.CloseElement();

            builder.AddMarkupContent(22, "\r\n\r\n                            <hr>\r\n\r\n                            ");
            builder.OpenElement(23, "div");
            builder.AddAttribute(24, "class", "row  px-1 py-1 mb-3 align-center text-center");
            builder.OpenElement(25, "div");
            builder.AddAttribute(26, "class", "col-12");

            // Three exclusive states: editing, no store (Magazam null), or the read-only
            // description with the map button.
            if (ShowMagazaEdit)
            {
                BuildEditForm(builder);
            }
            else if (Magazam == null)
            {
                builder.OpenElement(37, "button");
                builder.AddAttribute(38, "class", "btn btn-sm btn-success");
                builder.AddAttribute(39, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, MagazaEkle));
                builder.AddMarkupContent(40, "<i class=\"fa-solid fa-pen-to-square\"></i> Magaza Ekle");
                builder.CloseElement();
            }
            else
            {
                // A whitespace-only description counts as empty and shows the fixed 'Bilgi Yok !'
                // text.
                if (string.IsNullOrWhiteSpace(Magazam.MagazaAciklama))
                {
                    builder.AddMarkupContent(31, "<p class=\"text-black bg-white rounded-1  p-2 border-1\" style=\"font-size:14px; min-height: 100px;\">\r\n                                                    Bilgi Yok !\r\n                                                </p>");
                }
                else
                {
                    builder.OpenElement(27, "p");
                    builder.AddAttribute(28, "class", "text-black bg-white rounded-1 p-2 border-1");
                    builder.AddAttribute(29, "style", "font-size:14px; min-height: 100px;");
                    // AddContent HTML-encodes the description text, unlike the fixed markup of the
                    // empty branch above.
                    builder.AddContent(30, Magazam.MagazaAciklama);
                    builder.CloseElement();
                }
                builder.AddMarkupContent(32, "<span style=\"font-size: 35px;\" class=\"text-warning\"><i class=\"fa-regular fa-map-location\"></i></span>\r\n                                            <br>\r\n                                            ");
                builder.OpenElement(33, "button");
                builder.AddAttribute(34, "class", "btn btn-sm btn-warning text-success mt-1");
                builder.AddAttribute(35, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ShowMap));
                builder.AddMarkupContent(36, "<i class=\"fa-solid fa-map-pin fa-beat-fade\"></i> Mağaza Konumunu Ayarla ");
                builder.CloseElement();
            }

            // col-12, row, row, card-body, card, col-12, row, container, section
            for (int i = 0; i < 9; i++)
            {
                // The count of nine must match the wrappers still open; changing the nesting above
                // without changing it leaves the tree unbalanced.
                builder.CloseElement();
            }

            builder.AddMarkupContent(68, "\r\n\r\n\r\n\r\n");
            // MyPictures is rendered below the card with no parameters, whatever state the store
            // card is in.
            builder.OpenComponent<MyPictures>(69);
            builder.CloseComponent();
            builder.AddMarkupContent(70, "\r\n\r\n\r\n");

            // harita
            builder.OpenElement(71, "div");
            builder.AddAttribute(72, "class", "map-overlay");
            // Visibility is toggled with CSS instead of leaving the elements out, so the map keeps
            // its component instance while hidden.
            builder.AddAttribute(73, "style", $"display: {(ShowMapEdit ? "flex" : "none")};");
            builder.OpenComponent<Gardanor.Mobile.Shared.GoogleMap>(74);
            builder.CloseComponent();
            builder.AddMarkupContent(75, "\r\n    <br><br>\r\n    ");
            builder.OpenElement(76, "button");
            builder.AddAttribute(77, "class", "btn btn-white mb-1 px-4 x-button");
            builder.AddAttribute(78, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, HideMap));
            builder.AddContent(79, "Kapat");
            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(80, "\r\n\r\n\r\n\r\n\r\n");

            // yükleniyor
            builder.OpenElement(81, "div");
            builder.AddAttribute(82, "class", "loading-overlay");
            // The large z-index puts the overlay above the other page content while a service call
            // runs.
            builder.AddAttribute(83, "style", $"display: {(IsLoading ? "flex" : "none")}; z-index: 10000000;");
            builder.AddMarkupContent(84, "<lottie-player src=\"/assets/gardanor_transparent.json\" background=\"Transparent\" speed=\"1\" style=\"width: 300px; height: 300px\" direction=\"1\" mode=\"normal\" loop autoplay></lottie-player>");
            builder.CloseElement();
        }

        /// <summary>
        /// Wraps the description editor in an EditForm bound to Magazam. Submitting runs
        /// MagazaGuncelle through OnValidSubmit, which happens only when the EditContext reports no
        /// validation errors.
        /// </summary>
        private void BuildEditForm(RenderTreeBuilder builder)
        {
            // The fragment receives the EditContext but does not use it; the fields bind straight
            // to Magazam.
            RenderFragment<EditContext> formContent = context => form =>
            {
                form.OpenElement(46, "div");
                form.AddAttribute(47, "class", "mb-1 px-2 w-100");
                form.AddMarkupContent(48, "<span class=\" text-white\">Mağaza Açıklama</span>\r\n                                                ");

                form.OpenComponent<SfTextBox>(49);
                form.AddComponentParameter(50, "class", "w-100  py-3 ");
                form.AddComponentParameter(51, "Multiline", true);
                form.AddComponentParameter(52, "style", "height:150px");
                form.AddComponentParameter(53, "Value", Magazam.MagazaAciklama);
                // Two-way binding written out by hand. Value pushes the current text in,
                // ValueChanged writes each change back into Magazam, and ValueExpression
                // identifies the field for the edit context.
                form.AddComponentParameter(54, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { Magazam.MagazaAciklama = value; }));
                form.AddComponentParameter(55, "ValueExpression", (Expression<Func<string>>)(() => Magazam.MagazaAciklama));
                form.CloseComponent();

                form.AddMarkupContent(56, "\r\n                                                ");
                form.OpenComponent<ValidationMessage<string>>(57);
                // Uses the same expression as the text box, so messages for MagazaAciklama appear
                // under it.
                form.AddComponentParameter(58, "For", (Expression<Func<string>>)(() => Magazam.MagazaAciklama));
                form.AddComponentParameter(59, "class", "text-danger bg-white rounded-5 px-2 mt-1");
                form.CloseComponent();
                form.CloseElement();

                form.AddMarkupContent(60, "\r\n\r\n                                            ");
                form.OpenElement(61, "div");
                form.AddAttribute(62, "class", "mb-3 mx-5 mt-6");
                // A plain submit button inside the form; it triggers EditForm's submit and
                // validation instead of calling a handler itself.
                form.AddMarkupContent(63, "<button type=\"submit\" class=\"btn btn-success mb-2 d-block w-100 \">\r\n                                                    Kaydet ve Güncelle\r\n                                                </button>\r\n                                                ");
                form.OpenElement(64, "a");
                form.AddAttribute(65, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
                form.AddAttribute(66, "class", "btn btn-primary d-block w-100 mt-3");
                form.AddMarkupContent(67, "\r\n                                                    Vazgeç\r\n                                                ");
                form.CloseElement();
                form.CloseElement();
            };

            builder.OpenComponent<EditForm>(41);
            builder.AddComponentParameter(42, "class", "text-center align-items-center");
            builder.AddComponentParameter(43, "Model", Magazam);
            builder.AddComponentParameter(44, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, MagazaGuncelle));
            // ChildContent is passed with AddAttribute, which sets it as a component parameter
            // like the calls above.
            builder.AddAttribute(45, "ChildContent", formContent);
            builder.CloseComponent();
        }
        #endregion




    }


}
