// Stand-in for Syncfusion.Blazor (the package is not served here).
// SfTextBox: a text box rendered as a plain <input> (or <textarea> when Multiline).
//   DOM "input"  -> OnInput(ChangeEventArgs with the typed text), then the app's own oninput.
//   DOM "change" -> Value set, ValueChanged(text), EditForm field notified, then the app's onchange.
// Unmatched attributes (class, style, id, type, disabled, onchange...) go to the element as given.
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;

namespace Syncfusion.Blazor.Inputs
{
    /// <summary>Text box: &lt;input&gt;, or &lt;textarea&gt; when <see cref="Multiline"/> is true.</summary>
    public class SfTextBox : ComponentBase
    {
        [Parameter] public string? Value { get; set; }
        [Parameter] public EventCallback<string> ValueChanged { get; set; }
        [Parameter] public Expression<Func<string>>? ValueExpression { get; set; }

        /// <summary>Raised on every keystroke (DOM input event) with the current text.</summary>
        [Parameter] public EventCallback<ChangeEventArgs> OnInput { get; set; }

        [Parameter] public bool Multiline { get; set; }
        [Parameter] public bool Enabled { get; set; } = true;
        [Parameter] public string? Placeholder { get; set; }

        /// <summary>Any other attribute (class, style, type, id, onchange...) is put on the element.</summary>
        [Parameter(CaptureUnmatchedValues = true)]
        public IReadOnlyDictionary<string, object>? HtmlAttributes { get; set; }

        [CascadingParameter] private EditContext? EditContext { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            var attributes = StandIn.Without(HtmlAttributes, "onchange", out _);
            attributes = StandIn.Without(attributes, "oninput", out _);

            builder.OpenElement(0, Multiline ? "textarea" : "input");
            builder.AddAttribute(1, "data-sf-standin", "SfTextBox");
            if (!string.IsNullOrEmpty(Placeholder)) builder.AddAttribute(2, "placeholder", Placeholder);
            builder.AddAttribute(3, "disabled", !Enabled);
            builder.AddMultipleAttributes(4, attributes!);
            builder.AddAttribute(5, "value", Value ?? "");
            builder.AddAttribute(6, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, HandleInputAsync));
            builder.AddAttribute(7, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, HandleChangeAsync));
            builder.CloseElement();
        }

        private async Task HandleInputAsync(ChangeEventArgs e)
        {
            StandIn.Without(HtmlAttributes, "oninput", out var appHandler);
            await OnInput.InvokeAsync(e);
            await StandIn.InvokeHandlerAsync(appHandler, e);
        }

        private async Task HandleChangeAsync(ChangeEventArgs e)
        {
            StandIn.Without(HtmlAttributes, "onchange", out var appHandler);
            var text = e.Value?.ToString() ?? "";
            Value = text;
            await ValueChanged.InvokeAsync(text);
            StandIn.NotifyFieldChanged(EditContext, ValueExpression);
            await StandIn.InvokeHandlerAsync(appHandler, e);
        }
    }
}
