namespace Silver.Models.Dashboard.Grid;

/// <summary>A CSS-grid layout (dashboard or record details page) and its items.</summary>
public class GridLayoutModel
{
    public string Id { get; set; }
    public string LayoutName { get; set; }
    public string BusinessEntity { get; set; }
    /// <summary>Column count, or a full grid-template-columns value.</summary>
    public string Columns { get; set; }
    /// <summary>Row count, or a full grid-template-rows value.</summary>
    public string Rows { get; set; }
    public Silver.Models.Template.StyleValue ColumnsGap { get; set; } = new();
    public Silver.Models.Template.StyleValue RowGaps { get; set; } = new();
    public List<GridBaseItem> LayoutItems { get; set; } = new();

    public string GetColumnGridTemplate() => Template(Columns, "minmax(0, 1fr)");

    public string GetRowGridTemplate() => Template(Rows, "auto");

    static string Template(string value, string track) =>
        int.TryParse(value, out int count) ? $"repeat({count}, {track})" : value ?? "";
}
