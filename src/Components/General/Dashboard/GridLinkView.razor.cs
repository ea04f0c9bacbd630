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
    /// Fields stay null until a method result arrives, so without a source method the link and
    /// title render empty.
    /// </summary>
    protected override async Task OnParametersSetAsync()
    {
        if (GridLinkItem.SourceMethodAction != null)
        {
            // The method action is switched on before every run, so the shared item is changed in
            // place.
            GridLinkItem.SourceMethodAction.IsActive = true;
            var returnResult = await methodEvaluator.RunMethodCaller<Silver.Models.Actions.ReturnAction>(GridLinkItem.SourceMethodAction, "Grid Link Item action");
            if (returnResult != null)
            {
                // Each value is resolved against the method result; a null result leaves the
                // earlier values in place.
                title = valueEvalService.GetParameterValue(GridLinkItem.Title, returnResult);
                css = valueEvalService.GetParameterValue(GridLinkItem.Style.Class, returnResult);
                link = valueEvalService.GetParameterValue(GridLinkItem.NavigationUrl, returnResult);
            }
        }
    }
}
