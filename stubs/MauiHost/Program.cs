// Stand-in for MAUI's BlazorWebView: a Blazor Server host that runs the app (Gardanor.Mobile) in a browser.
// As BlazorWebView: the app's root component Gardanor.Mobile.Main runs interactively without prerendering,
// the app's wwwroot is served at the site root (the host page's npm stylesheets at /lib), and the app's own
// service registration (MauiProgram.RegisterServices) is used. In place of the phone's network: every
// IHttpClientFactory client sends the API hosts to the API stand-in (ApiRedirectHandler), and SD's PayTR and
// picture addresses and BaseService.ApiKey come from configuration (appsettings.json, environment variables,
// command line).
// As on the phone, the app runs in Turkish (tr-TR).
using System.Globalization;
using GardaNor.DAL;
using Gardanor.Mobile.Services;
using Microsoft.AspNetCore.Http.HttpResults;
using Microsoft.Extensions.FileProviders;

namespace GardaNor.MauiHost;

public class Program
{
    public const string DefaultUrl = "http://127.0.0.1:5000";
    public const string DefaultApiBaseAddress = "http://127.0.0.1:5090";
    public const string DefaultPaytrPostUrl = "http://127.0.0.1:5091/odeme";
    public const string DefaultPaytrIframeTokenUrl = "http://127.0.0.1:5091/odeme/api/get-token";
    public const string DefaultPictureUrl = "http://127.0.0.1:5090/pictures/";
    public const string DefaultApiKey = "gardanor-local-key";

    public static void Main(string[] args)
    {
        UsePhoneCulture();
        var builder = WebApplication.CreateBuilder(args);

        // Serve the referenced projects' static web assets (the app's wwwroot at "/", the stand-ins' _content/...)
        // from the build in any environment, not only in Development.
        builder.WebHost.UseStaticWebAssets();
        if (string.IsNullOrWhiteSpace(builder.Configuration["urls"]))
        {
            builder.WebHost.UseUrls(DefaultUrl);
        }

        builder.Services.AddRazorComponents().AddInteractiveServerComponents();

        // The app's own service registration (IHttpClientFactory, the app services, SweetAlert2).
        Gardanor.Mobile.MauiProgram.RegisterServices(builder.Services);

        // The API redirect: every IHttpClientFactory client sends the API hosts to the API stand-in.
        // (Configuration is read from the built host, so a WebApplicationFactory's configuration applies too.)
        builder.Services.ConfigureHttpClientDefaults(http => http.AddHttpMessageHandler(services =>
            new ApiRedirectHandler(new Uri(Setting(services.GetRequiredService<IConfiguration>(), "ApiBaseAddress", DefaultApiBaseAddress)))));

        var app = builder.Build();

        ApplySettings(app.Configuration);

        app.UseAntiforgery();
        app.MapStaticAssets();

        // The host page's stylesheets (Bootstrap, Ionicons), which start.sh installs from npm into node_modules/.
        var lib = Path.Combine(app.Environment.ContentRootPath, "node_modules");
        if (Directory.Exists(lib))
        {
            app.UseStaticFiles(new StaticFileOptions { FileProvider = new PhysicalFileProvider(lib), RequestPath = "/lib" });
        }

        app.MapRazorComponents<App>()
            .AddInteractiveServerRenderMode()
            .AddAdditionalAssemblies(typeof(Gardanor.Mobile.Main).Assembly);

        // BlazorWebView loads the host page for any address; an address no app route matches gets the same
        // page, and the app's Router shows its "not found" content.
        app.MapFallback(() => new RazorComponentResult<App>());

        app.Run();
    }

    /// <summary>The phone's culture, Turkish: for every thread (default thread culture and UI culture) and this one.</summary>
    public static void UsePhoneCulture()
    {
        var tr = CultureInfo.GetCultureInfo("tr-TR");
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.DefaultThreadCurrentUICulture = tr;
        CultureInfo.CurrentCulture = CultureInfo.CurrentUICulture = tr;
    }

    /// <summary>Sets SD's PayTR and picture addresses and BaseService.ApiKey from configuration.</summary>
    public static void ApplySettings(IConfiguration configuration)
    {
        SD.PaytrPostUrl = Setting(configuration, "PaytrPostUrl", DefaultPaytrPostUrl);
        SD.PaytrIframeTokenUrl = Setting(configuration, "PaytrIframeTokenUrl", DefaultPaytrIframeTokenUrl);
        SD.PictureUrl = Setting(configuration, "PictureUrl", DefaultPictureUrl);
        BaseService.ApiKey = Setting(configuration, "ApiKey", DefaultApiKey);
    }

    private static string Setting(IConfiguration configuration, string key, string fallback)
    {
        var value = configuration[key];
        return string.IsNullOrWhiteSpace(value) ? fallback : value;
    }
}
