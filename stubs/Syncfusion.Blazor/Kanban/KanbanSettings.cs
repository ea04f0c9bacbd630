// Stand-in for Syncfusion.Blazor, written from the project's calls: kanban card, swimlane and event settings.
using Microsoft.AspNetCore.Components;

namespace Syncfusion.Blazor.Kanban;

public class KanbanCardSettings : ComponentBase
{
    [CascadingParameter] internal IKanbanBoard Board { get; set; }
    [Parameter] public bool ShowHeader { get; set; }
    [Parameter] public string HeaderField { get; set; }
    [Parameter] public string ContentField { get; set; }
    [Parameter] public RenderFragment<object> Template { get; set; }

    protected override void OnInitialized() => Board.CardSettings = this;
}

/// <summary>Accepted; the board does not group cards into swimlanes.</summary>
public class KanbanSwimlaneSettings : ComponentBase
{
    [Parameter] public string KeyField { get; set; }
}

public class KanbanEvents<TValue> : ComponentBase
{
    [CascadingParameter] internal IKanbanBoard Board { get; set; }
    [Parameter] public EventCallback<ActionEventArgs<TValue>> ActionBegin { get; set; }
    [Parameter] public EventCallback<CardClickEventArgs<TValue>> CardDoubleClick { get; set; }

    protected override void OnInitialized() => ((SfKanban<TValue>)Board).Events = this;
}

/// <summary>
/// Unlike Syncfusion's, these arguments carry no Cancel, so a handler cannot stop an update the
/// board has already applied.
/// </summary>
public class ActionEventArgs<T>
{
    public string RequestType { get; set; }
    public List<T> ChangedRecords { get; set; }
}

public class CardClickEventArgs<T>
{
    public bool Cancel { get; set; }
    public T Data { get; set; }
}

public class DragEventArgs<T> { }
