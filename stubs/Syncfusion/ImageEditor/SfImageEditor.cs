// Stand-in for Syncfusion.Blazor (the package is not served here).
// SfImageEditor: holds one image and shows it.
//   <div class="sf-image-editor" data-sf-standin="SfImageEditor" style="height:{Height};width:{Width}">
//     <div class="sf-image-editor-toolbar">
//       <button type="button" id="{item Name}" title="{item Text}" class="sf-image-editor-toolbar-item {item IconCss}">{item Text}</button> ...
//     </div>
//     <div class="sf-image-editor-canvas"><img class="sf-image-editor-image" src="{data URL}"></div>  (img only when an image is open)
//   </div>
//   DOM "click" on a toolbar button -> ToolbarItemClicked(ClickEventArgs{Item{Id=Name, Text, IconCss}}).
// Methods: OpenAsync(data URL or bare base64) opens an image; GetImageDataUrlAsync() gives the current
// image as a data URL ("" when none; the opened data URL unchanged until edited); RotateAsync(degrees)
// really rotates the pixels with SkiaSharp (clockwise, canvas grown to fit) and keeps the result as PNG.
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using SkiaSharp;
using Syncfusion.Blazor.Navigations;

namespace Syncfusion.Blazor.ImageEditor
{
    /// <summary>A custom toolbar button: name (used as its id), text and icon CSS class.</summary>
    public class ImageEditorToolbarItemModel
    {
        public ImageEditorToolbarItemModel() { }

        public ImageEditorToolbarItemModel(string name, string text, string iconCss)
        {
            Name = name;
            Text = text;
            IconCss = iconCss;
        }

        public string? Name { get; set; }
        public string? Text { get; set; }
        public string? IconCss { get; set; }
    }

    /// <summary>Image viewer with rotation and a toolbar of the given items.</summary>
    public class SfImageEditor : ComponentBase
    {
        private static readonly Regex DataUrl = new(@"^data:(?<mime>[^;,]*)(?:;[^,]*)?;base64,(?<data>.*)$", RegexOptions.Singleline | RegexOptions.IgnoreCase);

        private string _mime = "";
        private string _base64 = "";

        [Parameter] public Theme Theme { get; set; }
        [Parameter] public List<ImageEditorToolbarItemModel>? Toolbar { get; set; }
        [Parameter] public string? Height { get; set; }
        [Parameter] public string? Width { get; set; }
        [Parameter] public EventCallback<ClickEventArgs> ToolbarItemClicked { get; set; }

        [Parameter(CaptureUnmatchedValues = true)]
        public IReadOnlyDictionary<string, object>? HtmlAttributes { get; set; }

        private string CurrentDataUrl => _base64.Length == 0 ? "" : $"data:{_mime};base64,{_base64}";

        /// <summary>Opens an image given as a data URL ("data:image/png;base64,...") or as bare base64.</summary>
        public Task OpenAsync(string source)
        {
            var text = (source ?? "").Trim();
            var match = DataUrl.Match(text);
            string mime, data;
            if (match.Success)
            {
                mime = match.Groups["mime"].Value;
                data = match.Groups["data"].Value.Trim();
            }
            else
            {
                mime = "";
                data = text;
            }
            byte[] bytes = Convert.FromBase64String(data);
            _base64 = bytes.Length == 0 ? "" : data;
            _mime = string.IsNullOrEmpty(mime) ? Sniff(bytes) : mime;
            return InvokeAsync(StateHasChanged);
        }

        /// <summary>The current image as a data URL, or an empty string when no image is open.</summary>
        public Task<string> GetImageDataUrlAsync() => Task.FromResult(CurrentDataUrl);

