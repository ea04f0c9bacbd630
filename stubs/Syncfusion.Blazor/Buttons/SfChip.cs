// Stand-in for the Syncfusion package, written from the project's calls: a list of chips, selectable and deletable.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace Syncfusion.Blazor.Buttons;

/// <summary>
/// Shows the Chips list followed by ChipItem children. A chip is known by its Value, else its Text: clicking one
/// updates SelectedChips (per Selection); its delete button takes it out of the Chips list and raises OnDelete.
/// </summary>
public class SfChip : ComponentBase
{
    private readonly List<ChipItem> items = new();

    [Parameter] public List<ChipItem> Chips { get; set; }
    [Parameter] public bool EnableDelete { get; set; }
    [Parameter] public string CssClass { get; set; }
    [Parameter] public SelectionType Selection { get; set; }
    [Parameter] public string[] SelectedChips { get; set; }
    [Parameter] public EventCallback<string[]> SelectedChipsChanged { get; set; }
    [Parameter] public RenderFragment ChildContent { get; set; }

    internal ChipEvents Events { get; set; }

    internal void Add(ChipItem item)
    {
        if (!items.Contains(item))
            items.Add(item);
        StateHasChanged();
    }

    internal void Remove(ChipItem item)
    {
        items.Remove(item);
        StateHasChanged();
    }

    private static string Key(ChipItem chip) => chip.Value ?? chip.Text;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", CssClass);
        builder.OpenComponent<CascadingValue<SfChip>>(2);
        builder.AddComponentParameter(3, "Value", this);
        builder.AddComponentParameter(4, "IsFixed", true);
        builder.AddComponentParameter(5, "ChildContent", ChildContent);
        builder.CloseComponent();
        foreach (var chip in (Chips ?? []).Concat(items).ToList())
        {
            var selected = SelectedChips?.Contains(Key(chip)) == true;
            // Chips render as Bootstrap badges instead of Syncfusion's own chip markup, and a
            // selected chip differs only by its class.
            builder.OpenElement(6, "span");
            builder.SetKey(chip);
            builder.AddAttribute(7, "class", selected ? "badge rounded-pill text-bg-primary me-1" : "badge rounded-pill text-bg-light border me-1");
            builder.AddAttribute(8, "onclick", EventCallback.Factory.Create(this, () => Select(chip)));
            builder.AddContent(9, chip.Text);
            if (EnableDelete)
            {
                builder.OpenElement(10, "button");
                builder.AddAttribute(11, "type", "button");
                builder.AddAttribute(12, "class", "btn-close ms-1");
                builder.AddAttribute(13, "aria-label", "Delete");
                builder.AddAttribute(14, "onclick", EventCallback.Factory.Create(this, () => Delete(chip)));
                builder.AddEventStopPropagationAttribute(15, "onclick", true);
                builder.CloseElement();
            }
            builder.CloseElement();
        }
        builder.CloseElement();
    }

    private async Task Select(ChipItem chip)
    {
        if (Selection == SelectionType.None)
            return;
        var key = Key(chip);
        var selected = SelectedChips ?? [];
        SelectedChips = selected.Contains(key) ? selected.Where(k => k != key).ToArray()
            : Selection == SelectionType.Single ? [key] : [.. selected, key];
        await SelectedChipsChanged.InvokeAsync(SelectedChips);
    }

    private async Task Delete(ChipItem chip)
    {
        // The chip leaves Chips before OnDelete runs and the arguments carry only Value, so a
        // handler cannot cancel the deletion through ChipEventArgs.Cancel as it can in Syncfusion.
        Chips?.Remove(chip);
        if (Events != null)
            await Events.OnDelete.InvokeAsync(new ChipEventArgs { Value = chip.Value });
    }
}

/// <summary>Holds ChipItem children; they register with the enclosing SfChip.</summary>
public class ChipItems : ComponentBase
{
    [Parameter] public RenderFragment ChildContent { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder) => builder.AddContent(0, ChildContent);
}

/// <summary>One chip: a child of SfChip/ChipItems, or a plain item of SfChip.Chips.</summary>
public class ChipItem : ComponentBase, IDisposable
{
    [CascadingParameter] public SfChip Chip { get; set; }
    [Parameter] public string Text { get; set; }
    [Parameter] public string Value { get; set; }

    protected override void OnParametersSet() => Chip?.Add(this);

    public void Dispose() => Chip?.Remove(this);
}

/// <summary>
/// Only OnDelete is offered; clicking a chip raises no event, unlike Syncfusion's ChipEvents, which
/// also has OnClick.
/// </summary>
public class ChipEvents : ComponentBase
{
    [CascadingParameter] public SfChip Chip { get; set; }
    [Parameter] public EventCallback<ChipEventArgs> OnDelete { get; set; }

    protected override void OnInitialized()
    {
        if (Chip != null)
            Chip.Events = this;
    }
}

public class ChipEventArgs
{
    public string Value { get; set; }
}
