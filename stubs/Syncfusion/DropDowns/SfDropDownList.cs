// Stand-in for Syncfusion.Blazor (the package is not served here).
// SfDropDownList<TValue,TItem>: a drop-down rendered as a plain <select> over DataSource.
//   <select data-sf-standin="SfDropDownList" (class/id/... as given) [disabled]>
//     <option value="" disabled>{Placeholder}</option>   (always first, the "nothing chosen" entry; it cannot be
//                                                          chosen again, as the app's lists have no clear button)
//     <option value="{item value}" [selected]>{item text}</option> ...
//   </select>
// Item value/text: the item properties named by DropDownListFieldSettings Value/Text, or the item
// itself when no field settings are given (string items). Option values use invariant text.
//   DOM "change" -> Value set, ValueChanged(value) (so @bind-Value is updated first), EditForm field
//                   notified, then DropDownListEvents.ValueChange(ChangeEventArgs{Value, ItemData}).
// DropDownListFieldSettings and DropDownListEvents register with the list through a CascadingValue.
using System.Linq.Expressions;
using System.Reflection;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;

namespace Syncfusion.Blazor.DropDowns
{
    /// <summary>Arguments of DropDownListEvents.ValueChange: the new value and the chosen item.</summary>
    public class ChangeEventArgs<TValue, TItem>
    {
        public TValue? Value { get; set; }
        public TItem? ItemData { get; set; }
    }

    internal interface IDropDownFieldsHost
    {
        void SetFields(string? text, string? value);
    }

    /// <summary>Reads an item's text and value through the property names of the field settings.</summary>
    internal sealed class ItemFields
    {
        public string? Text { get; set; }
        public string? Value { get; set; }

        private static object? Read(object? item, string? name)
        {
            if (item == null || string.IsNullOrEmpty(name)) return item;
            var type = item.GetType();
            const BindingFlags flags = BindingFlags.Public | BindingFlags.Instance;
            var property = type.GetProperty(name, flags) ?? type.GetProperty(name, flags | BindingFlags.IgnoreCase);
            if (property != null) return property.GetValue(item);
            var field = type.GetField(name, flags) ?? type.GetField(name, flags | BindingFlags.IgnoreCase);
            return field != null ? field.GetValue(item) : item;
        }

        public object? ValueOf(object? item) => Read(item, Value);

        public string TextOf(object? item) => Read(item, Text)?.ToString() ?? "";

        public string KeyOf(object? item) => StandIn.ToKey(ValueOf(item));
    }

    /// <summary>Single-choice drop-down list.</summary>
    public class SfDropDownList<TValue, TItem> : ComponentBase, IDropDownFieldsHost
    {
        private readonly ItemFields _fields = new();

        [Parameter] public IEnumerable<TItem>? DataSource { get; set; }
        [Parameter] public TValue? Value { get; set; }
        [Parameter] public EventCallback<TValue> ValueChanged { get; set; }
        [Parameter] public Expression<Func<TValue>>? ValueExpression { get; set; }
        [Parameter] public string? Placeholder { get; set; }

        /// <summary>Accepted; the native select sizes its own list.</summary>
        [Parameter] public string? PopupHeight { get; set; }

        [Parameter] public bool Enabled { get; set; } = true;

        /// <summary>DropDownListFieldSettings / DropDownListEvents.</summary>
        [Parameter] public RenderFragment? ChildContent { get; set; }

        /// <summary>Any other attribute (class, id, style...) is put on the select.</summary>
        [Parameter(CaptureUnmatchedValues = true)]
        public IReadOnlyDictionary<string, object>? HtmlAttributes { get; set; }

        [CascadingParameter] private EditContext? EditContext { get; set; }

        internal DropDownListEvents<TValue, TItem>? Events { get; set; }

        void IDropDownFieldsHost.SetFields(string? text, string? value)
        {
            _fields.Text = text;
            _fields.Value = value;
            StateHasChanged();
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<CascadingValue<SfDropDownList<TValue, TItem>>>(0);
            builder.AddComponentParameter(1, "Value", this);
            builder.AddComponentParameter(2, "IsFixed", true);
            builder.AddComponentParameter(3, "ChildContent", ChildContent);
            builder.CloseComponent();

            var selectedKey = StandIn.ToKey(Value);
            bool hasValue = DataSource != null && DataSource.Any(i => _fields.KeyOf(i) == selectedKey);
            var attributes = StandIn.Without(HtmlAttributes, "onchange", out _);

            builder.OpenElement(4, "select");
            builder.AddAttribute(5, "data-sf-standin", "SfDropDownList");
            builder.AddAttribute(6, "disabled", !Enabled);
            builder.AddMultipleAttributes(7, attributes!);
            builder.AddAttribute(8, "value", hasValue ? selectedKey : "");
            builder.AddAttribute(9, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, HandleChangeAsync));

            builder.OpenElement(10, "option");
            builder.AddAttribute(11, "value", "");
            builder.AddAttribute(12, "selected", !hasValue);
            builder.AddAttribute(13, "disabled", true);
            builder.AddContent(14, Placeholder ?? "");
            builder.CloseElement();

            if (DataSource != null)
            {
                foreach (var item in DataSource)
                {
                    var key = _fields.KeyOf(item);
                    builder.OpenElement(15, "option");
                    builder.AddAttribute(16, "value", key);
                    builder.AddAttribute(17, "selected", hasValue && key == selectedKey);
                    builder.AddContent(18, _fields.TextOf(item));
                    builder.CloseElement();
                }
            }
            builder.CloseElement();
        }

        private async Task HandleChangeAsync(ChangeEventArgs e)
        {
            StandIn.Without(HtmlAttributes, "onchange", out var appHandler);
            var key = e.Value?.ToString() ?? "";
            TItem? item = default;
            TValue? value = default;
            if (key.Length > 0 && DataSource != null)
            {
                foreach (var candidate in DataSource)
                {
                    if (_fields.KeyOf(candidate) == key)
                    {
                        item = candidate;
                        value = StandIn.ConvertTo<TValue>(_fields.ValueOf(candidate));
                        break;
                    }
                }
            }

            Value = value;
            await ValueChanged.InvokeAsync(value!);
            StandIn.NotifyFieldChanged(EditContext, ValueExpression);
            if (Events != null)
            {
                await Events.ValueChange.InvokeAsync(new ChangeEventArgs<TValue, TItem> { Value = value, ItemData = item });
            }
            await StandIn.InvokeHandlerAsync(appHandler, e);
        }
    }

    /// <summary>Names the item properties used for an option's text and value. Renders nothing.</summary>
    public class DropDownListFieldSettings : ComponentBase
    {
        [Parameter] public string? Text { get; set; }
        [Parameter] public string? Value { get; set; }

        [CascadingParameter] private IDropDownFieldsHost? Host { get; set; }

        private (string?, string?)? _state;

        protected override void OnParametersSet()
        {
            if (_state == (Text, Value)) return;
            _state = (Text, Value);
            Host?.SetFields(Text, Value);
        }

        protected override bool ShouldRender() => false;
    }

    /// <summary>Event holder of a drop-down list: ValueChange runs after the bound value is updated.</summary>
    public class DropDownListEvents<TValue, TItem> : ComponentBase
    {
        [Parameter] public EventCallback<ChangeEventArgs<TValue, TItem>> ValueChange { get; set; }

        [CascadingParameter] private SfDropDownList<TValue, TItem>? Parent { get; set; }

        protected override void OnParametersSet()
        {
            if (Parent != null) Parent.Events = this;
        }

        protected override bool ShouldRender() => false;
    }
}
