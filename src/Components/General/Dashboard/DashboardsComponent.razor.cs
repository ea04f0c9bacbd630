/*
 * Lists the solution's dashboard layouts that are allowed to show and renders the selected one in
 * DashboardView. When more than one layout is visible, a row of buttons lets the user switch
 * between them. OnInitializedAsync builds the list once on a background task. It decides each
 * layout's visibility from its Visible string and, when needed, from a visibility method, then
 * selects the first visible layout.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Silver.Models.Dashboard.Grid;
using Silver.Services;

using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Silver.Blazor.Components.General.Dashboard;

public class DashboardsComponent : SilverSolutionComponentBase
{
    [Inject]
    private IMethodEvaluator methodEvaluator { get; set; } = null;
    [Inject]
    private ISolutionService solutionService { get; set; } = null;

    //Local
    List<GridLayoutModel> Dashboards;
    GridLayoutModel SelectedDashboard;
    bool isLoading;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (!isLoading && Solution != null)
        {
            if (Dashboards.Count > 1)
            {
                builder.OpenElement(0, "div");
                builder.AddAttribute(1, "class", "dashboards-header d-flex");
                foreach (var dashboard in Dashboards)
                {
                    builder.OpenElement(2, "button");
                    // The click only changes SelectedDashboard. The EventCallback then re-renders
                    // the component, which passes the new layout to DashboardView.
                    builder.AddAttribute(3, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SelectedDashboard = dashboard));
                    // The selected layout's button is filled and the others are outlined.
                    builder.AddAttribute(4, "class", "btn " + (dashboard == SelectedDashboard ? "btn-secondary" : "btn-outline-secondary"));
                    builder.AddContent(5, dashboard.LayoutName);
                    builder.CloseElement();
                }
                builder.CloseElement();
            }
            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "dashboardContainer");
            // When no layout is visible, the container renders empty.
            if (SelectedDashboard != null)
            {
                builder.OpenComponent<DashboardView>(8);
                builder.AddComponentParameter(9, "Dashboard", SelectedDashboard);
                builder.CloseComponent();
            }
            builder.CloseElement();
        }
        builder.OpenComponent<SilverLoading>(10);
        builder.AddComponentParameter(11, "Message", "Loading Dashboards...");
        builder.AddComponentParameter(12, "Loading", isLoading);
        builder.AddComponentParameter(13, "Delay", 0);
        builder.CloseComponent();
    }

    protected override async Task OnInitializedAsync()
    {
        isLoading = true;
        await InvokeAsync(StateHasChanged);
        await Task.Run(async () =>
        {
            Dashboards = new();

            var configuratrations = solutionService.GetSolutionConfigurations(Solution);

            foreach (var dashboard in configuratrations.UserDashboardLayouts)
            {
                // "false" always hides a layout, whatever its method says.
                if (dashboard.Visible == "false")
                    continue;
                // "true" with no active visibility method shows the layout directly. Every other
                // case, such as "true" with an active method or any other Visible value, is
                // decided by the method below.
                if ((dashboard.VisibleMethodAction == null || !dashboard.VisibleMethodAction.IsActive) && dashboard.Visible == "true")
                {
                    Dashboards.Add(dashboard);
                    continue;
                }
                var dashboardIsVisible = await methodEvaluator.RunMethodCaller<bool>(dashboard.VisibleMethodAction, dashboard.LayoutName + " Dashboard");
                if (dashboardIsVisible)
                    Dashboards.Add(dashboard);
            }
           
            // This is null when no layout is visible.
            SelectedDashboard = Dashboards.FirstOrDefault();

            isLoading = false;
            await InvokeAsync(StateHasChanged);
        });
    }
}
