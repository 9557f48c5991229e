/*
 * Lists the signed-in user's active subscriptions and warns about categories still awaiting
 * payment. On init it reads user data and treats the user as logged in only while the access
 * token's expiry lies in the future. Two accounting-service calls then fill a pending count and a
 * list of TosDto entries. The render tree shows the payment warning when the count is nonzero,
 * then either one card per TosDto via RenderTos or an empty-state button that reloads the app on
 * the new-subscription page.
 */
using GardaNor.DAL;
using GardaNor.DAL.Dto.Requests;
using GardaNor.DAL.Dto.Responses;
using GardaNor.DAL.Models;
using Gardanor.Mobile.Helpers;
using Gardanor.Mobile.Services.IServices;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IdentityModel.Tokens.Jwt;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.IdentityModel.Tokens;

namespace Gardanor.Mobile.Pages
{
    [Route("/MySubscriptions")]
    public class MySubscriptions : ComponentBase
    {
        #region servisler
        [Inject]
        private NavigationManager? _NavManager { get; set; }
        [Inject]
        private IMuhasebeService _MuhasebeService { get; set; }

        #endregion
        #region değişkenler
        /// <summary>
        /// Each entry becomes one card. It can become null from a deserialized null result, which
        /// renders as the empty state.
        /// </summary>
        private List<TosDto> TosList { get; set; } = new List<TosDto>();
        /// <summary>
        /// Number of entries in the pending-payment response; zero hides the warning.
        /// </summary>
        private int BekleyenOdeme { get; set; } = 0;
        private UserData userData { get; set; } = new UserData();


        #endregion
        #region State
        private bool IsLoggedIn { get; set; }

