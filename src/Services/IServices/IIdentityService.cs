/*
 * The first steps of login and registration, a shared second step, and token refresh each return
 * an AuthenticationResult, while Logout is synchronous.
 */
using GardaNor.DAL.Dto.Requests;
using GardaNor.DAL.Dto.Responses;

namespace Gardanor.Mobile.Services.IServices;

public interface IIdentityService
{
    Task<AuthenticationResult> LoginStep1(LoginDto dto);
    Task<AuthenticationResult> RegisterStep1(UserDto dto);
    Task<AuthenticationResult> RegisterLoginStep2(LoginDto dto);
    Task<AuthenticationResult> RefreshToken(RefreshTokenRequest request);
    void Logout();
}
