using GardaNor.DAL.Dto.Requests;
using GardaNor.DAL.Dto.Responses;
using GardaNor.DAL.Models;
using GardaNor.DAL;
using Gardanor.Mobile.Helpers;
using Gardanor.Mobile.Services.IServices;
using Microsoft.AppCenter.Crashes;
using Microsoft.AspNetCore.Components;
using System.IdentityModel.Tokens.Jwt;

namespace Gardanor.Mobile.Pages
{
    [Route("/")]
    public class AppLaunch : ComponentBase
    {
        [Inject]
        private IIdentityService _IdentityService { get; set; }
        private UserData userData { get; set; } = new UserData();
        [Inject] private NavigationManager NavManager { get; set; }
        protected override async Task OnInitializedAsync()
        {
            try
            {
                userData = UserDataHelper.Check();
                if (userData != null)
                {
                    var tokenHandler = new JwtSecurityTokenHandler();
                    var tokenResult = tokenHandler.ReadToken(userData.AccessToken) as JwtSecurityToken;
                    SD.UserData = userData;
                    // Token'ı kontrol etmek için tokenın bitiş zamanını kontrol et
                    if (tokenResult != null && tokenResult.ValidTo > DateTime.UtcNow)
                    {
                        // token geçerli //kullanıcıyı anasayfaya yönlendir
                        NavManager.NavigateTo("/Anasayfa", true);
                    }
                    else
                    {
                        // token e ihtiyaç var refresh token kullanıp token yenile
                        var result = await _IdentityService.RefreshToken(new RefreshTokenRequest() { RefreshToken = userData.RefreshToken, Token = userData.AccessToken });
                        if (result != null && result.Success)
                        {
                            //token geçerli //kullanıcıyı anasayfaya yönlendir
                            NavManager.NavigateTo("/Anasayfa", true);
                        }
                        else
                        {
                            // token geçersiz //kullanıcıyı anasayfaya yönlendir ve kullanıcı gelen modüllere müdahale etsin
                            _IdentityService.Logout();
                            NavManager.NavigateTo("/Anasayfa", true);
                        }
                    }
                }
                else
                {
                    //token geçersiz //kullanıcıyı anasayfaya yönlendir ve kullanıcı gelen modüllere müdahale etsin
                    _IdentityService.Logout();
                    NavManager.NavigateTo("/Anasayfa", true);
                }

            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
                Console.WriteLine(e);

            }
        }
    }
}
