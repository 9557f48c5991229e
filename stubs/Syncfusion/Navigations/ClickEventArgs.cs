// Stand-in for Syncfusion.Blazor (the package is not served here).
// Toolbar click arguments: the image editor raises ToolbarItemClicked with a ClickEventArgs whose
// Item describes the clicked toolbar button (Id, Text, IconCss).
namespace Syncfusion.Blazor.Navigations
{
    /// <summary>A toolbar item as seen by a click handler.</summary>
    public class ItemModel
    {
        public string? Id { get; set; }
        public string? Text { get; set; }
        public string? IconCss { get; set; }
    }

    /// <summary>Arguments of a toolbar item click.</summary>
    public class ClickEventArgs
    {
        public ItemModel Item { get; set; } = new();
    }
}
