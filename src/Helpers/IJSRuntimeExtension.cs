/*
 * Extension methods on IJSRuntime that call the JavaScript function ShowToastr with a level string
 * ("success", "error" or "info") followed by the message, awaiting the interop call.
 */
using Microsoft.JSInterop;

namespace Gardanor.Mobile.Helpers;
public static class IJSRuntimeExtension
{
    public static async ValueTask ToastrSuccess(this IJSRuntime jsRuntime, string message)
    {
        await jsRuntime.InvokeVoidAsync("ShowToastr", "success", message);
    }

    public static async ValueTask ToastrError(this IJSRuntime jsRuntime, string message)
    {
        await jsRuntime.InvokeVoidAsync("ShowToastr", "error", message);
    }

    public static async ValueTask ToastrInfo(this IJSRuntime jsRuntime, string message)
    {
        await jsRuntime.InvokeVoidAsync("ShowToastr", "info", message);
    }
}
