// Stand-in for the Syncfusion.Blazor package, written from the project's calls.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace Syncfusion.Blazor.Grids;

/// <summary>A grid that GridColumn components register their column with.</summary>
internal interface IColumnHost
{
    void Add(GridColumn column);
    void Remove(GridColumn column);
    void Changed(GridColumn column);
}

/// <summary>
/// A table of DataSource: one header cell per registered GridColumn (HeaderTemplate or HeaderText)
/// and one row per item (the column Template, or the Field value). Double-clicking a row raises
/// OnRecordDoubleClick.
/// </summary>
[CascadingTypeParameter(nameof(TValue))]
public class SfGrid<TValue> : ComponentBase, IColumnHost
{
    private readonly List<GridColumn> columns = new();

    [Parameter] public IEnumerable<TValue> DataSource { get; set; }
    [Parameter] public string Width { get; set; } = "auto";
    [Parameter] public bool AllowPaging { get; set; }
    [Parameter] public bool AllowSorting { get; set; }
    [Parameter] public bool AllowMultiSorting { get; set; }
    [Parameter] public bool AllowFiltering { get; set; }
    [Parameter] public bool AllowGrouping { get; set; }
    [Parameter] public bool AllowReordering { get; set; }
    [Parameter] public bool AllowSelection { get; set; }
    [Parameter] public bool AllowRowDragAndDrop { get; set; }
    [Parameter] public RenderFragment ChildContent { get; set; }

    internal GridEvents<TValue> Events { get; set; }

    void IColumnHost.Add(GridColumn column)
    {
        columns.Add(column);
        StateHasChanged();
    }

    void IColumnHost.Remove(GridColumn column)
    {
        columns.Remove(column);
        StateHasChanged();
    }

    void IColumnHost.Changed(GridColumn column) => StateHasChanged();

    private Task DoubleClick(TValue row) =>
        Events?.OnRecordDoubleClick.InvokeAsync(new RecordDoubleClickEventArgs<TValue> { RowData = row }) ?? Task.CompletedTask;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "e-grid");
        builder.AddAttribute(2, "style", $"width:{Width};overflow:auto;");
        builder.OpenComponent<CascadingValue<SfGrid<TValue>>>(3);
        builder.AddComponentParameter(4, "Value", this);
        builder.AddComponentParameter(5, "IsFixed", true);
        builder.AddComponentParameter(6, "ChildContent", ChildContent);
        builder.CloseComponent();
        builder.OpenElement(7, "table");
        builder.AddAttribute(8, "class", "e-table table table-sm");
        builder.OpenElement(9, "thead");
        builder.OpenElement(10, "tr");
        foreach (var column in columns)
        {
            builder.OpenElement(11, "th");
            builder.AddAttribute(12, "style", column.Style);
            if (column.HeaderTemplate != null)
            {
                builder.AddContent(13, column.HeaderTemplate);
            }
            else
            {
                builder.AddContent(14, column.HeaderText ?? column.Field);
            }
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.CloseElement();
        builder.OpenElement(15, "tbody");
        foreach (var row in DataSource ?? Enumerable.Empty<TValue>())
        {
            builder.OpenElement(16, "tr");
            builder.AddAttribute(17, "ondblclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => DoubleClick(row)));
            foreach (var column in columns)
            {
                builder.OpenElement(18, "td");
                builder.AddAttribute(19, "style", column.Style);
                if (column.Template != null)
                {
                    builder.AddContent(20, column.Template, row);
                }
                else
                {
                    builder.AddContent(21, FieldValue.Get(row, column.Field));
                }
                builder.CloseElement();
            }
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }
}
