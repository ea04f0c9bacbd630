/*
 * Renders a clickable KPI tile with an icon, a title, a value and a footer, and navigates to Link
 * when the tile is clicked. The name and description properties describe it to code that lists
 * embeddable components.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Silver.Blazor.ExtendedServices;

namespace Silver.Blazor.Components.ChartEmbeddedComponents;

public class KPIComponent : SilverSolutionComponentBase, IEmbbedableComponent
{
    public string ComponentName { get; } = "Kpi Component";
    public string ComponentDescription { get; } = "A Kpi Component to highlight the most important component";


    [Parameter] public string CssClass { get; set; }
    [Parameter] public string Title { get; set; }
    [Parameter] public string KpiValue { get; set; }
    [Parameter] public string FooterText { get; set; }
    [Parameter] public string Icon { get; set; } = "fas fa-info";
    [Parameter] public string Link { get; set; }
        
    [Inject] private NavigationManager navManager { get; set; } = null!;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        // A null CssClass concatenates as empty, leaving only the base class and a trailing space.
        builder.AddAttribute(1, "class", "kpi-component " + CssClass);
        // The click handler sits on the outermost div, so a click anywhere on the tile calls
        // Navigate.
        builder.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Navigate));

        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "kpi-container");
        builder.OpenElement(5, "div");
        builder.AddAttribute(6, "class", "kpi-icon");
        builder.OpenElement(7, "i");
        builder.AddAttribute(8, "class", Icon);
        builder.CloseElement();
        builder.CloseElement();
        // Adds a newline text node between the blocks, as whitespace in markup would.
        builder.AddMarkupContent(9, "\n");
        builder.OpenElement(10, "div");
        builder.AddAttribute(11, "class", "info");
        builder.OpenElement(12, "div");
        builder.AddAttribute(13, "class", "kpi-title");
        builder.AddContent(14, Title);
        builder.CloseElement();
        builder.AddMarkupContent(15, "\n");
        builder.OpenElement(16, "div");
        builder.AddAttribute(17, "class", "kpi-value");
        builder.AddContent(18, KpiValue);
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.AddMarkupContent(19, "\n");
        builder.OpenElement(20, "div");
        builder.AddAttribute(21, "class", "kpi-footer");
        builder.AddContent(22, FooterText);
        builder.CloseElement();

        builder.CloseElement();
    }

    /// <summary>
    /// Does nothing when Link is null. Otherwise it navigates without forcing a full page load and
    /// without replacing the current history entry.
    /// </summary>
    private async Task Navigate()
    {
        if (Link is not null)
        {
            navManager.NavigateTo(Link, false, false);
        }
    }
}
