// Stand-in for the Syncfusion.Blazor package, written from the project's calls.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace Syncfusion.Blazor.Navigations;

/// <summary>
/// Tabs: a strip of the registered TabItem headers, then the items (each TabItem draws its content
/// only while it is the selected one).
/// </summary>
public class SfTab : ComponentBase
{
    private readonly List<TabItem> items = new();
    private int selected;

    [Parameter] public string ID { get; set; }
    [Parameter] public HeaderPosition HeaderPlacement { get; set; }
    /// <summary>
    /// OverflowMode is accepted and never read, so headers that don't fit are neither scrolled nor
    /// gathered into a popup as the library does.
    /// </summary>
    [Parameter] public OverflowMode OverflowMode { get; set; }
    [Parameter] public string Width { get; set; } = "100%";
    [Parameter] public string Height { get; set; } = "auto";
    [Parameter] public string CssClass { get; set; }
    [Parameter] public RenderFragment ChildContent { get; set; }

    internal TabEvents Events { get; set; }

    public TabItem GetTabItemById(string id) => items.FirstOrDefault(item => item.ID == id);

    /// <summary>Selects the tab at this position, unless a Selecting handler cancels.</summary>
    public async Task SelectAsync(int index)
    {
        if (index < 0 || index >= items.Count || index == selected)
        {
            return;
        }
        var args = new SelectingEventArgs();
        if (Events != null)
        {
            await Events.Selecting.InvokeAsync(args);
        }
        if (!args.Cancel)
        {
            selected = index;
            StateHasChanged();
        }
    }

    internal bool IsSelected(TabItem item) => items.IndexOf(item) == selected;

    internal void Add(TabItem item)
    {
        items.Add(item);
        StateHasChanged();
    }

    internal void Remove(TabItem item)
    {
        items.Remove(item);
        selected = Math.Min(selected, Math.Max(items.Count - 1, 0));
        StateHasChanged();
    }

    internal void Refresh() => StateHasChanged();

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Only Left changes the layout: any other HeaderPlacement draws the header strip above the
        // content, where the library can also place it below or to the right.
        var left = HeaderPlacement == HeaderPosition.Left;
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "id", ID);
        builder.AddAttribute(2, "class", "e-tab " + CssClass);
        builder.AddAttribute(3, "style", $"display:flex;flex-direction:{(left ? "row" : "column")};width:{Width};height:{Height};");
        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "e-tab-header");
        builder.AddAttribute(6, "role", "tablist");
        builder.AddAttribute(7, "style", $"display:flex;flex-direction:{(left ? "column" : "row")};");
        for (var i = 0; i < items.Count; i++)
        {
            var index = i;
            var item = items[i];
            builder.OpenElement(8, "div");
            builder.SetKey(item);
            builder.AddAttribute(9, "role", "tab");
            builder.AddAttribute(10, "class", index == selected ? "e-toolbar-item e-active" : "e-toolbar-item");
            builder.AddAttribute(11, "style", "cursor:pointer;padding:.25rem .75rem;" + (index == selected ? "border-bottom:2px solid;" : ""));
            builder.AddAttribute(12, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SelectAsync(index)));
            if (item.HeaderTemplate != null)
            {
                builder.AddContent(13, item.HeaderTemplate);
            }
            else
            {
                builder.AddContent(14, item.HeaderText);
            }
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.OpenElement(15, "div");
        builder.AddAttribute(16, "class", "e-content");
        builder.AddAttribute(17, "style", "flex-grow:1;");
        builder.OpenComponent<CascadingValue<SfTab>>(18);
        builder.AddComponentParameter(19, "Value", this);
        builder.AddComponentParameter(20, "IsFixed", true);
        builder.AddComponentParameter(21, "ChildContent", ChildContent);
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();
    }
}
