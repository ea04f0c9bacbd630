// Stand-in for the Syncfusion package, written from the project's calls: range input(s) bound to Value.
using System.Globalization;
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Syncfusion.Blazor.Inputs;

/// <summary>One range input, or two when TValue is an array (start and end of a range).</summary>
public class SfSlider<TValue> : ComponentBase
{
    [Parameter] public TValue Value { get; set; }
    [Parameter] public EventCallback<TValue> ValueChanged { get; set; }
    [Parameter] public Expression<Func<TValue>> ValueExpression { get; set; }
    [Parameter] public bool IsImmediateValue { get; set; }
    [Parameter] public string CssClass { get; set; }
    [Parameter] public SliderType Type { get; set; }
    [Parameter] public RenderFragment ChildContent { get; set; }
    [Parameter(CaptureUnmatchedValues = true)] public IReadOnlyDictionary<string, object> Attributes { get; set; }

    /// <summary>
    /// Min and Max are plain properties here, not parameters, so markup cannot set them and the
    /// range stays 0 to 100. In the Syncfusion slider they are parameters.
    /// </summary>
    public double Min { get; set; }
    public double Max { get; set; } = 100;
    internal SliderEvents<TValue> Events { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "span");
        builder.AddAttribute(1, "class", CssClass);
        var values = Value is Array array ? array.Cast<object>().ToArray() : typeof(TValue).IsArray ? new object[2] : new object[] { Value };
        for (var i = 0; i < values.Length; i++)
        {
            var index = i;
            builder.OpenElement(2, "input");
            builder.SetKey(i);
            builder.AddMultipleAttributes(3, Attributes);
            builder.AddAttribute(4, "type", "range");
            builder.AddAttribute(5, "min", Min.ToString(CultureInfo.InvariantCulture));
            builder.AddAttribute(6, "max", Max.ToString(CultureInfo.InvariantCulture));
            builder.AddAttribute(7, "value", Convert.ToString(values[i], CultureInfo.InvariantCulture));
            builder.AddAttribute(8, IsImmediateValue ? "oninput" : "onchange",
                EventCallback.Factory.Create<ChangeEventArgs>(this, e => OnChange(index, e.Value?.ToString())));
            builder.CloseElement();
        }
        builder.OpenComponent<CascadingValue<SfSlider<TValue>>>(9);
        builder.AddComponentParameter(10, "Value", this);
        builder.AddComponentParameter(11, "IsFixed", true);
        builder.AddComponentParameter(12, "ChildContent", ChildContent);
        builder.CloseComponent();
        builder.CloseElement();
    }

    private async Task OnChange(int index, string text)
    {
        if (!double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out var number))
            return;
        object value;
        if (typeof(TValue).IsArray)
        {
            var element = typeof(TValue).GetElementType();
            var range = Value is Array current ? (Array)current.Clone() : Array.CreateInstance(element, 2);
            range.SetValue(Convert.ChangeType(number, element, CultureInfo.InvariantCulture), index);
            Array.Sort(range);
            value = range;
        }
        else
            value = Convert.ChangeType(number, Nullable.GetUnderlyingType(typeof(TValue)) ?? typeof(TValue), CultureInfo.InvariantCulture);
        Value = (TValue)value;
        await ValueChanged.InvokeAsync(Value);
        if (Events != null)
            await Events.ValueChange.InvokeAsync(new SliderChangeEventArgs<TValue> { Value = Value });
    }
}

public class SliderEvents<TValue> : ComponentBase
{
    [CascadingParameter] public SfSlider<TValue> Slider { get; set; }
    [Parameter] public EventCallback<SliderChangeEventArgs<TValue>> ValueChange { get; set; }

    protected override void OnInitialized()
    {
        if (Slider != null)
            Slider.Events = this;
    }
}

public class SliderChangeEventArgs<T>
{
    public T Value { get; set; }
}

/// <summary>Tooltip settings; the stand-in shows no tooltip.</summary>
public class SliderTooltip : ComponentBase
{
    [Parameter] public bool IsVisible { get; set; }
    [Parameter] public string Format { get; set; }
    [Parameter] public TooltipShowOn ShowOn { get; set; }
    [Parameter] public TooltipPlacement Placement { get; set; }
}

/// <summary>Tick settings; the stand-in draws no ticks.</summary>
public class SliderTicks : ComponentBase
{
    [Parameter] public Placement Placement { get; set; }
    [Parameter] public string Format { get; set; }
    [Parameter] public double LargeStep { get; set; }
}
