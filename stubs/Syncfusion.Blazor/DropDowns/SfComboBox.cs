// Stand-in for the Syncfusion.Blazor package, written from the project's calls.
using Microsoft.AspNetCore.Components;

namespace Syncfusion.Blazor.DropDowns;

/// <summary>A combobox, drawn as the &lt;select&gt; of DropDownBase; typing filters it when AllowFiltering or Autofill is set (typed entries are not offered).</summary>
[CascadingTypeParameter(nameof(TValue))]
[CascadingTypeParameter(nameof(TItem))]
public class SfComboBox<TValue, TItem> : DropDownBase<TValue, TItem>
{
    [Parameter] public bool Autofill { get; set; }
    [Parameter] public bool AllowCustom { get; set; } = true;

    protected override bool Filterable => AllowFiltering || Autofill;
}

/// <summary>Hands its callbacks to the enclosing combobox; renders nothing.</summary>
public class ComboBoxEvents<TValue, TItem> : ComponentBase
{
    [CascadingParameter] private DropDownBase<TValue, TItem> Host { get; set; }

    [Parameter] public EventCallback<ChangeEventArgs<TValue, TItem>> ValueChange { get; set; }
    [Parameter] public EventCallback<SelectEventArgs<TItem>> OnValueSelect { get; set; }

    protected override void OnParametersSet() => ((IDropDownEventsHost<TValue, TItem>)Host)?.SetEvents(ValueChange, OnValueSelect);
}

/// <summary>Field names of the combobox items; GroupBy is accepted, the plain list does not group.</summary>
public class ComboBoxFieldSettings : ComponentBase
{
    [CascadingParameter] private IFieldsHost Host { get; set; }

    [Parameter] public string Text { get; set; }
    [Parameter] public string Value { get; set; }
    [Parameter] public string GroupBy { get; set; }

    protected override void OnParametersSet() => Host?.SetFields(Text, Value);
}
