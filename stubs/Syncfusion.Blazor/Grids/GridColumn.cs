// Stand-in for the Syncfusion.Blazor package, written from the project's calls.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Syncfusion.Blazor.Grids;

/// <summary>Holds the GridColumn components of a grid.</summary>
public class GridColumns : ComponentBase
{
    [Parameter] public RenderFragment ChildContent { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder) => builder.AddContent(0, ChildContent);
}

/// <summary>A grid column: registers with the enclosing SfGrid, which draws it; renders nothing itself.</summary>
public class GridColumn : ComponentBase, IDisposable
{
    [CascadingParameter] private IColumnHost Grid { get; set; }
    private string drawnField;

    [Parameter] public string Field { get; set; }
    [Parameter] public string HeaderText { get; set; }
    [Parameter] public string Width { get; set; }
    [Parameter] public bool AutoFit { get; set; }
    [Parameter] public TextAlign TextAlign { get; set; }
    [Parameter] public EditType EditType { get; set; }
    [Parameter] public bool AllowSorting { get; set; } = true;
    [Parameter] public bool AllowGrouping { get; set; } = true;
    [Parameter] public bool AllowFiltering { get; set; } = true;
    [Parameter] public bool AllowSearching { get; set; } = true;
    [Parameter] public RenderFragment HeaderTemplate { get; set; }
    [Parameter] public RenderFragment<object> Template { get; set; }
    [Parameter] public RenderFragment<object> FilterTemplate { get; set; }

    internal string Style => $"width:{Width};text-align:{TextAlign.ToString().ToLowerInvariant()};";

    protected override void OnInitialized() => Grid?.Add(this);

    /// <summary>The grid draws before its columns get new parameters, so a column given another Field redraws it.</summary>
    protected override void OnParametersSet()
    {
        if (drawnField != null && drawnField != Field)
            Grid?.Changed(this);
        drawnField = Field;
    }

    public void Dispose() => Grid?.Remove(this);
}
