namespace Silver.Models.EditModel.Controller;

/// <summary>Kanban view of a business controller.</summary>
public class KanbanModel
{
    public bool Enable { get; set; }
    public bool EnableTooltip { get; set; }
    public bool ShowHeader { get; set; }
    /// <summary>Property whose value places a card in a column.</summary>
    public string ColumnsSource { get; set; }
    public string HeaderField { get; set; }
    public string ContentField { get; set; }
    public string Swimlane { get; set; }
    public string CardTemplate { get; set; }
    public KanbanColumnSettings KanbanColumns { get; set; } = new();
}

/// <summary>Columns of a Kanban (not named KanbanColumns: that clashes with Syncfusion.Blazor.Kanban.KanbanColumns).</summary>
public class KanbanColumnSettings
{
    public List<KanbanColumn> Columns { get; set; } = new();
}

public class KanbanColumn
{
    public string Title { get; set; }
    public string Icon { get; set; }
    public bool AllowAdd { get; set; }
    public bool AllowToggle { get; set; }
    public bool IsExpanded { get; set; } = true;
    public List<string> SelectedValues { get; set; } = new();
    public List<string> TransitionValues { get; set; } = new();
}
