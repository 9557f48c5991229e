using CurrieTechnologies.Razor.SweetAlert2;
using GardaNor.DAL.Dto;
using GardaNor.DAL.Dto.Requests;
using GardaNor.DAL.Dto.Responses;
using GardaNor.DAL.Models;
using Gardanor.Mobile.Helpers;
using Gardanor.Mobile.Services.IServices;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace Gardanor.Mobile.Shared
{
    /// <summary>
    /// Store location for MyStore's map overlay: shows the phone's position (no map tiles) and
    /// saves it as the store's location.
    /// </summary>
    public class GoogleMap : ComponentBase
    {
        [Inject] private IMuhasebeService _MuhasebeService { get; set; }
        [Inject] private ILocationProvider _locationProvider { get; set; }
        [Inject] private SweetAlertService Swal { get; set; }

        private LocationParameter? Konum { get; set; }
        private UserData userData { get; set; } = new UserData();

        protected override async Task OnInitializedAsync()
        {
            userData = UserDataHelper.Check();
            Konum = await _locationProvider.GetLocation();
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "card p-3 text-center");
            builder.AddMarkupContent(2, "<span class=\"text-white\"><strong>Mağaza Konumu</strong></span>");
            if (Konum == null)
            {
                builder.AddMarkupContent(3, "<p class=\"text-white\">Konum Alınıyor...</p>");
            }
            else if (!string.IsNullOrEmpty(Konum.Error))
            {
                builder.OpenElement(4, "p");
                builder.AddAttribute(5, "class", "text-danger");
                builder.AddContent(6, Konum.Error);
                builder.CloseElement();
            }
            else
            {
                builder.OpenElement(7, "p");
                builder.AddAttribute(8, "class", "text-white konum");
                builder.AddContent(9, $"Enlem: {Konum.Latitude}, Boylam: {Konum.Longitude}");
                builder.CloseElement();
                builder.OpenElement(10, "button");
                builder.AddAttribute(11, "class", "btn btn-warning w-100");
                builder.AddAttribute(12, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, KonumKaydet));
                builder.AddContent(13, "Mağaza Konumunu Kaydet");
                builder.CloseElement();
            }
            builder.CloseElement();
        }

        private async Task KonumKaydet()
        {
            try
            {
                var response = await _MuhasebeService.UpdateMagazaLokasyon<ResponseDto>(new UserLokasyonDto
                {
                    Id = userData.UserId,
                    Latitude = Convert.ToDouble(Konum.Latitude),
                    Longitude = Convert.ToDouble(Konum.Longitude)
                }, userData.AccessToken);
                bool basarili = response != null && response.IsSuccess;
                await Swal.FireAsync(new SweetAlertOptions
                {
                    Title = basarili ? "Başarılı" : "Hata",
                    Text = basarili ? "Mağaza Konumu Kaydedildi." : "Mağaza Konumu Kaydedilemedi.",
                    Icon = basarili ? SweetAlertIcon.Success : SweetAlertIcon.Error,
                    Toast = true,
                    ConfirmButtonColor = "#006633",
                    ConfirmButtonText = "Tamam"
                });
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            }
        }
    }
}
