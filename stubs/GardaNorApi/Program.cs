// Stand-in for the Gardanor backend API (api.gardanor.example, api.platform.example, storage.platform.example),
// written from the app's callers (src/Services/*.cs): one minimal-API process, state in memory (ApiStore),
// seeded at start from seed.json. JSON in and out goes through Newtonsoft with the GardaNor.DAL types, so both
// sides agree on names. Listens on http://127.0.0.1:5090 unless --urls / ASPNETCORE_URLS say otherwise.
using System.Text;
using GardaNor.DAL.Dto.Responses;
using GardaNor.DAL.Models;
using Microsoft.AspNetCore.Routing;
using Newtonsoft.Json;

namespace GardaNor.Api;

public class Program
{
    public const string DefaultUrl = "http://127.0.0.1:5090";
    public const string Prefix = "/api/v1/";

    public static void Main(string[] args)
    {
        var builder = WebApplication.CreateBuilder(args);
        if (string.IsNullOrWhiteSpace(builder.Configuration["urls"]))
        {
            builder.WebHost.UseUrls(DefaultUrl);
        }
        builder.Services.AddSingleton<ApiStore>();
        builder.Services.Configure<RouteOptions>(o => o.LowercaseUrls = false);

        var app = builder.Build();
        var store = app.Services.GetRequiredService<ApiStore>();

        app.MapGet("/", () => Results.Text("Gardanor API stand-in: /api/v1/... (see stubs/GardaNorApi), pictures at /pictures/{name}."));

        // Stored and seed images (PictureUrl, SD.PictureUrl + KategoriPicUrl).
        app.MapGet("/pictures/{name}", (string name) =>
        {
            return store.Images.TryGetValue(name, out var image)
                ? Results.File(image.Data, image.ContentType)
                : Results.NotFound();
        });

        var api = new ApiRoutes(app, store);
        IdentityEndpoints.Map(api);
        KategoriEndpoints.Map(api);
        MagazaEndpoints.Map(api);
        PictureEndpoints.Map(api);
        MuhasebeEndpoints.Map(api);
        PttEndpoints.Map(api);

        app.Run();
    }
}

/// <summary>How a route is guarded.</summary>
public enum Guard
{
    /// <summary>The app calls it without a token.</summary>
    None,
    /// <summary>The app sends a token: a valid, unexpired Bearer token the stand-in issued is required.</summary>
    Token,
    /// <summary>The pictures storage: the "ApiKey" header must equal the configured ApiKey.</summary>
    ApiKey,
}

/// <summary>One request as the handlers see it.</summary>
public class Call
{
    public required HttpContext Http { get; init; }
    public required ApiStore Store { get; init; }
    public required string BodyText { get; init; }
    /// <summary>The signed-in user (Guard.Token routes).</summary>
    public StoredUser? User { get; init; }

    public string BaseUrl => $"{Http.Request.Scheme}://{Http.Request.Host}";

    public string Route(string name) => Convert.ToString(Http.GetRouteValue(name)) ?? "";

    public string? Query(string name)
    {
        foreach (var kv in Http.Request.Query)
        {
            if (string.Equals(kv.Key, name, StringComparison.OrdinalIgnoreCase)) return kv.Value.ToString();
        }
        return null;
    }

    /// <summary>The JSON body as T (Newtonsoft); throws BadRequestException when it is missing or malformed.</summary>
    public T Body<T>() where T : class
    {
        if (string.IsNullOrWhiteSpace(BodyText)) throw new BadRequestException("İstek gövdesi boş.");
        try
        {
            return JsonConvert.DeserializeObject<T>(BodyText) ?? throw new BadRequestException("İstek gövdesi boş.");
        }
        catch (JsonException e)
        {
            throw new BadRequestException("İstek gövdesi okunamadı: " + e.Message);
        }
    }

    /// <summary>Absolute address of a stored picture file.</summary>
    public string PictureUrl(string? file) => string.IsNullOrEmpty(file) ? "" : BaseUrl + "/pictures/" + file;

    /// <summary>True when <paramref name="userId"/> is the signed-in user's (or empty).</summary>
    public bool IsSelf(string? userId) =>
        string.IsNullOrWhiteSpace(userId) || string.Equals(userId.Trim(), User?.Id, StringComparison.OrdinalIgnoreCase);
}

public class BadRequestException : Exception
{
    public BadRequestException(string message) : base(message) { }
}

/// <summary>Answers (ResponseDto / AuthenticationResult), serialized with Newtonsoft.</summary>
public static class Answer
{
    public static IResult Json(object value, int status = 200) =>
        Results.Content(JsonConvert.SerializeObject(value), "application/json; charset=utf-8", Encoding.UTF8, status);

    public static IResult Ok(object? result, string message = "") =>
        Json(new ResponseDto { IsSuccess = true, Result = result!, DisplayMessage = message });

    public static IResult Fail(string message, int status = 200, params string[] errors) =>
        Json(new ResponseDto { IsSuccess = false, DisplayMessage = message, ErrorMessages = errors.Length > 0 ? errors.ToList() : new List<string> { message } }, status);

    public static IResult Unauthorized() => Fail("Yetkisiz erişim", 401);

    public static IResult Forbidden() => Fail("Yetkisiz erişim", 403);

    public static IResult Auth(AuthenticationResult result) => Json(result);

    public static IResult AuthError(string error) => Json(new AuthenticationResult { Success = false, Error = error });
}

/// <summary>Maps routes under /api/v1/: reads the body, checks the guard, runs the handler under the store's lock.</summary>
public class ApiRoutes
{
    private readonly WebApplication _app;
    public ApiStore Store { get; }

    public ApiRoutes(WebApplication app, ApiStore store)
    {
        _app = app;
        Store = store;
    }

    public void Get(string route, Guard guard, Func<Call, IResult> handler) => Map("GET", route, guard, handler);
    public void Post(string route, Guard guard, Func<Call, IResult> handler) => Map("POST", route, guard, handler);
    public void Delete(string route, Guard guard, Func<Call, IResult> handler) => Map("DELETE", route, guard, handler);

    private void Map(string method, string route, Guard guard, Func<Call, IResult> handler)
    {
        // Routing matches case-insensitively and with or without a trailing slash.
        _app.MapMethods(Program.Prefix + route.Trim('/'), new[] { method }, async (HttpContext http) =>
        {
            string body;
            using (var reader = new StreamReader(http.Request.Body, Encoding.UTF8))
            {
                body = await reader.ReadToEndAsync();
            }
            StoredUser? user = null;
            if (guard == Guard.ApiKey)
            {
                var key = http.Request.Headers["ApiKey"].ToString();
                if (!string.Equals(key, Store.ApiKey, StringComparison.Ordinal)) return Answer.Unauthorized();
            }
            lock (Store.Gate)
            {
                if (guard == Guard.Token)
                {
                    var header = http.Request.Headers.Authorization.ToString();
                    var token = header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) ? header[7..].Trim() : null;
                    user = Store.FindUser(Store.Tokens.ValidateAndGetUserId(token, checkLifetime: true));
                    if (user == null) return Answer.Unauthorized();
                }
                try
                {
                    return handler(new Call { Http = http, Store = Store, BodyText = body, User = user });
                }
                catch (BadRequestException e)
                {
                    return Answer.Fail("Geçersiz istek", 400, e.Message);
                }
            }
        });
    }
}
