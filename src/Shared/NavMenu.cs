/*
 * Renders the top bar and the slide-out sidebar, choosing links from the sign-in state, the user's
 * role and the categories loaded at start-up. OnInitializedAsync reads the stored UserData JSON
 * from secure storage and publishes it to the shared SD.UserData. It treats the session as signed
 * in while the access token's expiry lies in the future, and otherwise asks ValidateIdentity to
 * refresh the token. It then calls Get_BekleyenOdeme with the current user id and token, and the
 * two category lists in the result set the payment button count and the extra sidebar link.
 * BuildRenderTree only reads IsLoggedIn, userData.Role, BekleyenOdeme and Uyelikler, so these must
 * be set before the re-render that follows initialization.
 */
using GardaNor.DAL;
using GardaNor.DAL.Dto.Requests;
using GardaNor.DAL.Dto.Responses;
using GardaNor.DAL.Models;
using Gardanor.Mobile.Services.IServices;
using Microsoft.AppCenter.Crashes;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.IdentityModel.Tokens;
using Microsoft.JSInterop;
using Microsoft.Maui.Storage;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IdentityModel.Tokens.Jwt;
using System.Linq;
using System.Threading.Tasks;
using System.Web;

namespace Gardanor.Mobile.Shared
{
    public class NavMenu : ComponentBase
    {

        /// <summary>
        /// Builds the markup by hand with fixed sequence numbers, which Blazor's diffing uses to
        /// match frames between renders, so each branch below carries its own numbers.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            __builder.OpenElement(0, "div");
            __builder.AddAttribute(1, "class", "container align-items-start");
            __builder.OpenElement(2, "div");
            __builder.AddAttribute(3, "class", "row");
            __builder.AddMarkupContent(4, "<div class=\"col-5\"><a class=\"align-items-start\" href=\"/\"><span><img class=\"float-md-start\" src=\"assets/img/gardanor_yatay_logo.png\" height=\"25\"></span></a></div>\r\n        ");
            __builder.OpenElement(5, "div");
            __builder.AddAttribute(6, "class", "col-6");
            // Signed-in users see a payment button only when BekleyenOdeme is non-zero, which
            // leaves this column empty for a signed-in user with nothing pending; signed-out users
            // get the register and login buttons instead.
            if (IsLoggedIn)
            {
                if (BekleyenOdeme!=0) {
                __builder.OpenElement(7, "div");
                __builder.AddAttribute(8, "class", "align-items-start");
                __builder.OpenElement(9, "a");
                __builder.AddAttribute(10, "href", "/NewSubscription");
                __builder.AddAttribute(11, "class", "btn btn-success btn-sm text-center border rounded-pill shadow-sm px-4");
                __builder.AddMarkupContent(12, "<i class=\"fa-solid fa-cart-shopping  text-center\" style=\"font-size: 14px;\"></i>\r\n                            (");
                // Shows the count inside the button, e.g. a NonUyeKategoriList with two entries
                // gives "(2) Ödeme".
                __builder.AddContent(13, BekleyenOdeme);
                __builder.AddMarkupContent(14, ") Ödeme\r\n                        ");
                __builder.CloseElement();
                __builder.CloseElement();

            }
            }
            else
            {
                __builder.AddMarkupContent(15, "<div class=\"d-flex flex-row\"><a href=\"/register\" class=\"btn btn-sm btn-primary text-center text-success bg-warning border-1  border-primary border rounded-pill\" style=\"margin-right:10px\">Uye Ol</a>\r\n                    <a href=\"/login\" class=\"btn btn-primary btn-sm text-center bg-transparent border-1  border-primary text-white border rounded-pill\">Giriş Yap</a></div>");
            }
            __builder.CloseElement();
            __builder.AddMarkupContent(16, "\r\n        ");
            __builder.OpenElement(17, "div");
            __builder.AddAttribute(18, "class", "col-1");
            // The ellipsis link and the sidebar below sit inside the same col-1 div, and no C#
            // handlers are attached to the open-menu link, the dismiss element or the overlay.
            __builder.AddMarkupContent(19, "<a class=\"btn-v1 btn-primary btn-customized open-menu\" href=\"#\" role=\"button\"><strong><i class=\"fa-regular fa-ellipsis-vertical\" style=\"font-size: 25px;\"></i></strong></a>\r\n            ");


