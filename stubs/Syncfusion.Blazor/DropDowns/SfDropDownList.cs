// Stand-in for the Syncfusion.Blazor package, written from the project's calls.
using Microsoft.AspNetCore.Components;

namespace Syncfusion.Blazor.DropDowns;

/// <summary>A dropdown list: the plain &lt;select&gt; of DropDownBase.</summary>
[CascadingTypeParameter(nameof(TValue))]
[CascadingTypeParameter(nameof(TItem))]
public class SfDropDownList<TValue, TItem> : DropDownBase<TValue, TItem>
{
}

/// <summary>Hands its callbacks to the enclosing dropdown list; renders nothing.</summary>
public class DropDownListEvents<TValue, TItem> : ComponentBase
{
    [CascadingParameter] private DropDownBase<TValue, TItem> Host { get; set; }

    [Parameter] public EventCallback<ChangeEventArgs<TValue, TItem>> ValueChange { get; set; }
    [Parameter] public EventCallback<SelectEventArgs<TItem>> OnValueSelect { get; set; }

    protected override void OnParametersSet() => ((IDropDownEventsHost<TValue, TItem>)Host)?.SetEvents(ValueChange, OnValueSelect);
}

/// <summary>Field names of the dropdown items.</summary>
public class DropDownListFieldSettings : ComponentBase
{
    [CascadingParameter] private IFieldsHost Host { get; set; }

    [Parameter] public string Text { get; set; }
    [Parameter] public string Value { get; set; }

    protected override void OnParametersSet() => Host?.SetFields(Text, Value);
}
