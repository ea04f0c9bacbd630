using Microsoft.AspNetCore.Components;
using Silver.Models.Dashboard.Grid;
using Silver.Services;

namespace Silver.Blazor.Components.General.Dashboard;

public partial class GridLinkView : SilverSolutionComponentBase
{
    private string title;
    private string link;
    private string css;

    [Inject]
    private NavigationManager navManager { get; set; }

    [Inject]
    private IMethodEvaluator methodEvaluator { get; set; }

    [Inject]
    private IValueEvaluatorService valueEvalService { get; set; }

    [Parameter]
    public GridLinkItem GridLinkItem { get; set; }

    /// <summary>
    /// Title, link and class come from the item, resolved against the source method's result when
    /// there is one.
    /// </summary>
    protected override async Task OnParametersSetAsync()
    {
        Silver.Models.Actions.ReturnAction returnResult = null;
        if (GridLinkItem.SourceMethodAction != null)
        {
            // The method action is switched on before every run, so the shared item is changed in
            // place.
            GridLinkItem.SourceMethodAction.IsActive = true;
            returnResult = await methodEvaluator.RunMethodCaller<Silver.Models.Actions.ReturnAction>(GridLinkItem.SourceMethodAction, "Grid Link Item action");
        }
        // Each value is resolved against the method result; without one, the item's own values
        // are shown.
        title = valueEvalService.GetParameterValue(GridLinkItem.Title, returnResult);
        css = valueEvalService.GetParameterValue(GridLinkItem.Style.Class, returnResult);
        link = valueEvalService.GetParameterValue(GridLinkItem.NavigationUrl, returnResult);
    }
}
