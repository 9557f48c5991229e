// Stand-in for CurrieTechnologies.Razor.SweetAlert2 (SweetAlert2 dialogs for Blazor).
// Written only from the app's calls: SweetAlertService.FireAsync(SweetAlertOptions), the option
// properties the app sets, SweetAlertResult.Value, SweetAlertIcon.*, and AddSweetAlert2().
// The dialog itself is drawn by wwwroot/sweetalert2.js (function gardanorSweetAlert2.fire),
// served at _content/CurrieTechnologies.Razor.SweetAlert2/sweetalert2.js.
using Microsoft.Extensions.DependencyInjection;
using Microsoft.JSInterop;

namespace CurrieTechnologies.Razor.SweetAlert2
{
    /// <summary>Shows SweetAlert-style dialogs and toasts in the page through JS interop.</summary>
    public class SweetAlertService
    {
        /// <summary>The JS function the script in wwwroot defines.</summary>
        public const string JsFireFunction = "gardanorSweetAlert2.fire";

        private readonly IJSRuntime _js;

        public SweetAlertService(IJSRuntime jsRuntime)
        {
            _js = jsRuntime ?? throw new ArgumentNullException(nameof(jsRuntime));
        }

        /// <summary>
        /// Shows the dialog or toast and resolves when it is closed: Value "true" when confirmed, empty
        /// when cancelled or dismissed. A toast (no timer) stays until its confirm button is clicked.
        /// Never returns null: without an interactive JS runtime the result has an empty Value.
        /// </summary>
        public async Task<SweetAlertResult> FireAsync(SweetAlertOptions settings)
        {
            ArgumentNullException.ThrowIfNull(settings);

            var payload = new Dictionary<string, object?>
            {
                ["title"] = settings.Title,
                ["text"] = settings.Text,
                ["icon"] = settings.Icon?.Name,
                ["toast"] = settings.Toast ?? false,
                ["showCancelButton"] = settings.ShowCancelButton ?? false,
                ["confirmButtonText"] = settings.ConfirmButtonText,
                ["confirmButtonColor"] = settings.ConfirmButtonColor,
                ["cancelButtonText"] = settings.CancelButtonText,
                ["cancelButtonColor"] = settings.CancelButtonColor,
            };

            object? raw;
            try
            {
                // The CancellationToken overload has no default call timeout, so a dialog may stay
                // open as long as the user needs.
                raw = await _js.InvokeAsync<object?>(JsFireFunction, CancellationToken.None, new object?[] { payload });
            }
            catch (Exception ex) when (ex is JSDisconnectedException or InvalidOperationException
                                           or OperationCanceledException or JSException)
            {
                Console.Error.WriteLine($"[SweetAlert2 stand-in] {JsFireFunction} failed: {ex.GetType().Name}: {ex.Message}");
                return new SweetAlertResult();
            }

            return SweetAlertResult.From(raw);
        }
    }

    /// <summary>Options of one dialog (only those the app sets).</summary>
    public class SweetAlertOptions
    {
        public string? Title { get; set; }
        public string? Text { get; set; }
        public SweetAlertIcon? Icon { get; set; }
        public bool? Toast { get; set; }
        public bool? ShowCancelButton { get; set; }
        public string? ConfirmButtonText { get; set; }
        public string? ConfirmButtonColor { get; set; }
        public string? CancelButtonText { get; set; }
        public string? CancelButtonColor { get; set; }
    }

    /// <summary>The outcome of a dialog: Value is non-empty when the user confirmed.</summary>
    public class SweetAlertResult
    {
        public string? Value { get; set; }

        internal static SweetAlertResult From(object? raw)
        {
            // Defensive: the JS side answers a string, but a test double or a null/default answer
            // must still give a result.
            try
            {
                switch (raw)
                {
                    case null:
                        return new SweetAlertResult();
                    case string s:
                        return new SweetAlertResult { Value = s };
                    case System.Text.Json.JsonElement e:
                        return e.ValueKind switch
                        {
                            System.Text.Json.JsonValueKind.String => new SweetAlertResult { Value = e.GetString() },
                            System.Text.Json.JsonValueKind.True => new SweetAlertResult { Value = "true" },
                            System.Text.Json.JsonValueKind.Number => new SweetAlertResult { Value = e.GetRawText() },
                            System.Text.Json.JsonValueKind.Object when e.TryGetProperty("value", out var v)
                                => From(v),
                            _ => new SweetAlertResult(),
                        };
                    case bool b:
                        return new SweetAlertResult { Value = b ? "true" : null };
                    default:
                        return new SweetAlertResult { Value = raw.ToString() };
                }
            }
            catch (Exception)
            {
                return new SweetAlertResult();
            }
        }
    }

    /// <summary>The icon shown in a dialog.</summary>
    public sealed class SweetAlertIcon
    {
        public static readonly SweetAlertIcon Success = new("success");
        public static readonly SweetAlertIcon Error = new("error");
        public static readonly SweetAlertIcon Warning = new("warning");
        public static readonly SweetAlertIcon Info = new("info");
        public static readonly SweetAlertIcon Question = new("question");

        private SweetAlertIcon(string name) => Name = name;

        /// <summary>The icon's name as the script knows it.</summary>
        internal string Name { get; }

        public override string ToString() => Name;
    }

    /// <summary>Registration of the service.</summary>
    public static class SweetAlertServiceCollectionExtensions
    {
        /// <summary>Registers <see cref="SweetAlertService"/> (scoped: one per circuit).</summary>
        public static IServiceCollection AddSweetAlert2(this IServiceCollection services)
        {
            ArgumentNullException.ThrowIfNull(services);
            services.AddScoped<SweetAlertService>();
            return services;
        }
    }
}
