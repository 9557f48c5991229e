using Bunit;
using Xunit;
using CurrieTechnologies.Razor.SweetAlert2;
using GardaNor.DAL;
using GardaNor.DAL.Dto.Requests;
using GardaNor.DAL.Models;
using Gardanor.Mobile.Services;
using GardaNor.MauiHost;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Storage;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Gardanor.Mobile.Tests;

/// <summary>
/// A page test: the app's own registration, talking to the in-process API stand-in (a new one
/// per test, so every test starts from the seed), with the phone's storage and SD reset.
/// </summary>
public abstract class AppTest : BunitContext
{
    public const string Istanbul = "41.0082,28.9784";

    protected WebApplicationFactory<GardaNor.Api.Program> Api { get; } = new();

    protected AppTest()
    {
        SecureStorage.Default.RemoveAll();
        SD.UserData = new UserData();
        Environment.SetEnvironmentVariable("GARDANOR_LOCATION", Istanbul);
        Environment.SetEnvironmentVariable("GARDANOR_PHOTO", null);
        GardaNor.PayTr.PayTrGateway.Reset();

        Program.UsePhoneCulture();
        Program.ApplySettings(new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string?>
        {
            ["PaytrPostUrl"] = PayTrServer.Address + "odeme",
            ["PaytrIframeTokenUrl"] = PayTrServer.Address + "odeme/api/get-token",
            ["PictureUrl"] = "http://localhost/pictures/",
            ["ApiKey"] = Api.Services.GetRequiredService<IConfiguration>()["ApiKey"],
        }).Build());

        JSInterop.Mode = JSRuntimeMode.Loose;
        Gardanor.Mobile.MauiProgram.RegisterServices(Services);
        Services.ConfigureHttpClientDefaults(http => http
            .ConfigurePrimaryHttpMessageHandler(() => Api.Server.CreateHandler())
            .AddHttpMessageHandler(() => new ApiRedirectHandler(new Uri("http://localhost"))));
    }

    /// <summary>Signs a seeded or registered number in through the app's own identity service.</summary>
    protected UserData SignIn(string gsm)
    {
        var identity = Services.GetRequiredService<Gardanor.Mobile.Services.IServices.IIdentityService>();
        Assert.True(identity.LoginStep1(new LoginDto { UserName = gsm }).Result.Success);
        string code;
        lock (Store.Gate)
        {
            code = Store.SmsCodes[gsm];
        }
        Assert.True(identity.RegisterLoginStep2(new LoginDto { UserName = gsm, Code = code }).Result.Success);
        return SD.UserData;
    }

    /// <summary>What the phone stand-in writes (the dialer, the launcher) while act and the handlers it awaits run.</summary>
    protected static string Phone(Func<Task> act)
    {
        var console = Console.Out;
        var output = new StringWriter();
        Console.SetOut(output);
        try { act().GetAwaiter().GetResult(); } finally { Console.SetOut(console); }
        return output.ToString();
    }

    protected GardaNor.Api.ApiStore Store => Api.Services.GetRequiredService<GardaNor.Api.ApiStore>();

    protected string CurrentUri => Services.GetRequiredService<Microsoft.AspNetCore.Components.NavigationManager>().Uri;

    /// <summary>The texts of every dialog and toast the page has shown, in order.</summary>
    protected List<string?> Alerts() => JSInterop.Invocations[SweetAlertService.JsFireFunction]
        .Select(i => ((IDictionary<string, object?>)i.Arguments[0]!)["text"] as string).ToList();

    /// <summary>Dialogs with a cancel button answer as the user does: confirmed or cancelled.</summary>
    protected void AnswerDialogs(bool confirm) => JSInterop
        .Setup<object?>(SweetAlertService.JsFireFunction, i => ((IDictionary<string, object?>)i.Arguments[0]!)["showCancelButton"] is true)
        .SetResult(confirm ? "true" : "");

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            Api.Dispose();
        }
        base.Dispose(disposing);
    }
}

/// <summary>The PayTR stand-in on a loopback port: PayTrService posts to it with its own HttpClient.</summary>
public static class PayTrServer
{
    private static readonly Lazy<string> address = new(() =>
    {
        var factory = new WebApplicationFactory<GardaNor.PayTr.Program>();
        factory.UseKestrel(0);
        factory.StartServer();
        return factory.ClientOptions.BaseAddress.ToString();
    });

    public static string Address => address.Value;
}