        /// <summary>Rotates the open image clockwise by the given degrees; does nothing without an image.</summary>
        public Task RotateAsync(int degree)
        {
            if (_base64.Length == 0) return Task.CompletedTask;
            using var source = SKBitmap.Decode(Convert.FromBase64String(_base64));
            if (source == null) return Task.CompletedTask;

            int turn = ((degree % 360) + 360) % 360;
            int w = source.Width, h = source.Height;
            int newW, newH;
            if (turn % 90 == 0)
            {
                bool swap = turn == 90 || turn == 270;
                newW = swap ? h : w;
                newH = swap ? w : h;
            }
            else
            {
                double rad = turn * Math.PI / 180;
                double cos = Math.Abs(Math.Cos(rad)), sin = Math.Abs(Math.Sin(rad));
                newW = (int)Math.Ceiling(Math.Round(w * cos + h * sin, 6));
                newH = (int)Math.Ceiling(Math.Round(w * sin + h * cos, 6));
            }

            using var rotated = new SKBitmap(new SKImageInfo(newW, newH, SKColorType.Rgba8888, SKAlphaType.Premul));
            using (var canvas = new SKCanvas(rotated))
            {
                canvas.Clear(SKColors.Transparent);
                canvas.Translate(newW / 2f, newH / 2f);
                canvas.RotateDegrees(turn);
                canvas.Translate(-w / 2f, -h / 2f);
                canvas.DrawBitmap(source, 0, 0);
            }
            using var image = SKImage.FromBitmap(rotated);
            using var encoded = image.Encode(SKEncodedImageFormat.Png, 100);
            _base64 = Convert.ToBase64String(encoded.ToArray());
            _mime = "image/png";
            return InvokeAsync(StateHasChanged);
        }

        private static string Sniff(byte[] b)
        {
            if (b.Length >= 8 && b[0] == 0x89 && b[1] == 0x50 && b[2] == 0x4E && b[3] == 0x47) return "image/png";
            if (b.Length >= 3 && b[0] == 0xFF && b[1] == 0xD8 && b[2] == 0xFF) return "image/jpeg";
            if (b.Length >= 6 && b[0] == 'G' && b[1] == 'I' && b[2] == 'F') return "image/gif";
            if (b.Length >= 12 && b[0] == 'R' && b[1] == 'I' && b[2] == 'F' && b[3] == 'F' && b[8] == 'W' && b[9] == 'E' && b[10] == 'B' && b[11] == 'P') return "image/webp";
            if (b.Length >= 2 && b[0] == 'B' && b[1] == 'M') return "image/bmp";
            return "image/png";
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            var style = "display:flex;flex-direction:column;"
                + (Height != null ? $"height:{Height};" : "")
                + (Width != null ? $"width:{Width};" : "");

            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "sf-image-editor");
            builder.AddAttribute(2, "data-sf-standin", "SfImageEditor");
            builder.AddAttribute(3, "style", style);
            builder.AddMultipleAttributes(4, HtmlAttributes!);

            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "sf-image-editor-toolbar");
            if (Toolbar != null)
            {
                foreach (var item in Toolbar)
                {
                    var clicked = item;
                    builder.OpenElement(7, "button");
                    builder.AddAttribute(8, "type", "button");
                    if (!string.IsNullOrEmpty(item.Name)) builder.AddAttribute(9, "id", item.Name);
                    builder.AddAttribute(10, "title", item.Text);
                    builder.AddAttribute(11, "class", string.IsNullOrEmpty(item.IconCss) ? "sf-image-editor-toolbar-item" : "sf-image-editor-toolbar-item " + item.IconCss);
                    builder.AddAttribute(12, "onclick", EventCallback.Factory.Create(this, () => ToolbarItemClicked.InvokeAsync(new ClickEventArgs
                    {
                        Item = new ItemModel { Id = clicked.Name, Text = clicked.Text, IconCss = clicked.IconCss },
                    })));
                    builder.AddContent(13, item.Text);
                    builder.CloseElement();
                }
            }
            builder.CloseElement();

            builder.OpenElement(14, "div");
            builder.AddAttribute(15, "class", "sf-image-editor-canvas");
            builder.AddAttribute(16, "style", "flex:1;min-height:0;display:flex;align-items:center;justify-content:center;overflow:hidden;");
            if (_base64.Length > 0)
            {
                builder.OpenElement(17, "img");
                builder.AddAttribute(18, "class", "sf-image-editor-image");
                builder.AddAttribute(19, "alt", "");
                builder.AddAttribute(20, "style", "max-width:100%;max-height:100%;object-fit:contain;");
                builder.AddAttribute(21, "src", CurrentDataUrl);
                builder.CloseElement();
            }
            builder.CloseElement();

            builder.CloseElement();
        }
    }
}
