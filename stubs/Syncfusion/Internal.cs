// Stand-in for Syncfusion.Blazor (the package is not served here).
// Internal helpers shared by the stand-in components: telling an enclosing EditForm that a bound
// field changed, pulling the app's own onchange/oninput handlers out of the unmatched attributes
// so they run after the component's own handling, and value conversions.
using System.Globalization;
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;

namespace Syncfusion.Blazor
{
    internal static class StandIn
    {
        /// <summary>Tells the EditContext (if any) that the field named by the bind expression changed.</summary>
        public static void NotifyFieldChanged<T>(EditContext? editContext, Expression<Func<T>>? expression)
        {
            if (editContext != null && expression != null)
            {
                editContext.NotifyFieldChanged(FieldIdentifier.Create(expression));
            }
        }

        /// <summary>
        /// Copies the unmatched attributes, removing the named DOM event handler (for example
        /// "onchange") so the component can attach its own and call the app's one afterwards.
        /// </summary>
        public static Dictionary<string, object>? Without(IReadOnlyDictionary<string, object>? attributes, string eventName, out object? handler)
        {
            handler = null;
            if (attributes == null) return null;
            var copy = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            foreach (var pair in attributes)
            {
                if (string.Equals(pair.Key, eventName, StringComparison.OrdinalIgnoreCase))
                    handler = pair.Value;
                else
                    copy[pair.Key] = pair.Value;
            }
            return copy;
        }

        /// <summary>Invokes an app handler taken from the unmatched attributes with the DOM event's args.</summary>
        public static Task InvokeHandlerAsync(object? handler, object args)
        {
            switch (handler)
            {
                case null:
                    return Task.CompletedTask;
                case EventCallback<ChangeEventArgs> typed:
                    return typed.InvokeAsync((ChangeEventArgs)args);
                case EventCallback untyped:
                    return untyped.InvokeAsync(args);
                case MulticastDelegate del:
                    return new EventCallback(del.Target as IHandleEvent, del).InvokeAsync(args);
                default:
                    return Task.CompletedTask;
            }
        }

        /// <summary>Converts a value (string, number, bool...) to T; null or failures give default.</summary>
        public static T? ConvertTo<T>(object? value)
        {
            if (value is T t) return t;
            if (value == null) return default;
            var target = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            try
            {
                if (value is string s)
                {
                    if (string.IsNullOrEmpty(s)) return default;
                    if (target.IsEnum) return (T)Enum.Parse(target, s, true);
                    if (target == typeof(int) || target == typeof(long) || target == typeof(short) || target == typeof(byte))
                    {
                        var d = double.Parse(s, NumberStyles.Float, CultureInfo.InvariantCulture);
                        return (T)Convert.ChangeType(Math.Round(d), target, CultureInfo.InvariantCulture);
                    }
                }
                if (value is double dbl && (target == typeof(int) || target == typeof(long) || target == typeof(short) || target == typeof(byte)))
                {
                    return (T)Convert.ChangeType(Math.Round(dbl), target, CultureInfo.InvariantCulture);
                }
                return (T)Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
            }
            catch (Exception ex) when (ex is FormatException or InvalidCastException or OverflowException or ArgumentException)
            {
                return default;
            }
        }

        /// <summary>Invariant text of a value, as used for option values and input values.</summary>
        public static string ToKey(object? value) => value switch
        {
            null => "",
            IFormattable f => f.ToString(null, CultureInfo.InvariantCulture),
            _ => value.ToString() ?? "",
        };
    }
}
