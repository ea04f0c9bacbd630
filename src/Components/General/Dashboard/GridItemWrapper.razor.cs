/*
 * Holds the parameters of a dashboard grid item's wrapper: the grid item, a CSS class, a title and
 * child content.
 */
using Microsoft.AspNetCore.Components;
using Silver.Models.Dashboard.Grid;

namespace Silver.Blazor.Components.General.Dashboard;

public partial class GridItemWrapper : SilverSolutionComponentBase
{
    [Parameter] public GridBaseItem BaseItem { get; set; }
    [Parameter] public string CssClass { get; set; }
    [Parameter] public string Title { get; set; }
    [Parameter] public RenderFragment ChildContent { get; set; }
}
