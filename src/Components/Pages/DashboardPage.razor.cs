/*
 * Serves /dashboard: it loads the current solution when initialized, then cascades it to
 * DashboardsComponent under the name "Solution".
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Silver.Application;
using Silver.Blazor.Components.General.Dashboard;

namespace Silver.Blazor.Components.Pages;

/// <summary>
/// Base Dashboard Page Blazor Server Component
/// </summary>
[Route("/dashboard")]
public class DashboardPage : SilverSolutionComponentBase
{
    #region properties

    [Inject] private Services.ISolutionService solutionService { get; set; }
    #endregion
    #region methods
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // The cascade is named, so descendants receive it only through a cascading parameter
        // declared with the same name, "Solution".
        builder.OpenComponent<CascadingValue<SilverSolution>>(0);
        builder.AddComponentParameter(1, "Value", this.Solution);
        builder.AddComponentParameter(2, "Name", "Solution");
        builder.AddComponentParameter(3, "ChildContent", (RenderFragment)(childBuilder =>
        {
            childBuilder.OpenComponent<DashboardsComponent>(4);
            childBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }

    protected override void OnInitialized()
    {
        // This runs once at initialization, so the cascaded solution is not reloaded when the
        // parameters change later.
        this.Solution = this.solutionService.GetCurrentSolution(null);
    }
    #endregion

}
