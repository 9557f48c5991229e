// Stand-in for Syncfusion.Blazor (the package is not served here).
// SfSlider<TValue>: a slider rendered as <div class="sf-slider"> holding a plain
// <input type="range" id="{ID}" min max step value>, an <output class="sf-slider-tooltip"> with the
// value in the SliderTooltip's Format (when IsVisible), and a <div class="sf-slider-ticks"> with
// one <span> per SliderTicks.LargeStep (when ticks are given and Placement is not None).
//   DOM "input"  -> only the shown tooltip value follows the thumb.
//   DOM "change" -> Value set, ValueChanged(value converted to TValue).
// SliderTooltip and SliderTicks register with the slider through a CascadingValue.
using System.Globalization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Syncfusion.Blazor.Inputs
{
    /// <summary>When the slider tooltip shows (accepted; the stand-in shows it always when visible).</summary>
    public enum TooltipShowOn
    {
        Auto,
    }

    /// <summary>Where the slider tooltip sits (accepted, not applied).</summary>
    public enum TooltipPlacement
    {
        Before,
    }

    /// <summary>Where slider ticks are drawn; None hides them.</summary>
    public enum Placement
    {
        None,
        Both,
    }

    internal interface ISliderHost
    {
        void SetTooltip(SliderTooltip tooltip);
        void SetTicks(SliderTicks ticks);
    }

    /// <summary>Range slider over Min..Max in Step increments.</summary>
    public class SfSlider<TValue> : ComponentBase, ISliderHost
    {
        private double? _live;
        private SliderTooltip? _tooltip;
        private SliderTicks? _ticks;

        [Parameter] public string? ID { get; set; }
        [Parameter] public TValue? Value { get; set; }
        [Parameter] public EventCallback<TValue> ValueChanged { get; set; }
        [Parameter] public double Min { get; set; }
        [Parameter] public double Max { get; set; } = 100;
        [Parameter] public double Step { get; set; } = 1;

        /// <summary>SliderTooltip / SliderTicks.</summary>
        [Parameter] public RenderFragment? ChildContent { get; set; }

        [Parameter(CaptureUnmatchedValues = true)]
        public IReadOnlyDictionary<string, object>? HtmlAttributes { get; set; }

        // Called by the child settings only when their values changed, so no render loop.
        void ISliderHost.SetTooltip(SliderTooltip tooltip)
        {
            _tooltip = tooltip;
            StateHasChanged();
        }

        void ISliderHost.SetTicks(SliderTicks ticks)
        {
            _ticks = ticks;
            StateHasChanged();
        }

        protected override void OnParametersSet() => _live = null;

        private double Current => _live ?? StandIn.ConvertTo<double>(Value);

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "sf-slider");
            builder.AddAttribute(2, "data-sf-standin", "SfSlider");

            builder.OpenComponent<CascadingValue<ISliderHost>>(3);
            builder.AddComponentParameter(4, "Value", (ISliderHost)this);
            builder.AddComponentParameter(5, "IsFixed", true);
            builder.AddComponentParameter(6, "ChildContent", ChildContent);
            builder.CloseComponent();

            builder.OpenElement(7, "input");
            builder.AddAttribute(8, "type", "range");
            if (!string.IsNullOrEmpty(ID)) builder.AddAttribute(9, "id", ID);
            builder.AddAttribute(10, "min", StandIn.ToKey(Min));
            builder.AddAttribute(11, "max", StandIn.ToKey(Max));
            builder.AddAttribute(12, "step", StandIn.ToKey(Step));
            builder.AddMultipleAttributes(14, HtmlAttributes!);
            builder.AddAttribute(15, "value", StandIn.ToKey(StandIn.ConvertTo<double>(Value)));
            builder.AddAttribute(16, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, HandleInput));
            builder.AddAttribute(17, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, HandleChangeAsync));
            builder.CloseElement();

            if (_tooltip != null && _tooltip.IsVisible)
            {
                builder.OpenElement(18, "output");
                builder.AddAttribute(19, "class", "sf-slider-tooltip");
                builder.AddContent(20, FormatNumber(Current, _tooltip.Format));
                builder.CloseElement();
            }

            if (_ticks != null && _ticks.Placement != Placement.None && _ticks.LargeStep > 0 && Max >= Min)
            {
                builder.OpenElement(21, "div");
                builder.AddAttribute(22, "class", "sf-slider-ticks");
                builder.AddAttribute(23, "style", "display:flex;justify-content:space-between;");
                for (double tick = Min; tick <= Max + 1e-9; tick += _ticks.LargeStep)
                {
                    builder.OpenElement(24, "span");
                    builder.AddAttribute(25, "class", "sf-slider-tick");
                    builder.AddContent(26, FormatNumber(tick, _ticks.Format));
                    builder.CloseElement();
                }
                builder.CloseElement();
            }

            builder.CloseElement();
        }

        private static string FormatNumber(double value, string? format) =>
            string.IsNullOrEmpty(format) ? value.ToString(CultureInfo.CurrentCulture) : value.ToString(format, CultureInfo.CurrentCulture);

        private static double? Parse(object? value) =>
            double.TryParse(value?.ToString(), NumberStyles.Float, CultureInfo.InvariantCulture, out var d) ? d : null;

        private void HandleInput(ChangeEventArgs e) => _live = Parse(e.Value) ?? _live;

        private async Task HandleChangeAsync(ChangeEventArgs e)
        {
            var number = Parse(e.Value);
            if (number == null) return;
            _live = null;
            var value = StandIn.ConvertTo<TValue>(number.Value);
            Value = value;
            await ValueChanged.InvokeAsync(value!);
        }
    }

    /// <summary>Slider tooltip settings: shown as an &lt;output&gt; next to the slider when IsVisible.</summary>
    public class SliderTooltip : ComponentBase
    {
        [Parameter] public bool IsVisible { get; set; }
        [Parameter] public TooltipShowOn ShowOn { get; set; }
        [Parameter] public TooltipPlacement Placement { get; set; }

        /// <summary>.NET numeric format for the value, e.g. "## Km".</summary>
        [Parameter] public string? Format { get; set; }

        [CascadingParameter] private ISliderHost? Host { get; set; }

        private string? _state;

        protected override void OnParametersSet()
        {
            var state = $"{IsVisible}|{ShowOn}|{Placement}|{Format}";
            if (state == _state) return;
            _state = state;
            Host?.SetTooltip(this);
        }

        protected override bool ShouldRender() => false;
    }

    /// <summary>Slider tick settings: a label every LargeStep from Min to Max.</summary>
    public class SliderTicks : ComponentBase
    {
        [Parameter] public Placement Placement { get; set; }
        [Parameter] public bool ShowSmallTicks { get; set; }
        [Parameter] public double LargeStep { get; set; }

        /// <summary>.NET numeric format for the labels, e.g. "## Km".</summary>
        [Parameter] public string? Format { get; set; }

        [CascadingParameter] private ISliderHost? Host { get; set; }

        private string? _state;

        protected override void OnParametersSet()
        {
            var state = $"{Placement}|{ShowSmallTicks}|{LargeStep}|{Format}";
            if (state == _state) return;
            _state = state;
            Host?.SetTicks(this);
        }

        protected override bool ShouldRender() => false;
    }
}
