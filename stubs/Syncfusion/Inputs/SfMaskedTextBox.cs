// Stand-in for Syncfusion.Blazor (the package is not served here).
// SfMaskedTextBox: a masked text box rendered as a plain <input>.
// Mask: '0' takes one digit; one or more backslashes make the next character a literal; every
// other character is a literal. Value holds only the characters typed into the '0' places, e.g.
// mask "\\0 (000) 000-00-00" with "5321234567", "(532) 123 45 67" or "0 (532) 123-45-67" typed
// gives Value "5321234567". The input shows Value laid into the mask (up to the last filled place).
//   DOM "input"  -> the app's own oninput, if it passed one.
//   DOM "change" -> Value parsed from the text, ValueChanged(value), EditForm field notified,
//                   then the app's own onchange (passed as an unmatched attribute).
using System.Linq.Expressions;
using System.Text;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;

namespace Syncfusion.Blazor.Inputs
{
    /// <summary>Masked text box: &lt;input&gt; showing the value laid into <see cref="Mask"/>.</summary>
    public class SfMaskedTextBox : ComponentBase
    {
        [Parameter] public string? Mask { get; set; }
        [Parameter] public string? Value { get; set; }
        [Parameter] public EventCallback<string> ValueChanged { get; set; }
        [Parameter] public Expression<Func<string>>? ValueExpression { get; set; }
        [Parameter] public bool Enabled { get; set; } = true;

        /// <summary>Placeholder text; when not given the empty mask (with '_' for each digit) is shown.</summary>
        [Parameter] public string? Placeholder { get; set; }

        /// <summary>Any other attribute (class, style, id, disabled, onchange...) is put on the input.</summary>
        [Parameter(CaptureUnmatchedValues = true)]
        public IReadOnlyDictionary<string, object>? HtmlAttributes { get; set; }

        [CascadingParameter] private EditContext? EditContext { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            var mask = MaskPattern.Parse(Mask);
            var attributes = StandIn.Without(HtmlAttributes, "onchange", out _);
            attributes = StandIn.Without(attributes, "oninput", out _);

            builder.OpenElement(0, "input");
            builder.AddAttribute(1, "type", "text");
            builder.AddAttribute(2, "data-sf-standin", "SfMaskedTextBox");
            builder.AddAttribute(3, "data-mask", Mask ?? "");
            builder.AddAttribute(4, "placeholder", Placeholder ?? mask.Prompt());
            builder.AddAttribute(5, "disabled", !Enabled);
            builder.AddMultipleAttributes(6, attributes!);
            builder.AddAttribute(7, "value", mask.Format(mask.Extract(Value)));
            builder.AddAttribute(8, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, HandleInputAsync));
            builder.AddAttribute(9, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, HandleChangeAsync));
            builder.CloseElement();
        }

        private async Task HandleInputAsync(ChangeEventArgs e)
        {
            StandIn.Without(HtmlAttributes, "oninput", out var appHandler);
            await StandIn.InvokeHandlerAsync(appHandler, e);
        }

        private async Task HandleChangeAsync(ChangeEventArgs e)
        {
            StandIn.Without(HtmlAttributes, "onchange", out var appHandler);
            var value = MaskPattern.Parse(Mask).Extract(e.Value?.ToString());
            Value = value;
            await ValueChanged.InvokeAsync(value);
            StandIn.NotifyFieldChanged(EditContext, ValueExpression);
            await StandIn.InvokeHandlerAsync(appHandler, e);
        }
    }

    /// <summary>A parsed mask: a list of places, each either a digit slot or a literal character.</summary>
    internal sealed class MaskPattern
    {
        private readonly List<(bool Slot, char Literal)> _parts = new();

        public static MaskPattern Parse(string? mask)
        {
            var pattern = new MaskPattern();
            if (string.IsNullOrEmpty(mask)) return pattern;
            for (int i = 0; i < mask.Length; i++)
            {
                char c = mask[i];
                if (c == '\\')
                {
                    while (i < mask.Length && mask[i] == '\\') i++;
                    if (i < mask.Length) pattern._parts.Add((false, mask[i]));
                }
                else if (c == '0')
                {
                    pattern._parts.Add((true, '\0'));
                }
                else
                {
                    pattern._parts.Add((false, c));
                }
            }
            return pattern;
        }

        private bool HasSlots => _parts.Any(p => p.Slot);

        /// <summary>
        /// Reads typed text against the mask: a literal is skipped when the text has it at that
        /// point; a digit place takes the next digit, skipping anything else before it. Returns only
        /// the digits taken. Without a mask (or a mask with no digit places) the text is kept as is.
        /// </summary>
        public string Extract(string? text)
        {
            if (string.IsNullOrEmpty(text)) return "";
            if (!HasSlots) return text;
            var value = new StringBuilder();
            int i = 0;
            foreach (var part in _parts)
            {
                if (i >= text.Length) break;
                if (!part.Slot)
                {
                    if (text[i] == part.Literal) i++;
                    continue;
                }
                while (i < text.Length && !char.IsAsciiDigit(text[i])) i++;
                if (i < text.Length) value.Append(text[i++]);
            }
            return value.ToString();
        }

        /// <summary>Lays the value's characters into the digit places, up to the last filled one.</summary>
        public string Format(string value)
        {
            if (string.IsNullOrEmpty(value)) return "";
            if (!HasSlots) return value;
            var shown = new StringBuilder();
            int used = 0;
            foreach (var part in _parts)
            {
                if (part.Slot)
                {
                    if (used >= value.Length) break;
                    shown.Append(value[used++]);
                }
                else
                {
                    if (used >= value.Length) break;
                    shown.Append(part.Literal);
                }
            }
            return shown.ToString();
        }

        /// <summary>The empty mask, '_' in each digit place (used as the default placeholder).</summary>
        public string Prompt() => new string(_parts.Select(p => p.Slot ? '_' : p.Literal).ToArray());
    }
}
