/*
 * Reads claims from a JWT without checking its signature: the middle dot-separated segment is
 * base64url-decoded, and each top-level JSON property becomes one claim holding the value's string
 * form.
 */
using System.Security.Claims;
using System.Text.Json;

namespace Gardanor.Mobile.Helpers;

public static class JwtParser
{
    public static IEnumerable<Claim> ParseClaimsFromJwt(string jwt)
    {
        var claims = new List<Claim>();
        var payload = jwt.Split('.')[1];
        var jsonBytes = ParseBase64WithoutPadding(payload);
        var keyValuePairs = JsonSerializer.Deserialize<Dictionary<string, object>>(jsonBytes);
        claims.AddRange(keyValuePairs!.Select(kvp => new Claim(kvp.Key, kvp.Value.ToString()!)));
        return claims;
    }

    private static byte[] ParseBase64WithoutPadding(string base64)
    {
        base64 = base64.Replace('-', '+').Replace('_', '/');
        // Base64url drops padding, so a remainder of 2 gets "==" and 3 gets "=" (a 6-character
        // segment becomes 8), while other remainders pass through unchanged.
        switch (base64.Length % 4)
        {
            case 2: base64 += "=="; break;
            case 3: base64 += "="; break;
        }
        return Convert.FromBase64String(base64);
    }
}
