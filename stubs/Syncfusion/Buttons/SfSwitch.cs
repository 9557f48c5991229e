// Stand-in for Syncfusion.Blazor (the package is not served here).
// SfSwitch<TChecked>: an on/off switch rendered as
//   <label class="e-switch-wrapper {CssClass}" data-sf-standin="SfSwitch">
//     <input type="checkbox" class="e-switch" [checked] (id/... as given)>
//     <span class="e-switch-label">{OnLabel when checked, else OffLabel}</span>
//   </label>
//   DOM "change" on the checkbox (true/false) -> Checked set, CheckedChanged(checked) (so
//   @bind-Checked is updated first), EditForm field notified, then ValueChange(ChangeEventArgs{Checked}).
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;

namespace Syncfusion.Blazor.Buttons
{
    /// <summary>Arguments of SfSwitch.ValueChange: the new checked state.</summary>
    public class ChangeEventArgs<TChecked>
    {
        public TChecked? Checked { get; set; }
    }

    /// <summary>On/off switch over a checkbox; TChecked is bool (or bool?).</summary>
    public class SfSwitch<TChecked> : ComponentBase
    {
        [Parameter] public TChecked? Checked { get; set; }
        [Parameter] public EventCallback<TChecked> CheckedChanged { get; set; }
        [Parameter] public Expression<Func<TChecked>>? CheckedExpression { get; set; }
        [Parameter] public EventCallback<ChangeEventArgs<TChecked>> ValueChange { get; set; }
        [Parameter] public string? OnLabel { get; set; }
        [Parameter] public string? OffLabel { get; set; }
        [Parameter] public string? CssClass { get; set; }

        /// <summary>Any other attribute (id, name, title...) is put on the checkbox.</summary>
        [Parameter(CaptureUnmatchedValues = true)]
        public IReadOnlyDictionary<string, object>? HtmlAttributes { get; set; }

        [CascadingParameter] private EditContext? EditContext { get; set; }

        private bool IsOn => Checked is bool b && b;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "label");
            builder.AddAttribute(1, "class", string.IsNullOrEmpty(CssClass) ? "e-switch-wrapper" : "e-switch-wrapper " + CssClass);
            builder.AddAttribute(2, "data-sf-standin", "SfSwitch");
            builder.OpenElement(3, "input");
            builder.AddAttribute(4, "type", "checkbox");
            builder.AddAttribute(5, "class", "e-switch");
            builder.AddMultipleAttributes(7, HtmlAttributes!);
            builder.AddAttribute(8, "checked", IsOn);
            builder.AddAttribute(9, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, HandleChangeAsync));
            builder.CloseElement();
            builder.OpenElement(10, "span");
            builder.AddAttribute(11, "class", "e-switch-label");
            builder.AddContent(12, IsOn ? OnLabel : OffLabel);
            builder.CloseElement();
            builder.CloseElement();
        }

        private async Task HandleChangeAsync(Microsoft.AspNetCore.Components.ChangeEventArgs e)
        {
            bool on = e.Value is bool b ? b : string.Equals(e.Value?.ToString(), "true", StringComparison.OrdinalIgnoreCase) || string.Equals(e.Value?.ToString(), "on", StringComparison.OrdinalIgnoreCase);
            var value = (TChecked)(object)on;
            Checked = value;
            await CheckedChanged.InvokeAsync(value);
            StandIn.NotifyFieldChanged(EditContext, CheckedExpression);
            await ValueChange.InvokeAsync(new ChangeEventArgs<TChecked> { Checked = value });
        }
    }
}
