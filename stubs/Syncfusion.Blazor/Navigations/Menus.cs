// Stand-in for the Syncfusion.Blazor package, written from the project's calls.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace Syncfusion.Blazor.Navigations;

/// <summary>A menu or context menu that MenuEvents hands its ItemSelected callback to.</summary>
internal interface IMenuHost<TValue>
{
    MenuEvents<TValue> Events { get; set; }
}

/// <summary>A menu whose MenuItem components raise ItemSelected when clicked.</summary>
internal interface IMenuItemHost
{
    Task SelectAsync(MenuItem item);
}

/// <summary>A menu bar: its MenuItem children render as a list of links/buttons.</summary>
public class SfMenu<TValue> : ComponentBase, IMenuHost<TValue>, IMenuItemHost
{
    [Parameter] public Orientation Orientation { get; set; }
    [Parameter] public RenderFragment ChildContent { get; set; }

    MenuEvents<TValue> IMenuHost<TValue>.Events { get; set; }

    Task IMenuItemHost.SelectAsync(MenuItem item)
    {
        var events = ((IMenuHost<TValue>)this).Events;
        return item is TValue value && events != null
            ? events.ItemSelected.InvokeAsync(new MenuEventArgs<TValue> { Item = value })
            : Task.CompletedTask;
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        var vertical = Orientation == Orientation.Vertical;
        builder.OpenElement(0, "ul");
        builder.AddAttribute(1, "class", vertical ? "e-menu e-vertical" : "e-menu");
        builder.AddAttribute(2, "style", $"display:flex;flex-direction:{(vertical ? "column" : "row")};list-style:none;gap:1rem;padding:0;");
        builder.OpenComponent<CascadingValue<SfMenu<TValue>>>(3);
        builder.AddComponentParameter(4, "Value", this);
        builder.AddComponentParameter(5, "IsFixed", true);
        builder.AddComponentParameter(6, "ChildContent", ChildContent);
        builder.CloseComponent();
        builder.CloseElement();
    }
}

/// <summary>
/// A context menu of Items; the stand-in opens it from a small toggle next to where it is placed
/// (there is no right-click without script). Choosing an item raises ItemSelected and closes it.
/// </summary>
public class SfContextMenu<TValue> : ComponentBase, IMenuHost<TValue>, IDisposable
{
    private int version;

    [Parameter] public string Target { get; set; }
    [Parameter] public List<TValue> Items { get; set; }
    [Parameter] public RenderFragment ChildContent { get; set; }

    MenuEvents<TValue> IMenuHost<TValue>.Events { get; set; }

    /// <summary>Nothing to release; kept because the project calls it.</summary>
    public void Dispose()
    {
    }

    private async Task Select(TValue item)
    {
        version++;
        var events = ((IMenuHost<TValue>)this).Events;
        if (events != null)
        {
            await events.ItemSelected.InvokeAsync(new MenuEventArgs<TValue> { Item = item });
        }
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<CascadingValue<SfContextMenu<TValue>>>(0);
        builder.AddComponentParameter(1, "Value", this);
        builder.AddComponentParameter(2, "IsFixed", true);
        builder.AddComponentParameter(3, "ChildContent", ChildContent);
        builder.CloseComponent();
        if (Items == null || Items.Count == 0)
        {
            return;
        }
        builder.OpenElement(4, "details");
        builder.SetKey(version);
        builder.AddAttribute(5, "class", "e-contextmenu-wrapper");
        builder.AddAttribute(6, "data-target", Target);
        // A click in the menu is the menu's own: it does not reach the target's handlers.
        builder.AddEventStopPropagationAttribute(20, "onclick", true);
        builder.OpenElement(7, "summary");
        builder.AddAttribute(8, "title", "Menu");
        builder.AddContent(9, "⋮");
        builder.CloseElement();
        builder.OpenElement(10, "ul");
        builder.AddAttribute(11, "class", "e-contextmenu");
        foreach (var item in Items)
        {
            var menuItem = item as MenuItem;
            builder.OpenElement(12, "li");
            builder.OpenElement(13, "button");
            builder.AddAttribute(14, "type", "button");
            builder.AddAttribute(15, "class", "btn btn-link e-menu-item");
            builder.AddAttribute(16, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Select(item)));
            builder.OpenElement(17, "span");
            builder.AddAttribute(18, "class", menuItem?.IconCss);
            builder.CloseElement();
            builder.AddContent(19, menuItem?.Text ?? item?.ToString());
            builder.CloseElement();
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.CloseElement();
    }
}

/// <summary>Hands ItemSelected to the enclosing menu; renders nothing.</summary>
public class MenuEvents<TValue> : ComponentBase
{
    [CascadingParameter] private IMenuHost<TValue> Host { get; set; }

    [Parameter] public EventCallback<MenuEventArgs<TValue>> ItemSelected { get; set; }

    protected override void OnParametersSet()
    {
        if (Host != null)
        {
            Host.Events = this;
        }
    }
}

/// <summary>Holds MenuItem children (the enclosing item draws the list element).</summary>
public class MenuItems : ComponentBase
{
    [Parameter] public RenderFragment ChildContent { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder) => builder.AddContent(0, ChildContent);
}

/// <summary>
/// A menu entry: also used as a plain model in context-menu item lists. Inside SfMenu it renders
/// a link (Url) or button raising ItemSelected; with children it opens a nested list.
/// </summary>
public class MenuItem : ComponentBase
{
    [CascadingParameter] private IMenuItemHost Host { get; set; }

    [Parameter] public string Id { get; set; }
    [Parameter] public string Text { get; set; }
    [Parameter] public string IconCss { get; set; }
    [Parameter] public string Url { get; set; }
    [Parameter] public bool Separator { get; set; }
    [Parameter] public Dictionary<string, object> HtmlAttributes { get; set; }
    [Parameter] public RenderFragment ChildContent { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "li");
        builder.AddAttribute(1, "id", Id);
        builder.AddAttribute(2, "class", Separator ? "e-menu-item e-separator" : "e-menu-item");
        if (Separator)
        {
            builder.OpenElement(3, "hr");
            builder.CloseElement();
        }
        else if (ChildContent != null)
        {
            builder.OpenElement(4, "details");
            builder.OpenElement(5, "summary");
            AddLabel(builder, 6);
            builder.CloseElement();
            builder.OpenElement(7, "ul");
            builder.AddAttribute(8, "class", "e-ul");
            builder.AddAttribute(9, "style", "list-style:none;");
            builder.AddContent(10, ChildContent);
            builder.CloseElement();
            builder.CloseElement();
        }
        else
        {
            AddLabel(builder, 20);
        }
        builder.CloseElement();
    }

    private void AddLabel(RenderTreeBuilder builder, int sequence)
    {
        builder.OpenElement(sequence, Url != null ? "a" : "button");
        builder.AddAttribute(sequence + 1, "class", "e-menu-url btn btn-link");
        builder.AddMultipleAttributes(sequence + 2, HtmlAttributes);
        if (Url != null)
        {
            builder.AddAttribute(sequence + 3, "href", Url);
        }
        else
        {
            builder.AddAttribute(sequence + 4, "type", "button");
        }
        builder.AddAttribute(sequence + 5, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Host?.SelectAsync(this) ?? Task.CompletedTask));
        builder.OpenElement(sequence + 6, "span");
        builder.AddAttribute(sequence + 7, "class", IconCss);
        builder.CloseElement();
        builder.AddContent(sequence + 8, Text);
        builder.CloseElement();
    }
}
