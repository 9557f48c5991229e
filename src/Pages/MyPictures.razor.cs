/*
 * Lists the current user's pictures and lets the user make one the profile picture, delete one, or
 * open an upload overlay while fewer than 14 exist. On load, the user record comes from
 * UserDataHelper.Check, and its UserId fetches the list through _MagazaService. The returned
 * payload becomes the Pictures list, and its size goes into FotoSay. The profile and delete
 * actions each call a service and then, on success, fetch the whole list again, so the page shows
 * the server's copy rather than an edited local list. BuildRenderTree builds the markup by hand
 * from Pictures, FotoSay and ShowUploadPanel, and wires its buttons back to those handlers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CurrieTechnologies.Razor.SweetAlert2;
using Gardanor.Mobile.Helpers;
using Gardanor.Mobile.Services.IServices;
using Gardanor.Mobile.Shared;
using GardaNor.DAL.Dto.Responses;
using GardaNor.DAL.Models;
using Microsoft.AppCenter.Crashes;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Newtonsoft.Json;

namespace Gardanor.Mobile.Pages
{
    /// <summary>
    /// All state sits in the private properties below: the handlers change it, and the render tree
    /// reads it. No value is taken from a parent component.
    /// </summary>
    public class MyPictures : ComponentBase
    {
        bool showImageEditControl { get; set; }
        /// <summary>
        /// _ImageService is used only for deleting, while listing and profile changes both go
        /// through _MagazaService.
        /// </summary>
        [Inject] private IImageService _ImageService { get; set; }
        /// <summary>
        /// Used only for the limit toast in ShowPanel.
        /// </summary>
        [Inject] private SweetAlertService Swal { get; set; }
        [Inject] private IMagazaService _MagazaService { get; set; }
        bool IsLoggedIn { get; set; }
        /// <summary>
        /// Starts as an empty list rather than null, so the render tree can count it before the
        /// first fetch has finished.
        /// </summary>
        List<Picture> Pictures { get; set; } = new List<Picture>();
        bool IsLoading { get; set; }
        /// <summary>
        /// Replaced by the result of UserDataHelper.Check on load. Later handlers read UserId and
        /// AccessToken from this object.
        /// </summary>
        UserData userData { get; set; } = new UserData();
        /// <summary>
        /// Drives the overlay's display style at the end of the render tree: true gives flex, false
        /// gives none.
        /// </summary>
        bool ShowUploadPanel { get; set; }

        /// <summary>
        /// Shown in the header and checked by ShowPanel. It is set on load and after a delete, but
        /// not after a profile change.
        /// </summary>
        int FotoSay { get; set; } = 0;
        /// <summary>
        /// Blazor renders once this method yields at its first await, so the page first draws with
        /// an empty list and a count of 0, then draws again when the fetch finishes.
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
                var result = await _MagazaService.GetPictursByUser<ResponseDto?>(userData.UserId);
                if (result != null && result.IsSuccess)
                {
                    // Result is turned into its string form and parsed again as a list of Picture.
                    // The ?? keeps Pictures non-null if the parse returns null.
                    Pictures = JsonConvert.DeserializeObject<List<Picture>>(Convert.ToString(result.Result)) ?? new List<Picture>();
                    IsLoading = false;
                    // A null or empty result gives an empty list, so the count is 0 and the page
                    // shows "Fotoğraf Bulunmuyor.".
                    FotoSay = Pictures.Count();
                }
            }
            catch (Exception ex)
            {
                // Any failure in the fetch or the parse is sent to App Center. The loading flag is
                // cleared, and a render is requested so the page shows what it has.
                Crashes.TrackError(ex);
                IsLoading = false;
                StateHasChanged();
            }
        }

        /// <summary>
        /// Opens the upload overlay only while FotoSay is at most 13. With 13 pictures the panel
        /// opens and one more upload reaches 14. With 14 the toast appears instead and the panel
        /// stays closed.
        /// </summary>
        async Task ShowPanel()
        {
            if(FotoSay <= 13)
            {
                ShowUploadPanel = true;
            }
            else
            {
                await Swal.FireAsync(new SweetAlertOptions
                {
                    Title = "Bilgi",
                    Text = $"En fazla 14 adet fotoğraf yüklenebilir.",
                    Icon = SweetAlertIcon.Info,
                    Toast = true,
                    ConfirmButtonColor = "#006633",
                    ConfirmButtonText = "Tamam",
                });
            }
            
        }
        /// <summary>
        /// Only hides the overlay. The _EditImage component inside it stays in the render tree, so
        /// it is not rebuilt when the panel opens again.
        /// </summary>
        void ClosePanel()
        {
            ShowUploadPanel = false;
        }

        /// <summary>
        /// Asks the service to mark the picture with this id as the profile picture, passing the
        /// user's access token. On success it reloads the list. Nothing on the page changes if
        /// either call reports failure.
        /// </summary>
        async Task SelectProfilePic(string id)
        {
            try
            {
                IsLoading = true;
                var result = await _MagazaService.ChageProfilePic<ResponseDto?>(id,userData.AccessToken);
                if (result != null && result.IsSuccess)
                {
                    // Reloading means each picture's IsProfilePicture value comes from the server,
                    // and that value decides which row the render tree shows under each image.
                    var picturesResult = await _MagazaService.GetPictursByUser<ResponseDto?>(userData.UserId);
                    if (picturesResult != null && picturesResult.IsSuccess)
                    {
                        Pictures = JsonConvert.DeserializeObject<List<Picture>>(Convert.ToString(picturesResult.Result)) ?? new List<Picture>();
                        IsLoading = false;
                        StateHasChanged();

                    }
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                IsLoading = false;
                StateHasChanged();
            }

        }

        /// <summary>
        /// Deletes by picture id through _ImageService, then reloads the list and its count on
        /// success. An exception is logged, and the loading flag is cleared.
        /// </summary>
        async Task DeletePicture(string id)
        {
            try
            {
                IsLoading = true;
                var result = await _ImageService.DeletePicture<ResponseDto?>(id);
                if(result!=null && result.IsSuccess)
                {
                    var picturesResult = await _MagazaService.GetPictursByUser<ResponseDto?>(userData.UserId);
                    if (picturesResult != null && picturesResult.IsSuccess)
                    {
                        Pictures = JsonConvert.DeserializeObject<List<Picture>>(Convert.ToString(picturesResult.Result)) ?? new List<Picture>();
                        // Recounting here is what lets ShowPanel allow uploads again: at 14
                        // pictures, one delete brings FotoSay to 13 and the panel can open.
                        FotoSay = Pictures.Count();
                        IsLoading = false;
                        StateHasChanged();

                    }
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                IsLoading = false;
                StateHasChanged();
            }
        }

        /// <summary>
        /// The integer sequence numbers are fixed literals because Blazor's diffing matches
        /// elements by them. Each call site must keep its own constant number, even inside the loop
        /// and the branches, or updates would be applied to the wrong nodes.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "section");
            builder.AddAttribute(1, "class", "d-flex flex-column position-relative py-4 py-xl-5");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "container");
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "row d-flex justify-content-center");
            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "card");
            builder.AddAttribute(8, "style", "background-color:#4D968B");
            builder.OpenElement(9, "div");
            builder.AddAttribute(10, "class", "card-body d-flex flex-column");

            builder.OpenElement(11, "div");
            builder.AddAttribute(12, "class", "row");
            builder.OpenElement(13, "div");
            builder.AddAttribute(14, "class", "col-7 align-bottom");
            builder.OpenElement(15, "span");
            builder.AddAttribute(16, "class", " text-white");
            builder.OpenElement(17, "strong");
            // With three pictures, the strong text reads the label followed by (3 / 14), using
            // FotoSay as it was at the last load or delete.
            builder.AddMarkupContent(18, "Fotoğraflarım (");
            builder.AddContent(19, FotoSay);
            builder.AddContent(20, " / 14)");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(21, "\r\n                        ");
            builder.OpenElement(22, "div");
            builder.AddAttribute(23, "class", "col-5");
            builder.OpenElement(24, "button");
            builder.AddAttribute(25, "class", "btn btn-success btn-sm mb-1");
            // Creating the callback with this as receiver makes the component re-render after
            // ShowPanel completes, which is how a change to ShowUploadPanel reaches the overlay.
            builder.AddAttribute(26, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ShowPanel));
            builder.AddMarkupContent(27, "<i class=\"fa-solid fa-upload\"></i> Yeni Ekle");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            // Ends the header row. Everything after this, up to the closes at the bottom, goes
            // inside the card body.
            builder.AddMarkupContent(28, "\r\n\r\n\r\n                    <hr>");

            // An empty list skips the loop and shows the no-picture message instead.
            if (Pictures.Count() > 0)
            {
                foreach (var pic in Pictures)
                {
                    builder.OpenElement(29, "div");
                    builder.AddAttribute(30, "class", "col-12 rounded-1 p-1 mx-1 my-1 mb-1 text-center align-content-center");
                    builder.AddAttribute(31, "style", "background-color: lightgrey");
                    builder.OpenElement(32, "img");
                    builder.AddAttribute(33, "src", pic.PictureUrl);
                    builder.AddAttribute(34, "alt", "Image 1");
                    builder.AddAttribute(35, "style", "height:160px;");
                    builder.AddAttribute(36, "class", "rounded-1");
                    builder.CloseElement();

                    // Exactly one of the three rows is added per picture. Approved non-profile
                    // pictures get a profile button, the approved profile picture gets a label,
                    // and unapproved ones get a pending label. All three rows include a delete
                    // button.
                    if (!pic.IsProfilePicture && pic.IsApproved)
                    {
                        builder.OpenElement(37, "div");
                        builder.AddAttribute(38, "class", "row mt-1");
                        builder.OpenElement(39, "div");
                        builder.AddAttribute(40, "class", "col-8 align-center align-items-center text-center");
                        builder.OpenElement(41, "button");
                        // The foreach variable is a fresh variable on each pass, so each lambda
                        // keeps the id of its own picture rather than the last one in the list.
                        builder.AddAttribute(42, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SelectProfilePic(pic.Id)));
                        builder.AddAttribute(43, "class", "btn btn-sm btn-success text-white");
                        builder.AddAttribute(44, "style", "font-size:10px;");
                        builder.AddContent(45, "Profil Resmi Yap");
                        builder.CloseElement();
                        builder.CloseElement();
                        builder.AddMarkupContent(46, "\r\n                                        ");
                        builder.OpenElement(47, "div");
                        builder.AddAttribute(48, "class", "col-4 align-center align-items-center text-center");
                        builder.OpenElement(49, "button");
                        builder.AddAttribute(50, "class", "btn  btn-sm btn-danger");
                        builder.AddAttribute(51, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => DeletePicture(pic.Id)));
                        builder.AddAttribute(52, "style", "font-size:10px;margin-left:5px");
                        builder.AddMarkupContent(53, "<i class=\"fas fa-trash\"></i>");
                        builder.CloseElement();
                        builder.CloseElement();
                        builder.CloseElement();
                    }
                    else if (pic.IsProfilePicture && pic.IsApproved)
                    {
                        builder.OpenElement(54, "div");
                        builder.AddAttribute(55, "class", "row mt-1");
                        builder.AddMarkupContent(56, "<div class=\"col-8 align-center align-items-center text-center\"><p class=\"text-success p-1\" style=\"font-size:13px;\"><strong>Profil Fotoğrafı  &nbsp; &nbsp;<i class=\"fa-thin fa-square-user fs-5\"></i></strong></p></div>\r\n                                        ");
                        builder.OpenElement(57, "div");
                        builder.AddAttribute(58, "class", "col-4 align-center align-items-center text-center");
                        builder.OpenElement(59, "button");
                        builder.AddAttribute(60, "class", "btn  btn-sm btn-danger");
                        builder.AddAttribute(61, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => DeletePicture(pic.Id)));
                        builder.AddAttribute(62, "style", "font-size:10px;margin-left:5px");
                        builder.AddMarkupContent(63, "<i class=\"fas fa-trash\"></i>");
                        builder.CloseElement();
                        builder.CloseElement();
                        builder.CloseElement();
                    }
                    else if (!pic.IsApproved)
                    {
                        builder.OpenElement(64, "div");
                        builder.AddAttribute(65, "class", "row mt-1");
                        builder.AddMarkupContent(66, "<div class=\"col-8 align-center align-items-center text-center\"><p class=\"text-danger my-1\" style=\"font-size:12px;\"><i class=\"fa-solid fa-hourglass-start\"></i> &nbsp; &nbsp;Onay Bekliyor\r\n                                            </p></div>\r\n                                        ");
                        builder.OpenElement(67, "div");
                        builder.AddAttribute(68, "class", "col-4 align-center align-items-center text-center");
                        builder.OpenElement(69, "button");
                        builder.AddAttribute(70, "class", "btn  btn-sm btn-danger");
                        builder.AddAttribute(71, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => DeletePicture(pic.Id)));
                        builder.AddAttribute(72, "style", "font-size:10px;margin-left:5px");
                        builder.AddMarkupContent(73, "<i class=\"fas fa-trash\"></i>");
                        builder.CloseElement();
                        builder.CloseElement();
                        builder.CloseElement();
                    }

                    // Closes the per-picture container opened at the top of the loop, after
                    // whichever row was added.
                    builder.CloseElement();
                }
            }
            else
            {
                // The existing comment at the load step explains when this message appears.
                builder.AddMarkupContent(74, "<p class=\"text-white\">Fotoğraf Bulunmuyor.</p>");
            }

            // These five closes end the card body, card, row, container and section opened at the
            // top, in reverse order.
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(75, "\r\n\r\n\r\n");

            builder.OpenElement(76, "div");
            builder.AddAttribute(77, "class", "loading-overlay");
            // The overlay is always in the tree and is only shown or hidden through CSS, so
            // opening and closing it never removes its contents.
            builder.AddAttribute(78, "style", "display: " + (ShowUploadPanel ? "flex" : "none") + ";");
            builder.OpenElement(79, "div");
            builder.AddAttribute(80, "class", "row");
            builder.OpenElement(81, "div");
            builder.AddAttribute(82, "style", "vertical-align:top;justify-content: right;");
            builder.OpenElement(83, "button");
            builder.AddAttribute(84, "class", "btn btn-success mb-1");
            builder.AddAttribute(85, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ClosePanel));
            builder.AddMarkupContent(86, "<i class=\"fa-solid fa-xmark\"></i> &nbsp;&nbsp;KAPAT");
            builder.CloseElement();
            builder.AddMarkupContent(87, "\r\n        <br><br>");
            builder.CloseElement();
            builder.AddMarkupContent(88, "\r\n        ");
            builder.OpenElement(89, "div");
            builder.AddAttribute(90, "style", "vertical-align:top;justify-content: left;");
            // _EditImage is given no parameters here, so this page passes it nothing and gets
            // nothing back through this call.
            builder.OpenComponent<_EditImage>(91);
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }


    }
}
