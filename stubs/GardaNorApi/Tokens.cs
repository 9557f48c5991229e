// Stand-in for the Gardanor backend API: the JWT access tokens (HS256, the stand-in's own key) and refresh tokens
// the identity steps hand out. Payload claims use the short names the app reads: Id, name, role, exp.
using System.IdentityModel.Tokens.Jwt;
using System.Security.Cryptography;
using System.Text;
using Microsoft.IdentityModel.Tokens;

namespace GardaNor.Api;

public class TokenService
{
    public static readonly TimeSpan AccessTokenLifetime = TimeSpan.FromHours(24);
    public static readonly TimeSpan RefreshTokenLifetime = TimeSpan.FromDays(30);

    private readonly SymmetricSecurityKey _key;

    public TokenService(string jwtKey)
    {
        var bytes = Encoding.UTF8.GetBytes(jwtKey ?? "");
        // HS256 in IdentityModel needs at least 256 bits; a shorter configured key is stretched.
        if (bytes.Length < 32)
        {
            bytes = SHA256.HashData(bytes);
        }
        _key = new SymmetricSecurityKey(bytes);
    }

    /// <summary>A signed token for <paramref name="user"/> that expires <paramref name="lifetime"/> from now
    /// (negative: already expired).</summary>
    public string CreateAccessToken(StoredUser user, TimeSpan lifetime)
    {
        var now = DateTimeOffset.UtcNow;
        var exp = now.Add(lifetime);
        var iat = exp < now ? exp.AddHours(-24) : now;
        var header = new JwtHeader(new SigningCredentials(_key, SecurityAlgorithms.HmacSha256));
        var payload = new JwtPayload
        {
            { "Id", user.Id },
            { "name", user.Gsm },
            { "role", user.Role },
            { "jti", Guid.NewGuid().ToString("N") },
            { "iat", iat.ToUnixTimeSeconds() },
            { "exp", exp.ToUnixTimeSeconds() },
        };
        return new JwtSecurityTokenHandler().WriteToken(new JwtSecurityToken(header, payload));
    }

    public static string CreateRefreshToken() => Convert.ToBase64String(RandomNumberGenerator.GetBytes(48));

    /// <summary>The user id ("Id" claim) of a token this stand-in signed; null when the signature is wrong, the
    /// token cannot be read, or (with <paramref name="checkLifetime"/>) it has expired.</summary>
    public string? ValidateAndGetUserId(string? token, bool checkLifetime)
    {
        if (string.IsNullOrWhiteSpace(token)) return null;
        try
        {
            var handler = new JwtSecurityTokenHandler { MapInboundClaims = false };
            var parameters = new TokenValidationParameters
            {
                ValidateIssuer = false,
                ValidateAudience = false,
                ValidateIssuerSigningKey = true,
                IssuerSigningKey = _key,
                ValidateLifetime = checkLifetime,
                RequireExpirationTime = true,
                ClockSkew = TimeSpan.Zero,
                NameClaimType = "name",
                RoleClaimType = "role",
            };
            var principal = handler.ValidateToken(token, parameters, out _);
            return principal.FindFirst("Id")?.Value;
        }
        catch (Exception)
        {
            return null;
        }
    }
}
