// Stand-in for the Gardanor backend API: identity (SMS login and registration, token refresh, profile update,
// membership deletion, T.C. Kimlik No check), as src/Services/IdentityService.cs and MuhasebeService.cs call it.
using GardaNor.DAL;
using GardaNor.DAL.Dto.Requests;
using GardaNor.DAL.Dto.Responses;
using Newtonsoft.Json;

namespace GardaNor.Api;

public static class IdentityEndpoints
{
    public static void Map(ApiRoutes api)
    {
        api.Post("identity/LoginStep1", Guard.None, LoginStep1);
        api.Post("identity/registerstep1", Guard.None, RegisterStep1);
        api.Post("identity/registerloginstep2", Guard.None, RegisterLoginStep2);
        api.Post("identity/refresh", Guard.None, Refresh);
        api.Post("identity/profileupdate", Guard.Token, ProfileUpdate);
        api.Post("identity/DeleteMembership/{userId}", Guard.Token, DeleteMembership);
        api.Post("identity/CheckTcKimlikNo", Guard.None, CheckTcKimlikNo);
    }

    /// <summary>Identity steps answer AuthenticationResult, also for a body that cannot be read.</summary>
    private static T? TryBody<T>(Call call) where T : class
    {
        try { return string.IsNullOrWhiteSpace(call.BodyText) ? null : JsonConvert.DeserializeObject<T>(call.BodyText); }
        catch (JsonException) { return null; }
    }

    private static IResult LoginStep1(Call call)
    {
        var dto = TryBody<LoginDto>(call);
        var gsm = ApiStore.NormalizeGsm(dto?.UserName);
        if (gsm == null) return Answer.AuthError("Geçerli bir GSM numarası giriniz (5xx xxx xx xx).");
        var user = call.Store.FindUserByGsm(gsm);
        if (user == null) return Answer.AuthError("Bu GSM numarası ile kayıtlı üyelik bulunamadı. Lütfen önce kayıt olunuz.");
        if (!user.IsActive) return Answer.AuthError("Üyeliğiniz aktif değil.");
        call.Store.SendSmsCode(gsm);
        return Answer.Auth(new AuthenticationResult { Success = true });
    }

    private static IResult RegisterStep1(Call call)
    {
        var dto = TryBody<UserDto>(call);
        if (dto == null) return Answer.AuthError("Kayıt bilgileri okunamadı.");
        var gsm = ApiStore.NormalizeGsm(string.IsNullOrWhiteSpace(dto.Gsm) ? dto.UserName : dto.Gsm);
        if (gsm == null) return Answer.AuthError("Geçerli bir GSM numarası giriniz (5xx xxx xx xx).");
        if (string.IsNullOrWhiteSpace(dto.Ad) || string.IsNullOrWhiteSpace(dto.Soyad)) return Answer.AuthError("Adınızı ve soyadınızı giriniz.");

        var store = call.Store;
        var user = store.FindUserByGsm(gsm);
        if (user != null && user.IsVerified)
        {
            return Answer.AuthError("Bu GSM numarası ile kayıtlı bir üyelik var. Lütfen giriş yapınız.");
        }
        if (user == null)
        {
            user = new StoredUser { Gsm = gsm };
            store.Users.Add(user);
        }
        // A registration whose code was never confirmed is taken over by the new one.
        user.Ad = dto.Ad.Trim();
        user.Soyad = dto.Soyad.Trim();
        user.Role = "Alici";
        user.IsActive = true;
        user.IsIletisimIzin = dto.IsIletisimIzin;
        bool hasLocation = !(dto.Latitude == 0 && dto.Longitude == 0);
        user.Latitude = hasLocation ? dto.Latitude : null;
        user.Longitude = hasLocation ? dto.Longitude : null;
        user.Cari = new CariDto { Id = user.Id, IsProfilCari = false, IsCariHizmetAktif = false };
        store.AltKategoriIdsOf(user.Id);
        store.SendSmsCode(gsm);
        return Answer.Auth(new AuthenticationResult { Success = true });
    }

    private static IResult RegisterLoginStep2(Call call)
    {
        var dto = TryBody<LoginDto>(call);
        var gsm = ApiStore.NormalizeGsm(dto?.UserName);
        if (gsm == null) return Answer.AuthError("Geçerli bir GSM numarası giriniz (5xx xxx xx xx).");
        var store = call.Store;
        var user = store.FindUserByGsm(gsm);
        if (user == null) return Answer.AuthError("Bu GSM numarası ile kayıtlı üyelik bulunamadı.");
        if (!store.SmsCodes.TryGetValue(gsm, out var expected)) return Answer.AuthError("Doğrulama kodu bulunamadı. Lütfen yeniden kod isteyiniz.");
        // The code box's mask is "000-000": accept the six digits with or without the dash.
        var code = new string((dto!.Code ?? "").Where(char.IsDigit).ToArray());
        if (code != expected) return Answer.AuthError("Doğrulama kodu hatalı.");
        store.SmsCodes.TryRemove(gsm, out _);
        user.IsVerified = true;
        return Answer.Auth(store.IssueTokens(user));
    }

