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
/// OnRecordDoubleClick. AllowSorting sorts by a clicked header, AllowFiltering adds a filter bar row,
/// AllowPaging shows PageSize rows at a time with page buttons below.
/// </summary>
[CascadingTypeParameter(nameof(TValue))]
public class SfGrid<TValue> : ComponentBase, IColumnHost
{
    private readonly List<GridColumn> columns = new();

    [Parameter] public IEnumerable<TValue> DataSource { get; set; }
    [Parameter] public string Width { get; set; } = "auto";
    [Parameter] public bool AllowPaging { get; set; }
    [Parameter] public bool AllowSorting { get; set; }
    /// <summary>
    /// AllowMultiSorting, AllowGrouping, AllowReordering, AllowSelection and AllowRowDragAndDrop
    /// are accepted but ignored here. The stub sorts by one column only and has no group area,
    /// column reordering, row selection or row dragging, unlike the Syncfusion grid.
    /// </summary>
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

    /// <summary>Rows per page when AllowPaging is set (the package's default page size).</summary>
    internal const int PageSize = 12;

    private readonly Dictionary<string, string> filters = new();
    private string sortField;
    private bool sortDescending;
    private int page = 1;

    private Task DoubleClick(TValue row) =>
        Events?.OnRecordDoubleClick.InvokeAsync(new RecordDoubleClickEventArgs<TValue> { RowData = row }) ?? Task.CompletedTask;

    /// <summary>A first click sorts a column ascending, the next one descending, and so on.</summary>
    private void Sort(string field)
    {
        sortDescending = sortField == field && !sortDescending;
        sortField = field;
    }

    private void Filter(string field, string text)
    {
        filters[field] = text ?? "";
        page = 1;
    }

    /// <summary>Filter bar rule: text values start with the typed text (any case), other values equal it.</summary>
    private static bool Matches(object value, string text) =>
        value is string s ? s.StartsWith(text, StringComparison.OrdinalIgnoreCase)
            : string.Equals(Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture), text.Trim(), StringComparison.OrdinalIgnoreCase);

    /// <summary>DataSource filtered by the filter bar and sorted by the clicked column.</summary>
    private List<TValue> Rows()
    {
        var rows = DataSource ?? Enumerable.Empty<TValue>();
        foreach (var (field, text) in filters.Where(f => f.Value.Length > 0))
        {
            rows = rows.Where(row => Matches(FieldValue.Get(row, field), text));
        }
        if (sortField != null)
        {
            rows = sortDescending
                ? rows.OrderByDescending(row => FieldValue.Get(row, sortField), Comparer<object>.Default)
                : rows.OrderBy(row => FieldValue.Get(row, sortField), Comparer<object>.Default);
        }
        return rows.ToList();
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        var rows = Rows();
        int pages = Math.Max(1, (rows.Count + PageSize - 1) / PageSize);
        page = Math.Min(page, pages);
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
            var sortable = AllowSorting && column.AllowSorting && column.Field != null;
            builder.OpenElement(11, "th");
            builder.AddAttribute(12, "style", column.Style + (sortable ? "cursor:pointer;" : ""));
            if (sortable)
            {
                builder.AddAttribute(30, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Sort(column.Field)));
            }
            if (column.HeaderTemplate != null)
            {
                builder.AddContent(13, column.HeaderTemplate);
            }
            else
            {
                builder.AddContent(14, column.HeaderText ?? column.Field);
            }
            builder.AddContent(31, sortField != null && sortField == column.Field ? (sortDescending ? " ▼" : " ▲") : null);
            builder.CloseElement();
        }
        builder.CloseElement();
        if (AllowFiltering)
        {
            builder.OpenElement(32, "tr");
            builder.AddAttribute(33, "class", "e-filterbar");
            foreach (var column in columns)
            {
                builder.OpenElement(34, "th");
                if (column.FilterTemplate != null)
                {
                    builder.AddContent(35, column.FilterTemplate, column);
                }
                else if (column.AllowFiltering && column.Field != null)
                {
                    builder.OpenElement(36, "input");
                    builder.AddAttribute(37, "type", "text");
                    builder.AddAttribute(38, "class", "e-filtertext form-control form-control-sm");
                    builder.AddAttribute(39, "aria-label", "Filter " + (column.HeaderText ?? column.Field));
                    builder.AddAttribute(40, "value", filters.GetValueOrDefault(column.Field));
                    // The stub filters on every keystroke with no delay and ignores
                    // GridFilterSettings. The Syncfusion grid applies the filter bar according to
                    // its FilterBarMode, which by default means on Enter.
                    builder.AddAttribute(41, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, e => Filter(column.Field, e.Value?.ToString())));
                    builder.CloseElement();
                }
                builder.CloseElement();
            }
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.OpenElement(15, "tbody");
        foreach (var row in AllowPaging ? rows.Skip((page - 1) * PageSize).Take(PageSize) : rows)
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
        if (AllowPaging)
        {
            builder.OpenElement(42, "div");
            builder.AddAttribute(43, "class", "e-pager d-flex align-items-center");
            // The stub draws a button for every page and no first, previous, next or last buttons,
            // unlike the Syncfusion pager.
            for (int number = 1; number <= pages; number++)
            {
                int target = number;
                builder.OpenElement(44, "button");
                builder.AddAttribute(45, "type", "button");
                builder.AddAttribute(46, "class", target == page ? "e-numericitem e-currentitem btn btn-sm btn-primary mr-1" : "e-numericitem btn btn-sm btn-light mr-1");
                builder.AddAttribute(47, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => page = target));
                builder.AddContent(48, target);
                builder.CloseElement();
            }
            builder.OpenElement(49, "span");
            builder.AddAttribute(50, "class", "e-parentmsgbar ml-2");
            builder.AddContent(51, $"{page} of {pages} pages ({rows.Count} items)");
            builder.CloseElement();
            builder.CloseElement();
        }
        builder.CloseElement();
    }
}
