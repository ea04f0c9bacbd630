// Stand-in for the Syncfusion.Blazor package, written from the project's calls.
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Syncfusion.Blazor.DropDowns;

/// <summary>A list control that field-settings children give their Text/Value field names to.</summary>
internal interface IFieldsHost
{
    void SetFields(string text, string value);
}

/// <summary>A dropdown that events children give their callbacks to.</summary>
internal interface IDropDownEventsHost<TValue, TItem>
{
    void SetEvents(EventCallback<ChangeEventArgs<TValue, TItem>> valueChange, EventCallback<SelectEventArgs<TItem>> onValueSelect);
}

/// <summary>
/// A &lt;select&gt; of DataSource: option text from the Text field (or the item itself), value from
/// the Value field (or the item itself when it is a TValue). Choosing raises OnValueSelect,
/// ValueChanged and ValueChange; the empty first option shows the placeholder and clears. When Filterable, a text box above
/// narrows the options to those whose text holds the typed text (the chosen one stays) until one is chosen.
/// </summary>
public abstract class DropDownBase<TValue, TItem> : ComponentBase, IFieldsHost, IDropDownEventsHost<TValue, TItem>
{
    private string textField;
    private string valueField;
    private EventCallback<ChangeEventArgs<TValue, TItem>> valueChange;
    private EventCallback<SelectEventArgs<TItem>> onValueSelect;
    private string filter;

    [Parameter] public IEnumerable<TItem> DataSource { get; set; }
    [Parameter] public TValue Value { get; set; }
    [Parameter] public EventCallback<TValue> ValueChanged { get; set; }
    [Parameter] public Expression<Func<TValue>> ValueExpression { get; set; }
    [Parameter] public string Placeholder { get; set; }
    [Parameter] public string CssClass { get; set; }
    [Parameter] public string Width { get; set; } = "100%";
    [Parameter] public bool Enabled { get; set; } = true;
    [Parameter] public bool ShowClearButton { get; set; }
    [Parameter] public bool AllowFiltering { get; set; }
    [Parameter] public bool EnableVirtualization { get; set; }
    [Parameter] public RenderFragment ChildContent { get; set; }

    protected virtual bool Filterable => AllowFiltering;

    void IFieldsHost.SetFields(string text, string value)
    {
        if (text != textField || value != valueField)
        {
            textField = text;
            valueField = value;
            StateHasChanged();
        }
    }

    void IDropDownEventsHost<TValue, TItem>.SetEvents(EventCallback<ChangeEventArgs<TValue, TItem>> change, EventCallback<SelectEventArgs<TItem>> select)
    {
        valueChange = change;
        onValueSelect = select;
    }

    private TValue ValueOf(TItem item)
    {
        if (item is TValue itself)
        {
            return itself;
        }
        var raw = FieldValue.Get(item, valueField);
        return raw == null ? default
            : raw is TValue value ? value
            : (TValue)Convert.ChangeType(raw, Nullable.GetUnderlyingType(typeof(TValue)) ?? typeof(TValue));
    }

    private string TextOf(TItem item) => (textField == null ? item : FieldValue.Get(item, textField))?.ToString();

    private async Task OnChange(ChangeEventArgs e)
    {
        var items = DataSource?.ToList() ?? new List<TItem>();
        var found = int.TryParse(e.Value?.ToString(), out var index) && index >= 0 && index < items.Count;
        var item = found ? items[index] : default;
        filter = null;
        var value = found ? ValueOf(item) : default;
        if (found)
        {
            await onValueSelect.InvokeAsync(new SelectEventArgs<TItem> { ItemData = item });
        }
        Value = value;
        await ValueChanged.InvokeAsync(value);
        // Only Value and ItemData are filled, unlike Syncfusion's change arguments, which also
        // carry the previous item and whether the user made the change.
        await valueChange.InvokeAsync(new ChangeEventArgs<TValue, TItem> { Value = value, ItemData = item });
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        var items = DataSource?.ToList() ?? new List<TItem>();
        var selected = items.FindIndex(item => EqualityComparer<TValue>.Default.Equals(ValueOf(item), Value));
        builder.OpenElement(0, "span");
        builder.AddAttribute(1, "class", "e-ddl e-input-group " + CssClass);
        builder.AddAttribute(2, "style", $"display:inline-block;width:{Width};");
        if (Filterable)
        {
            builder.OpenElement(18, "input");
            builder.AddAttribute(19, "class", "form-control e-filter");
            builder.AddAttribute(20, "placeholder", "Type to filter");
            builder.AddAttribute(21, "disabled", !Enabled);
            builder.AddAttribute(22, "value", filter);
            builder.AddAttribute(23, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, e => filter = e.Value?.ToString()));
            builder.CloseElement();
        }
        // A native select takes the place of the Syncfusion popup list. ShowClearButton and
        // EnableVirtualization are accepted here but ignored.
        builder.OpenElement(3, "select");
        builder.AddAttribute(4, "class", "form-control");
        builder.AddAttribute(5, "disabled", !Enabled);
        builder.AddAttribute(6, "value", selected >= 0 ? selected.ToString() : "");
        builder.AddAttribute(7, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, OnChange));
        builder.OpenElement(8, "option");
        builder.AddAttribute(9, "value", "");
        builder.AddContent(10, Placeholder);
        builder.CloseElement();
        for (var i = 0; i < items.Count; i++)
        {
            // This matches the typed text anywhere in the option text, ignoring case, while
            // Syncfusion filters with StartsWith unless FilterType says otherwise.
            if (!string.IsNullOrEmpty(filter) && i != selected && TextOf(items[i])?.Contains(filter, StringComparison.OrdinalIgnoreCase) != true)
            {
                continue;
            }
            builder.OpenElement(11, "option");
            builder.AddAttribute(12, "value", i.ToString());
            builder.AddContent(13, TextOf(items[i]));
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.CloseElement();
        builder.OpenComponent<CascadingValue<DropDownBase<TValue, TItem>>>(14);
        builder.AddComponentParameter(15, "Value", this);
        builder.AddComponentParameter(16, "IsFixed", true);
        builder.AddComponentParameter(17, "ChildContent", ChildContent);
        builder.CloseComponent();
    }
}
