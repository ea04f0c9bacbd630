using Silver.Models.Actions;

namespace Silver.Models.Dashboard.Grid;

/// <summary>An item placed on a grid layout by its start/end lines.</summary>
public class GridBaseItem
{
    public string RowStart { get; set; }
    public string RowEnd { get; set; }
    public string ColumnStart { get; set; }
    public string ColumnEnd { get; set; }
    public string Title { get; set; }
    public GridItemStyle Style { get; set; } = new();
    /// <summary>Method whose result feeds the item's values.</summary>
    public MethodAction SourceMethodAction { get; set; }

    public bool IsMethodSelected() => SourceMethodAction != null;
}

public class GridItemStyle
{
    public string Class { get; set; }
}
