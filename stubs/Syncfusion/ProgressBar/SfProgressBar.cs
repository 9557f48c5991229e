// Stand-in for Syncfusion.Blazor (the package is not served here).
// SfProgressBar: shows Value between Minimum and Maximum.
//   <div class="sf-progressbar" role="progressbar" aria-valuemin aria-valuemax aria-valuenow
//        data-percent="{0-100}" data-sf-standin="SfProgressBar" style="position:relative;width;height">
//     Circular: <svg> with a track arc from StartAngle to EndAngle (degrees, 0 = top, clockwise) and
//               a progress arc covering the value's share of it (ProgressColor, thicknesses,
//               round caps for CornerType.Round).
//     Linear:   <div class="sf-progressbar-track"><div class="sf-progressbar-bar" style="width:N%"></div></div>
//     then the child content (ProgressBarAnnotations -> <div class="sf-progressbar-annotation">, centred).
//   </div>
// ProgressBarAnimation is accepted and renders nothing. No DOM events.
using System.Globalization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Syncfusion.Blazor.ProgressBar
{
    /// <summary>Shape of the progress bar.</summary>
    public enum ProgressType
    {
        Linear,
        Circular,
    }

    /// <summary>Ends of the progress stroke: Round draws round caps.</summary>
    public enum CornerType
    {
        Square,
        Round,
    }

    /// <summary>Progress bar; the value is clamped to Minimum..Maximum.</summary>
    public class SfProgressBar : ComponentBase
    {
        [Parameter] public ProgressType Type { get; set; }
        [Parameter] public double Value { get; set; }
        [Parameter] public double Minimum { get; set; }
        [Parameter] public double Maximum { get; set; } = 100;
        [Parameter] public string? ProgressColor { get; set; }
        [Parameter] public int StartAngle { get; set; }
        [Parameter] public int EndAngle { get; set; }
        [Parameter] public string? Width { get; set; }
        [Parameter] public string? Height { get; set; }
        [Parameter] public double TrackThickness { get; set; } = 4;
        [Parameter] public double ProgressThickness { get; set; } = 4;
        [Parameter] public CornerType CornerRadius { get; set; }
        [Parameter] public Theme Theme { get; set; }

        /// <summary>ProgressBarAnimation / ProgressBarAnnotations.</summary>
        [Parameter] public RenderFragment? ChildContent { get; set; }

        [Parameter(CaptureUnmatchedValues = true)]
        public IReadOnlyDictionary<string, object>? HtmlAttributes { get; set; }

        /// <summary>The value's share of Minimum..Maximum, 0 to 1.</summary>
        private double Fraction =>
            Maximum > Minimum ? Math.Clamp((Value - Minimum) / (Maximum - Minimum), 0, 1) : 0;

        private static string N(double d) => d.ToString("0.###", CultureInfo.InvariantCulture);

        private static double Px(string? size, double fallback) =>
            size != null && size.EndsWith("px", StringComparison.OrdinalIgnoreCase)
            && double.TryParse(size[..^2], NumberStyles.Float, CultureInfo.InvariantCulture, out var px) ? px : fallback;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            var color = string.IsNullOrEmpty(ProgressColor) ? "#0d6efd" : ProgressColor;
            var style = "position:relative;display:inline-block;"
                + (Width != null ? $"width:{Width};" : Type == ProgressType.Linear ? "width:100%;" : "")
                + (Height != null ? $"height:{Height};" : "");

            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", Type == ProgressType.Circular ? "sf-progressbar sf-progressbar-circular" : "sf-progressbar sf-progressbar-linear");
            builder.AddAttribute(2, "role", "progressbar");
            builder.AddAttribute(3, "aria-valuemin", N(Minimum));
            builder.AddAttribute(4, "aria-valuemax", N(Maximum));
            builder.AddAttribute(5, "aria-valuenow", N(Value));
            builder.AddAttribute(6, "data-percent", N(Fraction * 100));
            builder.AddAttribute(7, "data-sf-standin", "SfProgressBar");
            builder.AddAttribute(8, "style", style);
            builder.AddMultipleAttributes(9, HtmlAttributes!);

            if (Type == ProgressType.Circular)
            {
                double size = Math.Min(Px(Width, 100), Px(Height, 100));
                double stroke = Math.Max(TrackThickness, ProgressThickness);
                double r = Math.Max(1, (size - stroke) / 2);
                double c = size / 2;
                double circumference = 2 * Math.PI * r;
                double sweep = ((EndAngle - StartAngle) % 360 + 360) % 360;
                if (sweep == 0) sweep = 360;
                double track = circumference * sweep / 360;
                double progress = track * Fraction;
                // SVG strokes start at 3 o'clock; turn so they start at StartAngle measured from 12.
                var transform = $"rotate({N(StartAngle - 90)} {N(c)} {N(c)})";
                var cap = CornerRadius == CornerType.Round ? "round" : "butt";

                builder.OpenElement(10, "svg");
                builder.AddAttribute(11, "width", N(size));
                builder.AddAttribute(12, "height", N(size));
                builder.AddAttribute(13, "viewBox", $"0 0 {N(size)} {N(size)}");
                builder.OpenElement(14, "circle");
                builder.AddAttribute(15, "class", "sf-progressbar-track");
                builder.AddAttribute(16, "cx", N(c));
                builder.AddAttribute(17, "cy", N(c));
                builder.AddAttribute(18, "r", N(r));
                builder.AddAttribute(19, "fill", "none");
                builder.AddAttribute(20, "stroke", "rgba(255,255,255,0.35)");
                builder.AddAttribute(21, "stroke-width", N(TrackThickness));
                builder.AddAttribute(22, "stroke-linecap", cap);
                builder.AddAttribute(23, "stroke-dasharray", $"{N(track)} {N(circumference)}");
                builder.AddAttribute(24, "transform", transform);
                builder.CloseElement();
                if (progress > 0)
                {
                    builder.OpenElement(25, "circle");
                    builder.AddAttribute(26, "class", "sf-progressbar-value");
                    builder.AddAttribute(27, "cx", N(c));
                    builder.AddAttribute(28, "cy", N(c));
                    builder.AddAttribute(29, "r", N(r));
                    builder.AddAttribute(30, "fill", "none");
                    builder.AddAttribute(31, "stroke", color);
                    builder.AddAttribute(32, "stroke-width", N(ProgressThickness));
                    builder.AddAttribute(33, "stroke-linecap", cap);
                    builder.AddAttribute(34, "stroke-dasharray", $"{N(progress)} {N(circumference)}");
                    builder.AddAttribute(35, "transform", transform);
                    builder.CloseElement();
                }
                builder.CloseElement();
            }
            else
            {
                builder.OpenElement(36, "div");
                builder.AddAttribute(37, "class", "sf-progressbar-track");
                builder.AddAttribute(38, "style", $"width:100%;height:{N(TrackThickness)}px;background:rgba(0,0,0,0.15);border-radius:{(CornerRadius == CornerType.Round ? N(TrackThickness / 2) : "0")}px;overflow:hidden;");
                builder.OpenElement(39, "div");
                builder.AddAttribute(40, "class", "sf-progressbar-bar");
                builder.AddAttribute(41, "style", $"width:{N(Fraction * 100)}%;height:100%;background:{color};");
                builder.CloseElement();
                builder.CloseElement();
            }

            builder.AddContent(42, ChildContent);
            builder.CloseElement();
        }
    }

    /// <summary>Animation settings; accepted, the stand-in draws the final state at once.</summary>
    public class ProgressBarAnimation : ComponentBase
    {
        [Parameter] public bool Enable { get; set; }
        [Parameter] public int Duration { get; set; }
        [Parameter] public int Delay { get; set; }
    }

    /// <summary>Holder of ProgressBarAnnotation items; renders them.</summary>
    public class ProgressBarAnnotations : ComponentBase
    {
        [Parameter] public RenderFragment? ChildContent { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder) => builder.AddContent(0, ChildContent);
    }

    /// <summary>Content drawn in the middle of the progress bar.</summary>
    public class ProgressBarAnnotation : ComponentBase
    {
        [Parameter] public RenderFragment? ContentTemplate { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "sf-progressbar-annotation");
            builder.AddAttribute(2, "style", "position:absolute;inset:0;display:flex;align-items:center;justify-content:center;pointer-events:none;");
            builder.AddContent(3, ContentTemplate);
            builder.CloseElement();
        }
    }
}
