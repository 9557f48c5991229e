// Stand-in for Syncfusion.Blazor (the package is not served here).
// Theme: the theme names the app passes to components' Theme parameter. The stand-in renders
// plain HTML, so the theme is accepted and ignored.
namespace Syncfusion.Blazor
{
    /// <summary>Visual theme names used by the app (Tailwind, Bootstrap5); accepted, not applied.</summary>
    public enum Theme
    {
        Tailwind,
        Bootstrap5,
    }
}