            __builder.OpenElement(20, "div");
            __builder.AddAttribute(21, "class", "sidebar");
            __builder.AddMarkupContent(22, "<div class=\"dismiss\"><i class=\"fa fa-caret-left\"></i></div>\r\n                ");
            __builder.AddMarkupContent(23, "<div class=\"brand\"><a class=\"navbar-brand\" href=\"/\"><img class=\"float-md-start\" src=\"assets/img/gardanor_yatay_logo.png\" width=\"156\" height=\"25\"></a></div>\r\n                ");
            __builder.OpenElement(24, "nav");
            __builder.AddAttribute(25, "class", "navbar navbar-expand navbar-dark");
            __builder.OpenElement(26, "div");
            __builder.AddAttribute(27, "class", "container-fluid");
            __builder.OpenElement(28, "ul");
            __builder.AddAttribute(29, "class", "navbar-nav flex-column me-auto");
            __builder.AddMarkupContent(30, "<li class=\"nav-item\"><a class=\"nav-link text-md-center\" href=\"/\"><i class=\"fa-solid fa-house-user\" style=\"font-size: 25px;\"></i> Ana Sayfa</a></li>");


            // Signed-out users get only the register and login links; signed-in users get the
            // profile link, the role-dependent items and a logout link in every branch.
            if (!IsLoggedIn)
            {
                __builder.AddMarkupContent(31, "<li class=\"nav-item\"><a class=\"nav-link nav2\" href=\"/Register\"><i class=\"fa-solid fa-user-plus\" style=\"font-size: 25px;\"></i> Uye Ol</a></li>\r\n                                ");



                __builder.AddMarkupContent(32, "<li class=\"nav-item\"><a class=\"nav-link nav1\" href=\"/Login\"><i class=\"fa-regular fa-right-to-bracket\" style=\"font-size: 25px;\"></i> Giriş</a></li>");
            }
            else
            {
                // The profile link is shown to every signed-in user before any role check.
                __builder.AddMarkupContent(33, "<li class=\"nav-item\"><a class=\"nav-link  text-md-center nav3\" href=\"/ProfilGuncelle\"><i class=\"fa-solid fa-user\" style=\"font-size: 25px;\"></i> Profilim</a></li>");





                // Role names are matched exactly, including case. Any other signed-in role sees
                // only the profile item and the logout item of the else branch below.
                if (userData.Role == "Satici" || userData.Role == "Muhasebe" || userData.Role == "Sistem Yöneticisi")
                {
                    __builder.AddMarkupContent(34, "<li class=\"nav-item\"><a class=\"nav-link nav4\" href=\"/MyServices\"><i class=\"fa-solid fa-ballot-check\" style=\"font-size: 25px;\"></i> Hizmetlerim</a></li>\r\n                                    ");

                    __builder.AddMarkupContent(35, "<li class=\"nav-item\"><a class=\"nav-link nav6\" href=\"/MyStore\"><i class=\"fa-solid fa-store\" style=\"font-size: 25px;\"></i> Mağazam</a></li>\r\n                                    ");
                    __builder.AddMarkupContent(36, "<li class=\"nav-item\"><a class=\"nav-link nav5\" href=\"/MySubscriptions\"><i class=\"fa-solid fa-hourglass-start\" style=\"font-size: 25px;\"></i> Aboneliklerim</a></li>\r\n                                    ");
                    __builder.AddMarkupContent(37, "<li class=\"nav-item\"><a class=\"nav-link nav6\" href=\"/MyOrders\"><i class=\"fa-solid fa-coins\" style=\"font-size: 25px;\"></i> Ödeme Geçmişi</a></li>");
                    // The NakliyeAyar link appears only when the member categories from
                    // Get_BekleyenOdeme include one with Id 6, 16 or 26; a null or empty list,
                    // which is also the state before loading finishes, falls to the else branch.
                    if (Uyelikler != null && (Uyelikler.Any(a => a.Id == 6) || Uyelikler.Any(a => a.Id == 16) || Uyelikler.Any(a => a.Id == 26) )) {
                        __builder.AddMarkupContent(38, "<li class=\"nav-item\"><a class=\"nav-link nav6\" href=\"/NakliyeAyar\"><i class=\"fa-solid fa-truck-fast\" style=\"font-size: 25px;\"></i> Nakliye Ayar <span style=\"color:yellow; font-size:1.1em;\"><i class=\"fa-regular fa-stars\"></i></span></a></li>\r\n                                        ");
                        // Both branches end with the logout item, and only this one gives its icon
                        // the larger font size.
                        __builder.AddMarkupContent(39, "<li class=\"nav-item\"><a class=\"nav-link nav7\" href=\"/Logout\"><i class=\"fa-solid fa-right-from-bracket\" style=\"font-size: 25px;\"></i> Çıkış</a></li>");
                    }
                    else {
                        __builder.AddMarkupContent(40, "<li class=\"nav-item\"><a class=\"nav-link nav7\" href=\"/Logout\"><i class=\"fa-solid fa-right-from-bracket\"></i> Çıkış</a></li>");
                    }
                    
                }
                else
                {
                    __builder.AddMarkupContent(42, "<li class=\"nav-item\"><a class=\"nav-link nav7\" href=\"/Logout\"><i class=\"fa-solid fa-right-from-bracket\"></i> Çıkış</a></li>");
                }

            }


