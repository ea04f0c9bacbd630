// Stand-in for the Syncfusion package, written from the project's calls: a number input converting to TValue.
using System.Globalization;
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Syncfusion.Blazor.Inputs;

/// <summary>The entered number is rounded to Decimals (or the digits of a format such as "n2") and kept within Min/Max.</summary>
public class SfNumericTextBox<TValue> : ComponentBase
{
    [Parameter] public TValue Value { get; set; }
    [Parameter] public EventCallback<TValue> ValueChanged { get; set; }
    [Parameter] public Expression<Func<TValue>> ValueExpression { get; set; }
    [Parameter] public TValue Min { get; set; } = Limit("MinValue");
    [Parameter] public TValue Max { get; set; } = Limit("MaxValue");
    [Parameter] public TValue Step { get; set; }
    [Parameter] public int? Decimals { get; set; }
    [Parameter] public string Format { get; set; }
    /// <summary>
    /// ShowSpinButton is ignored, and Format only sets the rounding digits, so the value is always
    /// shown unformatted. The Syncfusion box shows the formatted value when it is not focused.
    /// </summary>
    [Parameter] public bool ShowSpinButton { get; set; } = true;
    [Parameter] public string Width { get; set; }
    [Parameter] public string Placeholder { get; set; }
    [Parameter] public string CssClass { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "input");
        builder.AddAttribute(1, "type", "number");
        builder.AddAttribute(2, "class", CssClass);
        builder.AddAttribute(3, "style", Width == null ? null : "width:" + Width);
        builder.AddAttribute(4, "placeholder", Placeholder);
        builder.AddAttribute(5, "min", Text(Min));
        builder.AddAttribute(6, "max", Text(Max));
        // An unset Step leaves the browser step as any, whereas the Syncfusion box steps by 1 by
        // default.
        builder.AddAttribute(7, "step", EqualityComparer<TValue>.Default.Equals(Step, default) ? "any" : Text(Step));
        builder.AddAttribute(8, "value", Text(Value));
        builder.AddAttribute(9, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, OnChange));
        builder.CloseElement();
    }

    /// <summary>The type's own extreme (int.MinValue …), so an unset Min or Max imposes no limit.</summary>
    private static TValue Limit(string name) =>
        (TValue)((Nullable.GetUnderlyingType(typeof(TValue)) ?? typeof(TValue)).GetField(name)?.GetValue(null) ?? default(TValue));

    private static string Text(TValue value) => Convert.ToString(value, CultureInfo.InvariantCulture);

    private async Task OnChange(ChangeEventArgs e)
    {
        var value = default(TValue);
        if (double.TryParse(e.Value?.ToString(), NumberStyles.Float, CultureInfo.InvariantCulture, out var number))
        {
            var digits = Decimals ?? (Format?.Length > 1 && char.IsLetter(Format[0]) && int.TryParse(Format[1..], out var n) ? n : null);
            if (digits is int d)
                number = Math.Round(number, d);
            value = (TValue)Convert.ChangeType(number, Nullable.GetUnderlyingType(typeof(TValue)) ?? typeof(TValue), CultureInfo.InvariantCulture);
            if (Comparer<TValue>.Default.Compare(value, Min) < 0)
                value = Min;
            if (Comparer<TValue>.Default.Compare(value, Max) > 0)
                value = Max;
        }
        Value = value;
        await ValueChanged.InvokeAsync(value);
    }
}
