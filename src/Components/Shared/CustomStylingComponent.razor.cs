/*
 * Renders the current solution's compiled stylesheet inline, as raw markup in a style element.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Silver.Services;

namespace Silver.Blazor.Components.Shared;

/// <summary>
/// Adds the current solution's own stylesheet to the page head.
/// </summary>
public class CustomStylingComponent : SilverSolutionComponentBase
{
    [Inject]
    private ICssService cssService { get; set; }
    [Inject]
    private ISolutionService solutionService { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // The cascaded solution wins; the solution service is asked only when none is cascaded.
        var solution = Solution ?? solutionService.GetCurrentSolution();
        var css = solution == null ? null : cssService.GetCssContent(solution);
        // No solution, or null or empty CSS, renders nothing at all.
        if (string.IsNullOrEmpty(css)) return;
        builder.OpenElement(0, "style");
        builder.AddMarkupContent(1, css);
        builder.CloseElement();
    }
}