            // Closes, in order, the ul, the container-fluid div, the nav, the sidebar div and the
            // col-1 div; the two closes that follow end the row and the outer container.
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();

            __builder.CloseElement();
            __builder.CloseElement();
            // The overlay div is emitted after the outer container, as its sibling rather than
            // inside the sidebar.
            __builder.AddMarkupContent(41, "\r\n\r\n<div class=\"overlay\"></div>");
        }

        #region Parametreler

        /// <summary>
        /// Within this component it is set only by OnInitializedAsync and ValidateIdentity. It
        /// starts false, so the signed-out links render until initialization decides otherwise.
        /// </summary>
        public bool IsLoggedIn { get; set; }
        /// <summary>
        /// Starts as an empty UserData so the Role checks in BuildRenderTree have an object before
        /// stored data loads; it is later replaced by the deserialized stored value or, after a
        /// refresh, by SD.UserData.
        /// </summary>
        UserData userData { get; set; } = new UserData();
        /// <summary>
        /// Member categories taken from the Get_BekleyenOdeme result; only their Ids are read, to
        /// decide whether the NakliyeAyar link shows.
        /// </summary>
        private List<Kategori>? Uyelikler { get; set; } = new List<Kategori>();


        /// <summary>
        /// Count of NonUyeKategoriList from the same result; zero hides the payment button.
        /// </summary>
        private int BekleyenOdeme { get; set; }

        #endregion

        #region Injects
        [Inject] private IIdentityService _IdentityService { get; set; }
        [Inject] private IMuhasebeService _MuhasebeService { get; set; }
        [Inject] private IKategoriService _KategoriService { get; set; }


        [Inject]
        private IJSRuntime JSRuntime { get; set; }

        #endregion

        /// <summary>
        /// Declared async void because it overrides the synchronous hook. The JavaScript
        /// initializer runs once, on the first render, when the markup above is already in the
        /// page, and later renders skip it.
        /// </summary>
        protected override async void OnAfterRender(bool firstRender)
        {
            if (firstRender)
            {
                await JSRuntime.InvokeVoidAsync("customJsInterop.initialize");
            }
        }

