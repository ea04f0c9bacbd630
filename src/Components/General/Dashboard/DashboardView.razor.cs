/*
 * Renders a grid dashboard. The layout's column and row templates and its gaps become inline CSS
 * on one container div. Each layout item is placed in its own ErrorBoundary, so a failing panel
 * shows its error in place while the others keep rendering. OnParametersSet caches the templates
 * from the current Dashboard and BuildRenderTree reads them back, so the two must stay in step.
 * RenderPanel picks the view component for each item by its runtime type.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Silver.Models.Dashboard.Grid;
using Silver.Services;

namespace Silver.Blazor.Components.General.Dashboard;

public class DashboardView : SilverSolutionComponentBase
{
    [Inject] private INavigationService navService { get; set; } = null!;
    [Inject] private NavigationManager navManager { get; set; } = null!;


    [Parameter] public GridLayoutModel Dashboard { get; set; }

    private string columnsTemplate;
    private string rowsTemplate;
    private string mediaQuery;

    /// <summary>
    /// Template strings are only refreshed when Dashboard is set. With a null Dashboard the old
    /// values stay, but BuildRenderTree then renders nothing, so they are not used.
    /// </summary>
    protected override void OnParametersSet()
    {
        if (Dashboard != null)
        {
            columnsTemplate = Dashboard.GetColumnGridTemplate();
            rowsTemplate = Dashboard.GetRowGridTemplate();
            mediaQuery = $"max-width:{Dashboard.Columns}px";
        }
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (Dashboard == null)
        {
            return;
        }

        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "grid-layout-container");
        builder.AddAttribute(2, "style",
            $"grid-template-columns:{columnsTemplate};\ngrid-template-rows:{rowsTemplate};\nrow-gap:{Dashboard.RowGaps.GetStyleValueString()};\ncolumn-gap:{Dashboard.ColumnsGap.GetStyleValueString()};");
        // Cast throws InvalidCastException if any layout item is not a GridBaseItem, so
        // LayoutItems must hold only such items.
        foreach (var panel in Dashboard.LayoutItems.Cast<GridBaseItem>())
        {
            // Sequence numbers 3 and 4 repeat for every panel. The key matches each boundary to
            // its panel, so a caught error does not pass to the panel in the same place on
            // another dashboard.
            builder.OpenComponent<ErrorBoundary>(3);
            builder.SetKey(panel);
            builder.AddAttribute(4, "ChildContent", (RenderFragment)(panelBuilder => RenderPanel(panelBuilder, panel)));
            // The error shows in the panel's own place on the grid.
            builder.AddAttribute(21, "ErrorContent", (RenderFragment<Exception>)(exception => errorBuilder =>
            {
                errorBuilder.OpenComponent<GridItemWrapper>(0);
                errorBuilder.AddComponentParameter(1, "BaseItem", panel);
                // AddMarkupContent inserts its text as raw HTML, so the exception message is
                // HTML-encoded first; a message such as "a<b" is then shown as text instead of
                // being parsed as a tag.
                errorBuilder.AddComponentParameter(2, "ChildContent", (RenderFragment)(b => b.AddMarkupContent(0, $"<div class=\"text-danger\">{System.Net.WebUtility.HtmlEncode(exception.Message)}</div>")));
                errorBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }
        builder.CloseElement();
    }

    /// <summary>
    /// The first case that matches the panel's runtime type wins, and a panel of any other type
    /// gets no content inside its boundary. Each case uses its own sequence numbers, so when a
    /// panel's type changes the renderer replaces the component instead of trying to reuse it.
    /// </summary>
    private static void RenderPanel(RenderTreeBuilder builder, GridBaseItem panel)
    {
        switch (panel)
        {
            case GridTextItem textItem:
                builder.OpenComponent<GridTextView>(5);
                builder.AddComponentParameter(6, "GridTextItem", textItem);
                builder.CloseComponent();
                break;
            case GridBusinessEntityList listItem:
                builder.OpenComponent<GridBusinessEntityListView>(7);
                builder.AddComponentParameter(8, "GridBusinessEntityList", listItem);
                builder.CloseComponent();
                break;
            case GridUserDashboardBusinessEntityItem entityItem:
                builder.OpenComponent<DashboardBusinessEntityView>(9);
                builder.AddComponentParameter(10, "GridBusinessEntityItem", entityItem);
                builder.CloseComponent();
                break;
            case GridChartItem chartItem:
                builder.OpenComponent<GridChartView>(11);
                builder.AddComponentParameter(12, "GridChartItem", chartItem);
                builder.CloseComponent();
                break;
            case GridAccumulationChartItem accumulationChartItem:
                builder.OpenComponent<GridAccumulationChartView>(13);
                // Panels on the dashboard show accumulation and advanced charts with PreviewMode
                // set to true.
                builder.AddComponentParameter(14, "PreviewMode", true);
                builder.AddComponentParameter(15, "GridAccumulationChartItem", accumulationChartItem);
                builder.CloseComponent();
                break;
            case GridAdvanceChartItem advanceChartItem:
                builder.OpenComponent<AdvancedChartView>(16);
                builder.AddComponentParameter(17, "AChart", advanceChartItem);
                builder.AddComponentParameter(18, "PreviewMode", true);
                builder.CloseComponent();
                break;
            case GridEmbeddedItem embeddedItem:
                builder.OpenComponent<GridEmbbededView>(19);
                builder.AddComponentParameter(20, "GridEmbbededItem", embeddedItem);
                builder.CloseComponent();
                break;
        }
    }
}
