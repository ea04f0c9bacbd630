// Stand-in for the Syncfusion.Blazor package, written from the project's calls.
using Microsoft.AspNetCore.Components;

namespace Syncfusion.Blazor.Grids;

/// <summary>Hands OnRecordDoubleClick to the enclosing SfGrid; renders nothing.</summary>
public class GridEvents<TValue> : ComponentBase
{
    [CascadingParameter] private SfGrid<TValue> Grid { get; set; }

    [Parameter] public EventCallback<RecordDoubleClickEventArgs<TValue>> OnRecordDoubleClick { get; set; }

    protected override void OnParametersSet()
    {
        if (Grid != null)
        {
            Grid.Events = this;
        }
    }
}

/// <summary>Filter bar settings; the stand-in grid filters as the user types.</summary>
public class GridFilterSettings : ComponentBase
{
    [Parameter] public FilterBarMode Mode { get; set; }
    [Parameter] public double ImmediateModeDelay { get; set; }
}

/// <summary>Raised when a grid row is double-clicked.</summary>
public class RecordDoubleClickEventArgs<T>
{
    public T RowData { get; set; }
}

/// <summary>Grid action notice (the project's handler checks for sorting).</summary>
public class ActionEventArgs<T>
{
    public Action RequestType { get; set; }
}

public enum Action
{
    Sorting
}

public enum FilterBarMode
{
    Immediate
}

public enum EditType
{
    DatePickerEdit
}

public enum TextAlign
{
    Left,
    Center
}
