using GardaNor.DAL.Dto.Requests;
using GardaNor.DAL.Dto.Responses;
using GardaNor.DAL.Models;
using GardaNor.DAL;
using Gardanor.Mobile.Helpers;
using Gardanor.Mobile.Services.IServices;
using Microsoft.IdentityModel.Tokens;
using Microsoft.Maui.Storage;
using Newtonsoft.Json;
using System.IdentityModel.Tokens.Jwt;
using System.Security.Claims;
using System.Text;
using static GardaNor.DAL.SD.HataMesajlari;

namespace Gardanor.Mobile.Services
{
    public class IdentityService : IIdentityService
    {
        private readonly HttpClient _client;
        private UserData userData;

        public IdentityService(HttpClient client)
        {
            _client = client;
            userData = new UserData();

        }



        public async void Logout()
        {
            await Task.Run(() =>
            {
                SecureStorage.Default.RemoveAll();
            });
        }
        public async Task<AuthenticationResult> LoginStep1(LoginDto dto)
        {

            StringContent content = new StringContent(JsonConvert.SerializeObject(dto), Encoding.UTF8, "application/json");
            var response = await _client.PostAsync("https://api.platform.example/api/v1/identity/LoginStep1", content);
            var result = await response.Content.ReadAsStringAsync();

            return JsonConvert.DeserializeObject<AuthenticationResult>(result);

        }
        public async Task<AuthenticationResult> RegisterStep1(UserDto dto)
        {

            StringContent content = new StringContent(JsonConvert.SerializeObject(dto), Encoding.UTF8, "application/json");
            var response = await _client.PostAsync("https://api.platform.example/api/v1/identity/registerstep1", content);
            var result = await response.Content.ReadAsStringAsync();

            return JsonConvert.DeserializeObject<AuthenticationResult>(result);
        }

        public async Task<AuthenticationResult> RegisterLoginStep2(LoginDto dto)
        {
            StringContent content = new StringContent(JsonConvert.SerializeObject(dto), Encoding.UTF8, "application/json");
            var response = await _client.PostAsync("https://api.platform.example/api/v1/identity/registerloginstep2", content);
            var result = await response.Content.ReadAsStringAsync();
            var sonuc = JsonConvert.DeserializeObject<AuthenticationResult>(result);

            if (sonuc.Success)
            {
                string role = JwtParser.ParseClaimsFromJwt(sonuc.Token).FirstOrDefault(a => a.Type == "role").Value;
                var handler = new JwtSecurityTokenHandler();
                var jsonToken = handler.ReadToken(sonuc.Token);
                var tokenS = jsonToken as JwtSecurityToken;
                string id = tokenS.Claims.FirstOrDefault(f => f.Type == "Id").Value;
                UserData userData = new UserData { RefreshToken = sonuc.RefreshToken, UserName = dto.UserName, AccessToken = sonuc.Token, Role = role, UserId = id };

                var userDataStr = JsonConvert.SerializeObject(userData);
                await SecureStorage.SetAsync("UserData", userDataStr);
                SD.UserData = userData;
                return new AuthenticationResult { Success = true };
            }
            else
            {
                return sonuc;
            }

        }

        public async Task<AuthenticationResult> RefreshToken(RefreshTokenRequest request)
        {

            StringContent content = new StringContent(JsonConvert.SerializeObject(request), Encoding.UTF8, "application/json");
            var response = await _client.PostAsync("https://api.platform.example/api/v1/identity/refresh", content);

            if (response.IsSuccessStatusCode)
            {
                var tokenResult = JsonConvert.DeserializeObject<AuthenticationResult>(await response.Content.ReadAsStringAsync());
                if (tokenResult == null)
                {
                    return new AuthenticationResult
                    {
                        Success = false,
                        Error = AuthError115
                    };
                }
                else
                {
                    if (tokenResult.Success)
                    {
                        if (tokenResult.Error == AuthError106)
                        {
                            return new AuthenticationResult { Success = true };
                        }
                        else
                        {
                            string role = JwtParser.ParseClaimsFromJwt(tokenResult.Token).FirstOrDefault(a => a.Type == "role").Value;
                            var handler = new JwtSecurityTokenHandler();
                            var jsonToken = handler.ReadToken(tokenResult.Token);
                            var tokenS = jsonToken as JwtSecurityToken;
                            string userId = tokenS.Claims.FirstOrDefault(f => f.Type == "Id").Value;
                            string userName = tokenS.Claims.FirstOrDefault(f => f.Type == "name").Value;
                            UserData userData = new UserData { RefreshToken = tokenResult.RefreshToken, UserName = userName, AccessToken = tokenResult.Token, Role = role, UserId = userId };

                            await Task.Run(() =>
                            {
                                SecureStorage.Default.Remove("UserData");
                            });

                            var userDataStr = JsonConvert.SerializeObject(userData);
                            await Task.Run(async () =>
                            {
                                await SecureStorage.Default.SetAsync("UserData", userDataStr);
                            });
                            SD.UserData = userData;
                            return new AuthenticationResult { Success = true };
                        }

                    }
                    else
                    {
                        await Task.Run(() =>
                        {
                            SecureStorage.Default.Remove("UserData");
                        });

                        return new AuthenticationResult { Success = false };
                    }

                }

            }
            else
            {
                Console.WriteLine(response.StatusCode.ToString());
                return new AuthenticationResult { Success = false, Error = response.StatusCode.ToString() };
            }
        }
    }

}
