/*
 * Lets the user take or pick a photo, adjust it in a Syncfusion image editor and upload it as a
 * store picture. DisplayAction shows a MAUI action sheet, reads the chosen file into base64 and
 * opens it in the editor, whose instance BuildRenderTree captures into ImageEditor. Upload reads
 * back whatever image the editor holds and shrinks it so the longer side is at most 500 pixels. It
 * then wraps the image in an unapproved Picture for the current user, sends it through
 * IImageService and reloads /mystore on success. IsLoading drives the full-screen overlay and is
 * cleared on every path that sets it.
 */
using CurrieTechnologies.Razor.SweetAlert2;
using GardaNor.DAL.Dto.Responses;
using GardaNor.DAL.Models;
using Gardanor.Mobile.Helpers;
using Gardanor.Mobile.Services.IServices;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Newtonsoft.Json;
using SkiaSharp;
using Syncfusion.Blazor.ImageEditor;
using Syncfusion.Blazor.Navigations;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Gardanor.Mobile.Shared
{
    public class _EditImage : ComponentBase
    {
        private string? _imageBase64Data;
        private SfImageEditor? ImageEditor { get; set; }

        Picture Pic { get; set; }
        UserData userData { get; set; }
        byte[]? byteArray;

        bool IsLoading { get; set; }

        /// <summary>
        /// Toolbar entries passed to the editor as its Toolbar parameter in BuildRenderTree.
        /// </summary>
        List<ImageEditorToolbarItemModel> customToolbarItem = new List<ImageEditorToolbarItemModel>()
        {
            //Adding Custom Toolbar items 
                    new ImageEditorToolbarItemModel("Flip_Horizontal_Item", "Flip Horizontal", "flip_horizontal"),
                    new ImageEditorToolbarItemModel("Flip_Vertical_Item", "Flip Vertical", "flip_vertical"),
                    new ImageEditorToolbarItemModel("Zoom_Out_Item", "Zoom Out", "zoom_out"),
                    new ImageEditorToolbarItemModel("Zoom_In_Item", "Zoom In", "zoom_in"),
        };

        async void ToolbarItemClicked(ClickEventArgs args)
        {
            if (args.Item.Text == "Rotate")
            {
                await ImageEditor.RotateAsync(90);
            }
        }

        /// <summary>
        /// Reads the editor's current image as a data URL, refuses an empty result or one
        /// containing a fixed fragment, resizes the image and then uploads it; every step runs
        /// inside the try block.
        /// </summary>
        async void Upload()
        {
            try
            {
            string data = await ImageEditor.GetImageDataUrlAsync();
            if (!String.IsNullOrEmpty(data))
            {

                // A data URL has the form data:<type>;base64,<payload>, so the part after the
                // first comma is the payload, and only that part is decoded and uploaded.
                string base64Data = data.Split(',')[1];
                string sonData = "";
                // Encoded images that contain this fixed fragment are refused with the
                // not-selected alert, and nothing is decoded or sent.
                if (base64Data.Contains("+QECBDICBitTlaAECBgsP0CAQEbAYGWqEpQAAYPlBwgQyAgYrExVghIgYLD8AAECGQGDlalKUAIEDJYfIEAgI2CwMlUJSoCAwfIDBAhkBAxWpipBCRAwWH6AAIGMgMHKVCUoAQIGyw8QIJARMFiZqgQlQMBg"))
                {
                    await Swal.FireAsync(new SweetAlertOptions
                    {
                        Title = "Fotoğraf Seçilmedi !",
                        Text = "Kamera ile çekin ya da galeriden yükleyin.",
                        Icon = SweetAlertIcon.Error,
                        Toast = true,
                        ConfirmButtonColor = "#053828",
                        ConfirmButtonText = "Tamam",
                    });

                }
                else {

  // Shows the overlay and re-renders before the decode, resize and upload begin.
  IsLoading = true;
                StateHasChanged();


                byteArray = Convert.FromBase64String(base64Data);


                // SkiaSharp decodes the bytes whatever their format; the branches below cap the
                // longer side at 500 pixels and keep the aspect ratio.
                using (SKBitmap bitmap = SKBitmap.Decode(byteArray))
                {
                    // Taller than wide: the height becomes 500 and the width is scaled, e.g.
                    // 1000x2000 gives 1000/2000*500 = 250 and a 250x500 result, so the value named
                    // newHeight is used as the new width.
                    if (bitmap.Height > bitmap.Width)
                    {
                        if (bitmap.Height > 500)
                        {
                            int newHeight = (int)(((float)bitmap.Width / (float)bitmap.Height) * 500);
                            using (SKBitmap resizedBitmap = bitmap.Resize(new SKImageInfo(newHeight, 500), SKFilterQuality.High))
                            {
                                using (MemoryStream stream = new MemoryStream())
                                {
                                    // Re-encodes the resized bitmap as JPEG at quality 100, so
                                    // every resized upload is a JPEG.
                                    using (SKData jpeg = resizedBitmap.Encode(SKEncodedImageFormat.Jpeg, 100)) jpeg.SaveTo(stream);
                                    sonData = Convert.ToBase64String(stream.ToArray());
                                }
                            }
                        }
                        else
                        {
                            // Small enough already: the editor's original payload is sent
                            // unchanged, without re-encoding.
                            sonData = base64Data;
                        }

                    }
                    else
                    {
                        // At least as wide as tall, squares included: the width becomes 500, e.g.
                        // 2000x1000 gives 1000/2000*500 = 250 and a 500x250 result, so the value
                        // named newWidth is used as the new height; 400x300 stays as it is.
                        if (bitmap.Width > 500)
                        {
                            int newWidth = (int)(((float)bitmap.Height / (float)bitmap.Width) * 500);
                            using (SKBitmap resizedBitmap = bitmap.Resize(new SKImageInfo(500, newWidth), SKFilterQuality.High))
                            {
                                using (MemoryStream stream = new MemoryStream())
                                {
                                    using (SKData jpeg = resizedBitmap.Encode(SKEncodedImageFormat.Jpeg, 100)) jpeg.SaveTo(stream);
                                    sonData = Convert.ToBase64String(stream.ToArray());
                                }
                            }
                        }
                        else
                        {
                            sonData = base64Data;
                        }


                    }

                }

                // The current user comes from UserDataHelper.Check, and null leads to the failure
                // alert without any upload.
                userData = UserDataHelper.Check();


                if (userData != null)
                {
                    // New pictures are sent unapproved and carry only the image data and the
                    // owner's id.
                    var picture = new Picture()
                    {
                        IsApproved = false,
                        PictureData = sonData,
                        UserId =userData.UserId,
                    };

                    ResponseDto? responseDto = await _ImageService.UpsertPicture<ResponseDto>(picture);

                    // On success the overlay is cleared before the alert; on failure it stays up
                    // until ShowUploadFailed has shown its alert.
                    if (responseDto != null && responseDto.IsSuccess)
                    {
                        IsLoading = false;
                        StateHasChanged();


                        await Swal.FireAsync(new SweetAlertOptions
                        {
                            Title = "İşlem Başarılı",
                            Text = "Fotoğraf Başarıyla Yüklendi ",
                            Icon = SweetAlertIcon.Success,
                            Toast = true,
                            ConfirmButtonColor = "#053828",
                            ConfirmButtonText = "Tamam",
                        });

                        // forceLoad makes this a full page load of /mystore instead of navigation
                        // inside the running app, so the store page is built fresh.
                        _NavManager.NavigateTo("/mystore", true);
                    }
                    else
                    {
                        await ShowUploadFailed();

                    }

                }
                else
                {
                    await ShowUploadFailed();
                }
                }
              
            }
            else
            {
                // The editor returned an empty data URL; the alert asks for a photo, and the
                // overlay is cleared even though this path never set it.
                await Swal.FireAsync(new SweetAlertOptions
                {
                    Title = "Hata !",
                    Text = "Fotoğraf Yok. Kamera ile çekin ya da galeriden yükleyin.",
                    Icon = SweetAlertIcon.Error,
                    Toast = true,
                    ConfirmButtonColor = "#053828",
                    ConfirmButtonText = "Tamam",
                });
                IsLoading = false;
                StateHasChanged();
            }
            }
            catch (Exception ex)
            {
                // async void: an exception must not escape, and the overlay must not stay up.
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                IsLoading = false;
                StateHasChanged();
                await Swal.FireAsync(new SweetAlertOptions
                {
                    Title = "Bilgi",
                    Text = "Fotoğraf Yüklenemedi ",
                    Icon = SweetAlertIcon.Error,
                    Toast = true,
                    ConfirmButtonColor = "#053828",
                    ConfirmButtonText = "Tamam",
                });
            }


        }

        [Inject] private SweetAlertService Swal { get; set; }

        [Inject] private NavigationManager _NavManager { get; set; }
        [Inject] private IImageService _ImageService { get; set; }

        /// <summary>
        /// Builds the picker button, the editor and the upload button, then adds the loading
        /// overlay as a sibling after the outer row. ImageEditor is assigned through the reference
        /// capture when the editor renders, so it stays null until then.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            __builder.OpenElement(0, "div");
            __builder.AddAttribute(1, "class", "row w-100 align-items-center align-content-center text-center");
            __builder.OpenElement(2, "div");
            __builder.AddAttribute(3, "class", "col");

            __builder.OpenElement(4, "div");
            __builder.AddAttribute(5, "class", "mt-2 mb-2 text-center");
            __builder.AddMarkupContent(6, "<br><br>\r\n            ");
            __builder.OpenElement(7, "button");
            __builder.AddAttribute(8, "type", "button");
            __builder.AddAttribute(9, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, DisplayAction));
            __builder.AddAttribute(10, "class", "btn btn-sm btn-warning mb-1 mx-2 p-1 w-50");
            __builder.AddMarkupContent(11, "<i class=\"fa-regular fa-camera-retro\"></i>  Fotoğraf Seçin ");
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(12, "\r\n        <br>\r\n\r\n        ");
            __builder.OpenElement(13, "div");
            __builder.AddAttribute(14, "class", "mb-2");
            __builder.OpenComponent<SfImageEditor>(15);
            __builder.AddComponentParameter(16, "Theme", Syncfusion.Blazor.Theme.Tailwind);
            __builder.AddComponentParameter(17, "Toolbar", customToolbarItem);
            __builder.AddComponentParameter(18, "Height", "300px");
            __builder.AddComponentReferenceCapture(19, __value => ImageEditor = (SfImageEditor)__value);
            __builder.CloseComponent();
            __builder.CloseElement();
            __builder.AddMarkupContent(20, "\r\n        <br>\r\n        ");
            __builder.OpenElement(21, "div");
            __builder.AddAttribute(22, "class", "text-center mb-2");
            __builder.OpenElement(23, "button");
            __builder.AddAttribute(24, "type", "button");
            __builder.AddAttribute(25, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Upload));
            __builder.AddAttribute(26, "class", "btn btn-sm btn-success mx-2 mt-3 p-1 border border-white rounded-pill w-75");
            __builder.AddMarkupContent(27, "<i class=\"fa-solid fa-upload\"></i> Yükle");
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(28, "\r\n");
            __builder.OpenElement(29, "div");
            __builder.AddAttribute(30, "class", "loading-overlay");
            // Shows the overlay as flex while IsLoading is true and hides it otherwise; the large
            // z-index keeps it above the editor.
            __builder.AddAttribute(31, "style", "display: " + (IsLoading ? "flex" : "none") + "; z-index: 10000000;");
            __builder.AddMarkupContent(32, "<lottie-player src=\"/assets/gardanor_transparent.json\" background=\"Transparent\" speed=\"1\" style=\"width: 300px; height: 300px\" direction=\"1\" mode=\"normal\" loop autoplay></lottie-player>");
            __builder.CloseElement();
        }

        /// <summary>
        /// Offers camera or gallery through an action sheet. Cancelling with Kapat, choosing Kamera
        /// on a device without capture support, or getting a null file back leaves the editor
        /// unchanged.
        /// </summary>
        private async Task DisplayAction()
        {
            string selectedOption = await Microsoft.Maui.Controls.Application.Current.MainPage.DisplayActionSheet("Seçin:", "Kapat", null, "Kamera", "Galeriden Ekle");

            if (selectedOption == "Kamera")
            {
                if (Microsoft.Maui.Media.MediaPicker.Default.IsCaptureSupported)
                {
                    Microsoft.Maui.Storage.FileResult? photo = await Microsoft.Maui.Media.MediaPicker.Default.CapturePhotoAsync();

                    if (photo != null)
                    {

                        byte[] byteArray;
                        // Copies the whole photo into memory, base64-encodes it and opens it in
                        // the editor as a data URL with an image/png prefix.
                        using var stream = await photo.OpenReadAsync();
                        using (var memoryStream = new MemoryStream())
                        {
                            stream.CopyTo(memoryStream);
                            byteArray = memoryStream.ToArray();
                        }
                        _imageBase64Data = Convert.ToBase64String
                          (byteArray);
                        string imageSrc = String.Format("data:image/png;base64,{0}",
                  _imageBase64Data);

                        await ImageEditor.OpenAsync(imageSrc);
                        StateHasChanged();

                    }
                }
            }
            else if (selectedOption == "Galeriden Ekle")
            {

                Microsoft.Maui.Storage.FileResult? myPhoto = await Microsoft.Maui.Media.MediaPicker.Default.PickPhotoAsync();
                if (myPhoto != null)
                {
                    string localFilePath = Path.Combine
                        (Microsoft.Maui.Storage.FileSystem.CacheDirectory, myPhoto.FileName);


                    byte[] byteArray;
                    using var stream = await myPhoto.OpenReadAsync();
                    using (var memoryStream = new MemoryStream())
                    {
                        stream.CopyTo(memoryStream);
                        byteArray = memoryStream.ToArray();
                    }
                    _imageBase64Data = Convert.ToBase64String
                      (byteArray);
                    string imageSrc = String.Format("data:image/png;base64,{0}",
              _imageBase64Data);

                    // Follows the same steps as the camera branch, so the editor receives the
                    // picked file's bytes as a data URL.
                    await ImageEditor.OpenAsync(imageSrc);
                    StateHasChanged();
                }
            }
        }




        /// <summary>
        /// Tells the user that the photo was not uploaded, then clears the overlay.
        /// </summary>
        private async Task ShowUploadFailed()
        {
            await Swal.FireAsync(new SweetAlertOptions
            {
                Title = "Bilgi",
                Text = "Fotoğraf Yüklenemedi ",
                Icon = SweetAlertIcon.Error,
                Toast = true,
                ConfirmButtonColor = "#053828",
                ConfirmButtonText = "Tamam",
            });

            // The overlay stays up until FireAsync has returned.
            IsLoading = false;
            StateHasChanged();
        }
    }
}