        protected override async Task OnInitializedAsync()
        {

            // Reads the stored JSON on a thread-pool task and blocks until it completes; a missing
            // or blank value takes the signed-out branch.
            var data = Task.Run(async () =>
            {
                return await SecureStorage.Default.GetAsync("UserData");
            }).Result;

            if (!string.IsNullOrWhiteSpace(data))
            {
                userData = JsonConvert.DeserializeObject<UserData>(data);


                // ReadToken only parses the token so that ValidTo, its expiry in UTC, can be
                // compared with the current UTC time.
                var tokenToChk = new JwtSecurityTokenHandler().ReadToken(userData.AccessToken) as JwtSecurityToken;
                // Published before the expiry check, so SD.UserData holds the stored pair even
                // when the token has expired.
                SD.UserData = userData;
                // A token that is still valid signs the user in without contacting the server.
                if (tokenToChk.ValidTo > DateTime.UtcNow)
                {
                    IsLoggedIn = true;
                    StateHasChanged();
                }
                else
                {
                    // The returned flag is not used here, because ValidateIdentity sets IsLoggedIn
                    // itself.
                    await ValidateIdentity();
                }

                // Runs whether or not the session check succeeded, using the stored user id and
                // access token (the refreshed one once ValidateIdentity has renewed it).
                ResponseDto? response = await _MuhasebeService.Get_BekleyenOdeme<ResponseDto>(userData.UserId, userData.AccessToken);
                if (response != null && response.IsSuccess)
                {
                    // Result is turned back into JSON text and read as a KategoriListDto that
                    // holds both category lists.
                    KategoriListDto? model = JsonConvert.DeserializeObject<KategoriListDto>(Convert.ToString(response.Result));

                    if (model != null)
                    {
                        // The values arrive after awaited calls, so StateHasChanged re-renders the
                        // payment button and the sidebar with them.
                        BekleyenOdeme = model.NonUyeKategoriList.Count();
                        Uyelikler = model.UyeKategoriList;

                        StateHasChanged();

                    }
                }


            }
            else
            {
                // With no stored data the user is signed out and no payment request is made.
                IsLoggedIn = false;
                StateHasChanged();
            }

        }



        /// <summary>
        /// Returns true only after a successful refresh of an expired token. A blank store signs
        /// the user out, while a still-valid token or a failed refresh returns false and leaves
        /// IsLoggedIn unchanged. Exceptions are reported to App Center Crashes and also give false.
        /// </summary>
        private async Task<bool> ValidateIdentity()
        {
            try
            {

                var data = Task.Run(async () =>
                {
                    return await SecureStorage.Default.GetAsync("UserData");
                }).Result;


                if (!string.IsNullOrWhiteSpace(data))
                {
                    // Reads the store again into a local that hides the field; the field is
                    // updated only from SD.UserData after a successful refresh.
                    var userData = JsonConvert.DeserializeObject<UserData>(data);
                    var tokenToChk = new JwtSecurityTokenHandler().ReadToken(userData.AccessToken) as JwtSecurityToken;
                    SD.UserData = userData;
                    if (tokenToChk.ValidTo < DateTime.UtcNow)
                    {
                        // Sends both the refresh token and the expired access token in one
                        // request.
                        var responseDto = await _IdentityService.RefreshToken(new RefreshTokenRequest
                        {
                            RefreshToken = userData.RefreshToken,
                            Token = userData.AccessToken
                        });
                        if (responseDto.Success)
                        {
                            // SD.UserData now holds the renewed pair, or the stored one the server
                            // still accepts.
                            this.userData = SD.UserData;
                            IsLoggedIn = true;
                            return true;
                        }
                    }

                }
                else
                {
                    IsLoggedIn = false;
                    StateHasChanged();
                    return false;
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }

            return false;
        }
    }
}
