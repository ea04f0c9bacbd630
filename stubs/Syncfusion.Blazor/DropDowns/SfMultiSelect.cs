// Stand-in for the Syncfusion.Blazor package, written from the project's calls.
using System.Collections;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Syncfusion.Blazor.DropDowns;

/// <summary>
/// A multiple &lt;select&gt; of DataSource; TValue is a list of the items' Value-field values.
/// Changing the selection raises MultiSelectEvents.ValueChange with the new list.
/// </summary>
public class SfMultiSelect<TValue, TItem> : ComponentBase, IFieldsHost
{
    private string textField;
    private string valueField;

    [Parameter] public IEnumerable<TItem> DataSource { get; set; }
    [Parameter] public TValue Value { get; set; }
    /// <summary>
    /// ShowDropDownIcon, ShowClearButton, AllowCustomValue, AllowFiltering and EnableVirtualization
    /// are accepted but ignored. The stub draws a plain multiple select with no popup, filter box
    /// or clear button, unlike the Syncfusion multi-select.
    /// </summary>
    [Parameter] public bool ShowDropDownIcon { get; set; }
    [Parameter] public bool ShowClearButton { get; set; }
    [Parameter] public bool AllowCustomValue { get; set; }
    [Parameter] public bool AllowFiltering { get; set; }
    [Parameter] public bool EnableVirtualization { get; set; }
    [Parameter] public RenderFragment ChildContent { get; set; }

    internal MultiSelectEvents<TValue, TItem> Events { get; set; }

    void IFieldsHost.SetFields(string text, string value)
    {
        if (text != textField || value != valueField)
        {
            textField = text;
            valueField = value;
            StateHasChanged();
        }
    }

    private object ValueOf(TItem item) => valueField == null ? item : FieldValue.Get(item, valueField);

    private async Task OnChange(ChangeEventArgs e)
    {
        var items = DataSource?.ToList() ?? new List<TItem>();
        var list = (IList)Activator.CreateInstance(typeof(TValue));
        foreach (var index in (e.Value as string[]) ?? Array.Empty<string>())
        {
            list.Add(ValueOf(items[int.Parse(index)]));
        }
        // This stub has no ValueChanged parameter, so a change reaches the caller only through
        // MultiSelectEvents.ValueChange. The Syncfusion multi-select also supports @bind-Value.
        Value = (TValue)list;
        if (Events != null)
        {
            await Events.ValueChange.InvokeAsync(new MultiSelectChangeEventArgs<TValue> { Value = Value });
        }
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        var items = DataSource?.ToList() ?? new List<TItem>();
        var chosen = (Value as IEnumerable)?.Cast<object>().ToList() ?? new List<object>();
        builder.OpenElement(0, "select");
        builder.AddAttribute(1, "multiple", true);
        builder.AddAttribute(2, "class", "e-multiselect form-control");
        builder.AddAttribute(3, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, OnChange));
        for (var i = 0; i < items.Count; i++)
        {
            builder.OpenElement(4, "option");
            builder.AddAttribute(5, "value", i.ToString());
            builder.AddAttribute(6, "selected", chosen.Contains(ValueOf(items[i])));
            builder.AddContent(7, (textField == null ? items[i] : FieldValue.Get(items[i], textField))?.ToString());
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.OpenComponent<CascadingValue<SfMultiSelect<TValue, TItem>>>(8);
        builder.AddComponentParameter(9, "Value", this);
        builder.AddComponentParameter(10, "IsFixed", true);
        builder.AddComponentParameter(11, "ChildContent", ChildContent);
        builder.CloseComponent();
    }
}

/// <summary>Hands ValueChange to the enclosing multi-select; renders nothing.</summary>
public class MultiSelectEvents<TValue, TItem> : ComponentBase
{
    [CascadingParameter] private SfMultiSelect<TValue, TItem> Host { get; set; }

    [Parameter] public EventCallback<MultiSelectChangeEventArgs<TValue>> ValueChange { get; set; }

    protected override void OnParametersSet()
    {
        if (Host != null)
        {
            Host.Events = this;
        }
    }
}

/// <summary>Field names of the multi-select items.</summary>
public class MultiSelectFieldSettings : ComponentBase
{
    [CascadingParameter] private IFieldsHost Host { get; set; }

    [Parameter] public string Text { get; set; }
    [Parameter] public string Value { get; set; }

    protected override void OnParametersSet() => Host?.SetFields(Text, Value);
}
