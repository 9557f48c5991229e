// Stand-in for MAUI Controls' Application and Page (Microsoft.Maui.Controls), only for the action
// sheet the app opens: Application.Current.MainPage.DisplayActionSheet picks its first button.
namespace Microsoft.Maui.Controls
{
    public class Application
    {
        /// <summary>The running application (one per process here, with a main page).</summary>
        public static Application? Current { get; set; } = new Application();

        public Page? MainPage { get; set; } = new Page();
    }

    public class Page
    {
        /// <summary>
        /// Shows an action sheet. On this device the user picks the first button; with no buttons,
        /// the sheet is dismissed with the cancel text. What was shown and picked goes to standard output.
        /// </summary>
        public Task<string?> DisplayActionSheet(string? title, string? cancel, string? destruction, params string[] buttons)
        {
            string? picked = buttons is { Length: > 0 } ? buttons[0] : cancel;
            var shown = string.Join(", ", (buttons ?? Array.Empty<string>()).Select(b => $"\"{b}\""));
            PhoneSettings.Report($"ActionSheet \"{title}\" [{shown}] cancel \"{cancel}\" destruction \"{destruction}\" -> \"{picked}\"");
            return Task.FromResult(picked);
        }
    }
}
