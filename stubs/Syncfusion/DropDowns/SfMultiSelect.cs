// Stand-in for Syncfusion.Blazor (the package is not served here).
// SfMultiSelect<TValue,TItem>: a multi-choice list rendered as checkboxes (Mode CheckBox):
//   <div class="sf-multiselect" data-sf-standin="SfMultiSelect" (class/id/... as given)>
//     <span class="sf-multiselect-value">{selection, or Placeholder when empty}</span>
//     <div class="sf-multiselect-list"> <label><input type="checkbox" value="{item}" [checked]>{item}</label> ... </div>
//   </div>
// TValue string only: Value is the comma-joined selection ("A,B,C"), in the order ticked.
//   DOM "change" on a checkbox (true/false) -> item added/removed, Value set, ValueChanged(joined),
//   EditForm field notified.
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;

namespace Syncfusion.Blazor.DropDowns
{
    /// <summary>How a multi-select shows its choices; the stand-in renders checkboxes for both.</summary>
    public enum VisualMode
    {
        Default,
        CheckBox,
    }

    /// <summary>Multi-choice list whose string Value is the comma-joined selection.</summary>
    public class SfMultiSelect<TValue, TItem> : ComponentBase
    {
        [Parameter] public VisualMode Mode { get; set; }
        [Parameter] public string? Placeholder { get; set; }
        [Parameter] public IEnumerable<TItem>? DataSource { get; set; }
        [Parameter] public TValue? Value { get; set; }
        [Parameter] public EventCallback<TValue> ValueChanged { get; set; }
        [Parameter] public Expression<Func<TValue>>? ValueExpression { get; set; }

        /// <summary>Any other attribute (class, id, style...) is put on the outer div.</summary>
        [Parameter(CaptureUnmatchedValues = true)]
        public IReadOnlyDictionary<string, object>? HtmlAttributes { get; set; }

        [CascadingParameter] private EditContext? EditContext { get; set; }

        private List<string> Selected() =>
            (StandIn.ToKey(Value)).Split(',', StringSplitOptions.TrimEntries | StringSplitOptions.RemoveEmptyEntries).ToList();

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (typeof(TValue) != typeof(string))
                throw new NotSupportedException("The SfMultiSelect stand-in supports TValue string (comma-joined selection) only.");

            var selected = Selected();
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "sf-multiselect");
            builder.AddAttribute(2, "data-sf-standin", "SfMultiSelect");
            builder.AddMultipleAttributes(3, HtmlAttributes!);

            builder.OpenElement(4, "span");
            builder.AddAttribute(5, "class", selected.Count == 0 ? "sf-multiselect-value sf-placeholder" : "sf-multiselect-value");
            builder.AddContent(6, selected.Count == 0 ? Placeholder ?? "" : string.Join(", ", selected));
            builder.CloseElement();

            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "sf-multiselect-list");
            builder.AddAttribute(9, "style", "max-height:230px;overflow-y:auto;");
            if (DataSource != null)
            {
                foreach (var item in DataSource)
                {
                    var key = StandIn.ToKey(item);
                    builder.OpenElement(10, "label");
                    builder.AddAttribute(11, "class", "sf-multiselect-item");
                    builder.OpenElement(12, "input");
                    builder.AddAttribute(13, "type", "checkbox");
                    builder.AddAttribute(14, "value", key);
                    builder.AddAttribute(15, "checked", selected.Contains(key));
                    builder.AddAttribute(17, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, e => ToggleAsync(key, e)));
                    builder.CloseElement();
                    builder.AddContent(18, " " + key);
                    builder.CloseElement();
                }
            }
            builder.CloseElement();
            builder.CloseElement();
        }

        private async Task ToggleAsync(string key, ChangeEventArgs e)
        {
            bool on = e.Value is bool b ? b : string.Equals(e.Value?.ToString(), "true", StringComparison.OrdinalIgnoreCase) || string.Equals(e.Value?.ToString(), "on", StringComparison.OrdinalIgnoreCase);
            var selected = Selected();
            selected.Remove(key);
            if (on) selected.Add(key);
            var value = StandIn.ConvertTo<TValue>(string.Join(",", selected));
            Value = value;
            await ValueChanged.InvokeAsync(value!);
            StandIn.NotifyFieldChanged(EditContext, ValueExpression);
        }
    }
}
