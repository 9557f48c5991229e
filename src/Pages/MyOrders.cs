using GardaNor.DAL;
using GardaNor.DAL.Dto.Requests;
using GardaNor.DAL.Dto.Responses;
using GardaNor.DAL.Models;
using Gardanor.Mobile.Helpers;
using Gardanor.Mobile.Services.IServices;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Newtonsoft.Json;
using System.IdentityModel.Tokens.Jwt;

namespace Gardanor.Mobile.Pages
{
    /// <summary>
    /// Ödeme Geçmişi: the signed-in user's orders with date, amount and state.
    /// </summary>
    [Route("/MyOrders")]
    public class MyOrders : ComponentBase
    {
        [Inject]
        private IMuhasebeService _MuhasebeService { get; set; }

        private List<Order> Siparisler { get; set; } = new List<Order>();
        private UserData userData { get; set; } = new UserData();
        private bool IsLoggedIn { get; set; }

        protected override async Task OnInitializedAsync()
        {
            try
            {
                userData = UserDataHelper.Check();
                if (userData != null)
                {
                    var jwtToken = new JwtSecurityTokenHandler().ReadToken(userData.AccessToken) as JwtSecurityToken;
                    SD.UserData = userData;
                    if (jwtToken.ValidTo > DateTime.UtcNow)
                    {
                        IsLoggedIn = true;
                    }
                }

                if (IsLoggedIn)
                {
                    ResponseDto? response = await _MuhasebeService.GetOrdersByUser<ResponseDto>(new ByUserDto() { UserId = userData.UserId }, userData.AccessToken);
                    if (response != null && response.IsSuccess && response.Result != null)
                    {
                        Siparisler = JsonConvert.DeserializeObject<List<Order>>(Convert.ToString(response.Result));
                    }
                }
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            }
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "section");
            builder.AddAttribute(1, "class", "position-relative py-4 py-xl-5");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "container");
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "row d-flex justify-content-center");
            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "col-md-4 col-xl-4 text-center");
            builder.AddMarkupContent(8, "<span class=\" text-white  text-center\"><strong>Ödeme Geçmişi</strong></span>");

            if (Siparisler != null && Siparisler.Count() > 0)
            {
                foreach (var siparis in Siparisler)
                {
                    builder.OpenElement(9, "div");
                    builder.AddAttribute(10, "class", "card mt-1 siparis");
                    builder.AddAttribute(11, "style", "background-color:#4D968B");
                    builder.OpenElement(12, "div");
                    builder.AddAttribute(13, "class", "card-body d-flex flex-column text-white");
                    builder.OpenElement(14, "span");
                    builder.AddContent(15, siparis.Tarih.ToString("dd.MM.yyyy HH:mm"));
                    builder.CloseElement();
                    builder.OpenElement(16, "strong");
                    builder.AddContent(17, siparis.Tutar.ToString("N2") + " ₺");
                    builder.CloseElement();
                    builder.OpenElement(18, "span");
                    builder.AddAttribute(19, "class", "durum");
                    builder.AddContent(20, siparis.IsIptal ? "İptal Edildi" : siparis.IsOdendi ? "Ödendi" : "Ödeme Bekliyor");
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.CloseElement();
                }
            }
            else
            {
                builder.OpenElement(21, "p");
                builder.AddAttribute(22, "class", "text-white");
                builder.AddMarkupContent(23, "\r\n                        Henüz bir ödemeniz bulunmuyor...\r\n                        <br><br>\r\n                        ");
                builder.AddMarkupContent(24, "<a href=\"/NewSubscription\" class=\"btn btn-warning btn-sm text-center border rounded-pill shadow-sm px-4\">Üyeliğinizi Aktive Edin !</a>");
                builder.CloseElement();
            }

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }
    }
}