        #endregion
        #region metodlar
        /// <summary>
        /// Both service calls run one after the other, and only for a logged-in user. An exception
        /// is logged to App Center, and whatever was assigned before it stays.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            try
            {
                //user-data settings
                userData = UserDataHelper.Check();
                if (userData != null)
                {
                    // ReadToken only parses the JWT text and does not validate its signature; only
                    // ValidTo is read below.
                    var jwtToken = new JwtSecurityTokenHandler().ReadToken(userData.AccessToken) as JwtSecurityToken;
                    SD.UserData = userData;
                    // The user counts as logged in while the token has not expired; ValidTo is in
                    // UTC, so it is compared with UtcNow. SD.UserData is set either way.
                    if (jwtToken.ValidTo > DateTime.UtcNow)
                    {
                        IsLoggedIn = true;
                    }
                }

                //varsa kayıtlı abonelikleri getir
                if (IsLoggedIn)
                {
                    //abone olmayıp bekleyen kategori var mıdır
                    ResponseDto? bekleyenKategoriResponse = await _MuhasebeService.Get_BekleyenOdeme<ResponseDto>(userData.UserId, userData.AccessToken);
                    if (bekleyenKategoriResponse != null && bekleyenKategoriResponse.IsSuccess)
                    {
                        KategoriListDto vm = JsonConvert.DeserializeObject<KategoriListDto>(Convert.ToString(bekleyenKategoriResponse.Result));
                        if (vm != null)
                        {
                            // The warning shows this count; for example, three entries render '3
                            // Kategoride Ödeme Bekleyen…'.
                            BekleyenOdeme = vm.NonUyeKategoriList.Count();
                        }
                    }

                    //abone olunmuş kategoriler
                    ResponseDto? userHistoryResponse = await _MuhasebeService.GetAllTransActionsByUser<ResponseDto>(new ByUserDto() { UserId = userData.UserId, IsIptal = false, IsIade = false }, userData.AccessToken);
                    // The request asks only for transactions with both IsIptal and IsIade set to
                    // false.
                    if (userHistoryResponse != null && userHistoryResponse.IsSuccess)
                    {
                        if (userHistoryResponse.Result != null)
                        {
                            // Replaces the default empty list; a JSON null here makes TosList
                            // null, which the render check covers.
                            TosList = JsonConvert.DeserializeObject<List<TosDto>>(Convert.ToString(userHistoryResponse.Result));

                        }
                    }

                }
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);

            }

        }
        private void GotoNewSubscriptionPage()
        {
            //Route: -> sayfa ismi
            _NavManager.NavigateTo("/NewSubscription", true);
        }
        #endregion

        #region Görünüm
        /// <summary>
        /// With no loading overlay, the page first renders with the defaults and renders again once
        /// OnInitializedAsync finishes.
        /// </summary>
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
            builder.AddMarkupContent(8, "<span class=\" text-white  text-center\"><strong>Aboneliklerim</strong></span>");

            //ödeme bekleyen kategoriler uyarısı
            if (BekleyenOdeme != 0)
            {
                // Its link is a plain href, which Blazor's router handles client-side, unlike the
                // forceLoad button in the empty state.
                builder.OpenElement(9, "div");
                builder.AddAttribute(10, "class", "bg-warning text-success border-1 border-danger mt-3 rounded p-3");
                builder.AddAttribute(11, "mb-1");
                builder.OpenElement(12, "span");
                builder.AddContent(13, BekleyenOdeme);
                builder.AddMarkupContent(14, " Kategoride Ödeme Bekleyen ve aktive edilmemiş hizmetleriniz bulunmaktadır. ");
                builder.CloseElement();
                builder.AddMarkupContent(15, "\r\n\r\n                        ");
                builder.AddMarkupContent(16, "<a href=\"/NewSubscription\" class=\"btn btn-success btn-sm text-center border rounded-pill shadow-sm px-4\"><i class=\"fa-solid fa-cart-shopping  text-center\" style=\"font-size: 14px;\"></i>\r\n                            Ödeme Yap ve Aktivasyonu Başlat\r\n                        </a>");
                builder.CloseElement();
            }

            // A null list and an empty list both fall through to the activation prompt.
            if (TosList != null && TosList.Count() > 0)
            {
                foreach (var tos in TosList)
                {
                    // RenderTos reuses sequence numbers 17–38 on each pass; fixed numbers inside a
                    // loop are how Blazor expects repeated markup to be built.
                    RenderTos(builder, tos);
                }
            }
            else
            {
                builder.OpenElement(39, "p");
                builder.AddAttribute(40, "class", "text-white");
                builder.AddMarkupContent(41, "\r\n                        Henüz bir üyeliğiniz bulunmuyor...\r\n                        <br><br>\r\n                        ");
                builder.OpenElement(42, "a");
                builder.AddAttribute(43, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, GotoNewSubscriptionPage));
                builder.AddAttribute(44, "class", "btn btn-warning btn-sm text-center border rounded-pill shadow-sm px-4");
                builder.AddMarkupContent(45, "\r\n                            Üyeliğinizi Aktive Edin !\r\n                        ");
                builder.CloseElement();
                builder.CloseElement();
            }

            // Closes the column, row, container and section opened at the top.
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Renders one card per TosDto: one list line per subscription with the category and
        /// package names, and below them the end date taken from the first subscription only.
        /// </summary>
        private void RenderTos(RenderTreeBuilder builder, TosDto tos)
        {
            builder.OpenElement(17, "div");
            builder.AddAttribute(18, "class", "card mt-1");
            builder.AddAttribute(19, "style", "background-color:#4D968B");
            builder.OpenElement(20, "div");
            builder.AddAttribute(21, "class", "card-body d-flex flex-column");

            //abonelik listesi: kategori / paket
            builder.OpenElement(22, "ul");
            builder.AddAttribute(23, "class", "list");
            foreach (var subscription in tos.Subscriptions)
            {
                builder.OpenElement(24, "li");
                builder.AddContent(25, subscription.Kategori.KategoriAdi);
                builder.AddContent(26, "  / ");
                builder.AddContent(27, subscription.Paket.PaketAdi);
                builder.CloseElement();
            }
            builder.CloseElement();

            builder.AddMarkupContent(28, "\r\n                                <hr>\r\n                                ");
            builder.OpenElement(29, "div");
            builder.AddAttribute(30, "class", "row");
            builder.OpenElement(31, "div");
            builder.AddAttribute(32, "class", "col-8 text-center align-items-center");
            builder.OpenElement(33, "p");
            builder.AddAttribute(34, "class", "text-sm text-primary");
            builder.OpenElement(35, "small");
            builder.AddMarkupContent(36, "Bitiş: ");
            builder.OpenElement(37, "strong");
            // Indexing with [0] expects at least one subscription. A null Bitis renders nothing,
            // because the null-conditional yields null. The format shows day.month.year and a
            // 24-hour time.
            builder.AddContent(38, tos.Subscriptions[0].Bitis?.ToString("dd.MM.yyyy HH:mm"));

            // strong, small, p, col-8, row, card-body, card
            for (int i = 0; i < 7; i++)
            {
                builder.CloseElement();
            }
        }
        #endregion


    }

}