    private static IResult Refresh(Call call)
    {
        var dto = TryBody<RefreshTokenRequest>(call);
        var store = call.Store;
        if (dto == null) return Answer.AuthError("Oturum bilgisi okunamadı.");

        var validUserId = store.Tokens.ValidateAndGetUserId(dto.Token, checkLifetime: true);
        if (validUserId != null && store.FindUser(validUserId) != null)
        {
            // The access token is still good: nothing to renew.
            return Answer.Auth(new AuthenticationResult { Success = true, Error = SD.HataMesajlari.AuthError106 });
        }

        if (!string.IsNullOrEmpty(dto.RefreshToken) && store.RefreshTokens.TryGetValue(dto.RefreshToken, out var record))
        {
            var user = store.FindUser(record.UserId);
            // An expired access token that the stand-in signed must belong to the same user.
            var tokenUserId = store.Tokens.ValidateAndGetUserId(dto.Token, checkLifetime: false);
            bool sameUser = tokenUserId == null || string.Equals(tokenUserId, record.UserId, StringComparison.OrdinalIgnoreCase);
            if (user != null && record.ExpiresUtc > DateTime.UtcNow && sameUser)
            {
                store.RefreshTokens.Remove(dto.RefreshToken);
                return Answer.Auth(store.IssueTokens(user));
            }
            if (user == null || record.ExpiresUtc <= DateTime.UtcNow)
            {
                store.RefreshTokens.Remove(dto.RefreshToken);
            }
        }
        return Answer.AuthError("Oturumunuzun süresi doldu. Lütfen tekrar giriş yapınız.");
    }

    private static IResult ProfileUpdate(Call call)
    {
        var dto = call.Body<UserUpdateDto>();
        if (!call.IsSelf(dto.Id)) return Answer.Forbidden();
        var user = call.User!;
        if (!string.IsNullOrWhiteSpace(dto.Gsm))
        {
            var gsm = ApiStore.NormalizeGsm(dto.Gsm);
            if (gsm == null) return Answer.Fail("Geçerli bir GSM numarası giriniz.");
            var other = call.Store.FindUserByGsm(gsm);
            if (other != null && other != user) return Answer.Fail("Bu GSM numarası başka bir üyelikte kayıtlı.");
            user.Gsm = gsm;
        }
        if (!string.IsNullOrWhiteSpace(dto.Ad)) user.Ad = dto.Ad.Trim();
        if (!string.IsNullOrWhiteSpace(dto.Soyad)) user.Soyad = dto.Soyad.Trim();
        return Answer.Ok(new UserUpdateDto { Id = user.Id, Ad = user.Ad, Soyad = user.Soyad, Gsm = user.Gsm }, "Profil güncellendi.");
    }

    private static IResult DeleteMembership(Call call)
    {
        var userId = call.Route("userId");
        if (!call.IsSelf(userId)) return Answer.Forbidden();
        call.Store.RemoveUser(call.User!);
        return Answer.Ok(null, "Üyelik silindi.");
    }

    private static IResult CheckTcKimlikNo(Call call)
    {
        var dto = call.Body<TcKimlikNoDto>();
        var tc = Convert.ToString(dto.TCNo, System.Globalization.CultureInfo.InvariantCulture)?.Trim() ?? "";
        bool namesPresent = !string.IsNullOrWhiteSpace(dto.Ad) && !string.IsNullOrWhiteSpace(dto.Soyad);
        int year = Convert.ToInt32(dto.DogumYil);
        bool yearPresent = year >= 1900 && year <= ApiStore.NowTr.Year;
        if (!IsValidTcKimlikNo(tc)) return Answer.Fail("T.C. Kimlik No geçersiz.");
        if (!namesPresent || !yearPresent) return Answer.Fail("Ad, soyad ve doğum yılı giriniz.");
        return Answer.Ok(true, "T.C. Kimlik No doğrulandı.");
    }

    /// <summary>The published check-digit rules: 11 digits, first not 0,
    /// 10th = ((d1+d3+d5+d7+d9)*7 - (d2+d4+d6+d8)) mod 10, 11th = (d1+...+d10) mod 10.</summary>
    public static bool IsValidTcKimlikNo(string tc)
    {
        if (tc.Length != 11 || !tc.All(char.IsAsciiDigit) || tc[0] == '0') return false;
        var d = tc.Select(c => c - '0').ToArray();
        int odd = d[0] + d[2] + d[4] + d[6] + d[8];
        int even = d[1] + d[3] + d[5] + d[7];
        int d10 = ((odd * 7 - even) % 10 + 10) % 10;
        int d11 = d.Take(10).Sum() % 10;
        return d[9] == d10 && d[10] == d11;
    }
}
