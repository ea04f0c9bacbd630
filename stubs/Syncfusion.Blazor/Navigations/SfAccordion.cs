// Stand-in for the Syncfusion.Blazor package, written from the project's calls.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace Syncfusion.Blazor.Navigations;

/// <summary>An accordion: its items open and close when their header is clicked.</summary>
public class SfAccordion : ComponentBase
{
    [Parameter] public RenderFragment ChildContent { get; set; }

    internal AccordionEvents Events { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "e-accordion");
        builder.OpenComponent<CascadingValue<SfAccordion>>(2);
        builder.AddComponentParameter(3, "Value", this);
        builder.AddComponentParameter(4, "IsFixed", true);
        builder.AddComponentParameter(5, "ChildContent", ChildContent);
        builder.CloseComponent();
        builder.CloseElement();
    }
}

/// <summary>Hands its callbacks to the enclosing SfAccordion; renders nothing.</summary>
public class AccordionEvents : ComponentBase
{
    [CascadingParameter] private SfAccordion Accordion { get; set; }

    [Parameter] public EventCallback<ExpandedEventArgs> Expanded { get; set; }
    [Parameter] public EventCallback<CollapsedEventArgs> Collapsed { get; set; }

    protected override void OnParametersSet()
    {
        if (Accordion != null)
        {
            Accordion.Events = this;
        }
    }
}

/// <summary>Holds the items of an accordion.</summary>
public class AccordionItems : ComponentBase
{
    [Parameter] public RenderFragment ChildContent { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder) => builder.AddContent(0, ChildContent);
}

/// <summary>A header that toggles its content; a new Expanded value from the parent sets the state.</summary>
public class AccordionItem : ComponentBase
{
    private bool open;
    private bool? lastExpanded;

    [CascadingParameter] private SfAccordion Accordion { get; set; }

    [Parameter] public string Id { get; set; }
    [Parameter] public bool Expanded { get; set; }
    [Parameter] public RenderFragment HeaderTemplate { get; set; }
    [Parameter] public RenderFragment ContentTemplate { get; set; }

    protected override void OnParametersSet()
    {
        if (lastExpanded != Expanded)
        {
            open = Expanded;
            lastExpanded = Expanded;
        }
    }

    private async Task Toggle()
    {
        // No Expanding or Collapsing event runs before the change, so a handler cannot cancel it
        // as it can with Syncfusion.
        open = !open;
        var events = Accordion?.Events;
        if (events == null)
        {
            return;
        }
        if (open)
        {
            await events.Expanded.InvokeAsync(new ExpandedEventArgs { Item = this });
        }
        else
        {
            await events.Collapsed.InvokeAsync(new CollapsedEventArgs { Item = this });
        }
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "id", Id);
        builder.AddAttribute(2, "class", open ? "e-acrdn-item e-expand-state" : "e-acrdn-item");
        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "e-acrdn-header");
        builder.AddAttribute(5, "role", "button");
        builder.AddAttribute(6, "aria-expanded", open ? "true" : "false");
        builder.AddAttribute(7, "style", "cursor:pointer;");
        builder.AddAttribute(8, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Toggle));
        builder.AddContent(9, HeaderTemplate);
        builder.CloseElement();
        if (open)
        {
            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "e-acrdn-panel");
            builder.AddContent(12, ContentTemplate);
            builder.CloseElement();
        }
        builder.CloseElement();
    }
}
