// Stand-in for Syncfusion.Blazor, written from the project's calls: a board of columns listing the cards whose key field matches.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Syncfusion.Blazor.Charts;

namespace Syncfusion.Blazor.Kanban;

/// <summary>What the columns and settings need from the board, whatever its item type.</summary>
internal interface IKanbanBoard
{
    List<KanbanColumn> Columns { get; }
    KanbanCardSettings CardSettings { get; set; }
    IEnumerable<object> Cards(List<string> keys);
    Task MoveAsync(object card, string key);
    Task DoubleClickAsync(object card);
}

public class SfKanban<TValue> : ComponentBase, IKanbanBoard
{
    /// <summary>
    /// EnableTooltip is never read, so cards show no tooltips as Syncfusion's do when it is set.
    /// </summary>
    [Parameter] public bool EnableTooltip { get; set; }
    [Parameter] public string KeyField { get; set; }
    [Parameter] public IEnumerable<TValue> DataSource { get; set; }
    [Parameter] public RenderFragment ChildContent { get; set; }

    internal KanbanEvents<TValue> Events { get; set; }
    List<KanbanColumn> IKanbanBoard.Columns { get; } = new();
    KanbanCardSettings IKanbanBoard.CardSettings { get; set; }

    IEnumerable<object> IKanbanBoard.Cards(List<string> keys) =>
        (DataSource ?? []).Where(c => keys != null && keys.Contains(DataField.Get(c, KeyField)?.ToString())).Cast<object>();

    /// <summary>
    /// A card moved to another column: its key field takes the column's key, then ActionBegin reports the update.
    /// A move to a column its own column's TransitionColumns (when set) leave out is refused.
    /// </summary>
    async Task IKanbanBoard.MoveAsync(object card, string key)
    {
        var from = ((IKanbanBoard)this).Columns.FirstOrDefault(c => c.KeyField?.Contains(DataField.Get(card, KeyField)?.ToString()) == true);
        if (from?.TransitionColumns?.Count > 0 && !from.TransitionColumns.Contains(key))
            return;
        var property = typeof(TValue).GetProperty(KeyField);
        property.SetValue(card, Convert.ChangeType(key, property.PropertyType));
        if (Events != null)
            await Events.ActionBegin.InvokeAsync(new ActionEventArgs<TValue> { RequestType = "updateCard", ChangedRecords = [(TValue)card] });
        StateHasChanged();
    }

    /// <summary>
    /// Cancel, if a handler sets it, is never read and no edit dialog opens, unlike Syncfusion,
    /// which opens its card dialog unless Cancel is set.
    /// </summary>
    Task IKanbanBoard.DoubleClickAsync(object card) =>
        Events?.CardDoubleClick.InvokeAsync(new CardClickEventArgs<TValue> { Data = (TValue)card }) ?? Task.CompletedTask;

    protected override void BuildRenderTree(RenderTreeBuilder b)
    {
        b.OpenElement(0, "div");
        b.AddAttribute(1, "class", "e-kanban d-flex gap-2");
        b.OpenComponent<CascadingValue<IKanbanBoard>>(2);
        b.AddComponentParameter(3, "Value", (IKanbanBoard)this);
        b.AddComponentParameter(4, "IsFixed", true);
        b.AddComponentParameter(5, "ChildContent", ChildContent);
        b.CloseComponent();
        b.CloseElement();
    }
}

public class KanbanColumns : ComponentBase
{
    [Parameter] public RenderFragment ChildContent { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder b) => b.AddContent(0, ChildContent);
}

/// <summary>One column: its header, then its cards, each with a list of columns to move it to.</summary>
public class KanbanColumn : ComponentBase, IDisposable
{
    [CascadingParameter] internal IKanbanBoard Board { get; set; }
    [Parameter] public string HeaderText { get; set; }
    /// <summary>
    /// AllowAdding, AllowToggle and IsExpanded are never read: columns get no add button and cannot
    /// be collapsed, which Syncfusion offers with these.
    /// </summary>
    [Parameter] public bool AllowAdding { get; set; }
    [Parameter] public bool AllowToggle { get; set; }
    [Parameter] public bool IsExpanded { get; set; }
    [Parameter] public List<string> KeyField { get; set; }
    [Parameter] public List<string> TransitionColumns { get; set; }
    [Parameter] public RenderFragment<KanbanColumn> Template { get; set; }

    private string Key => KeyField?.FirstOrDefault();

    protected override void OnInitialized() => Board.Columns.Add(this);

    public void Dispose() => Board.Columns.Remove(this);

    protected override void BuildRenderTree(RenderTreeBuilder b)
    {
        var settings = Board.CardSettings;
        b.OpenElement(0, "div");
        b.AddAttribute(1, "class", "e-kanban-column flex-fill");
        b.OpenElement(2, "div");
        b.AddAttribute(3, "class", "e-kanban-header");
        if (Template != null)
            b.AddContent(4, Template(this));
        else
            b.AddContent(5, HeaderText);
        b.CloseElement();
        foreach (var card in Board.Cards(KeyField))
        {
            b.OpenElement(6, "div");
            b.AddAttribute(7, "class", "e-card border mb-1");
            b.AddAttribute(8, "ondblclick", EventCallback.Factory.Create(this, () => Board.DoubleClickAsync(card)));
            if (settings?.Template != null)
                b.AddContent(9, settings.Template(card));
            else
            {
                if (settings?.ShowHeader == true)
                {
                    b.OpenElement(10, "div");
                    b.AddAttribute(11, "class", "e-card-header");
                    b.AddContent(12, DataField.Get(card, settings.HeaderField)?.ToString());
                    b.CloseElement();
                }
                b.OpenElement(13, "div");
                b.AddAttribute(14, "class", "e-card-content");
                b.AddContent(15, DataField.Get(card, settings?.ContentField)?.ToString());
                b.CloseElement();
            }
            // A select per card stands in for Syncfusion's dragging of cards between columns.
            b.OpenElement(16, "select");
            b.SetKey(new object()); // a new select each render, so after a refused move it shows the card's column again
            b.AddAttribute(17, "class", "form-select form-select-sm");
            b.AddAttribute(18, "value", Key);
            b.AddAttribute(19, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, e => Board.MoveAsync(card, e.Value as string)));
            foreach (var column in Board.Columns)
            {
                b.OpenElement(20, "option");
                b.AddAttribute(21, "value", column.Key);
                b.AddContent(22, string.IsNullOrEmpty(column.HeaderText) ? column.Key : column.HeaderText);
                b.CloseElement();
            }
            b.CloseElement();
            b.CloseElement();
        }
        b.CloseElement();
    }
}
