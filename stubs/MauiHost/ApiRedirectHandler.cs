// Stand-in for the network between the phone and the Gardanor backend: the app's services name the API by
// host (api.gardanor.example, api.platform.example, storage.platform.example); this handler sends those
// requests to the API stand-in instead, keeping method, headers, body, path and query.
namespace GardaNor.MauiHost;

/// <summary>
/// Rewrites requests whose host is one of <see cref="ApiHosts"/> to <see cref="Target"/> (scheme, host, port,
/// and the target's path as a prefix), keeping the request's path and query. Other requests pass unchanged.
/// Use <c>new ApiRedirectHandler(target)</c> in an IHttpClientFactory pipeline (the factory sets the inner
/// handler), or <c>new ApiRedirectHandler(target, inner)</c> standalone, e.g. with a WebApplicationFactory's
/// <c>Server.CreateHandler()</c> as inner handler in tests.
/// </summary>
public class ApiRedirectHandler : DelegatingHandler
{
    /// <summary>The hosts the app's services use for the backend API and the pictures storage.</summary>
    public static readonly IReadOnlyList<string> ApiHosts = new[]
    {
        "api.gardanor.example",
        "api.platform.example",
        "storage.platform.example",
    };

    public Uri Target { get; }

    /// <summary>For an IHttpClientFactory pipeline: the factory supplies the inner handler.</summary>
    public ApiRedirectHandler(Uri target)
    {
        Target = target ?? throw new ArgumentNullException(nameof(target));
    }

    /// <summary>Standalone: sends the rewritten requests through <paramref name="innerHandler"/>.</summary>
    public ApiRedirectHandler(Uri target, HttpMessageHandler innerHandler) : base(innerHandler)
    {
        Target = target ?? throw new ArgumentNullException(nameof(target));
    }

    /// <summary>True when <paramref name="uri"/> names one of the API hosts.</summary>
    public static bool IsApiHost(Uri? uri) =>
        uri is { IsAbsoluteUri: true } && ApiHosts.Contains(uri.Host, StringComparer.OrdinalIgnoreCase);

    /// <summary>The address <paramref name="uri"/> is sent to: the target with the request's path and query.</summary>
    public static Uri Rewrite(Uri uri, Uri target)
    {
        if (!IsApiHost(uri))
        {
            return uri;
        }
        var prefix = target.AbsolutePath.TrimEnd('/');
        var builder = new UriBuilder(target.Scheme, target.Host, target.Port)
        {
            Path = prefix + uri.AbsolutePath,
            Query = uri.Query.TrimStart('?'),
        };
        return builder.Uri;
    }

    protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
    {
        if (IsApiHost(request.RequestUri))
        {
            request.RequestUri = Rewrite(request.RequestUri!, Target);
            request.Headers.Host = null;
        }
        return base.SendAsync(request, cancellationToken);
    }

    protected override HttpResponseMessage Send(HttpRequestMessage request, CancellationToken cancellationToken)
    {
        if (IsApiHost(request.RequestUri))
        {
            request.RequestUri = Rewrite(request.RequestUri!, Target);
            request.Headers.Host = null;
        }
        return base.Send(request, cancellationToken);
    }
}
