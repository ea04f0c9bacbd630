/*
 * Resolves a grid text item's title, text and CSS class for display. When an edit state cascades
 * in, each value first gets business-entity attribute substitution from the entity's data. If the
 * item has a selected method, that method then runs, with a context wrapping the entity data when
 * there is an edit state. Its result is substituted into the already-resolved values. isLoading is
 * set and a render requested before this work, and cleared with a second render after it.
 */
using Microsoft.AspNetCore.Components;
using Silver.Blazor.ExtendedServices;
using Silver.Models.Dashboard.Grid;
using Silver.Services;

namespace Silver.Blazor.Components.General.Dashboard;

public partial class GridTextView : SilverSolutionComponentBase
{
    [CascadingParameter(Name = "SbeEditState")]
    public SbeEditState SbeEditState { get; set; }

    [Parameter]
    public GridTextItem GridTextItem { get; set; }

    [Inject]
    private IMethodEvaluator methodEvaluator { get; set; }

    [Inject]
    private IValueEvaluatorService valueEvalService { get; set; }

    private bool isLoading;

    private string title;
    private string textValue;
    private string css;

    protected override async Task OnParametersSetAsync()
    {
        isLoading = true;
        // Renders once with isLoading set, before any evaluation starts.
        await InvokeAsync(StateHasChanged);

        // The work runs on the thread pool, so the final render has to go back through
        // InvokeAsync.
        await Task.Run(async () =>
        {
            title = GetParameterValue(GridTextItem.Title);
            css = GetParameterValue(GridTextItem.Style.Class);
            textValue = GetParameterValue(GridTextItem.TextValue);

            if (GridTextItem.IsMethodSelected())
            {
                GridTextItem.SourceMethodAction.IsActive = true;
                Silver.Models.Actions.ReturnAction returnResult;
                if (SbeEditState != null)
                {
                    var wrapper = new Silver.Services.BusinessEntityMethodEvaluatorContext(SbeEditState.Sbe.Data);
                    returnResult = await methodEvaluator.RunMethodCaller<Silver.Models.Actions.ReturnAction>(wrapper, GridTextItem.SourceMethodAction, "Grid Embbeded Item");
                }
                else
                {
                    returnResult = await methodEvaluator.RunMethodCaller<Silver.Models.Actions.ReturnAction>(GridTextItem.SourceMethodAction, "Grid Embbeded Item");
                }

                // A null result keeps the values resolved from the entity attributes.
                if (returnResult != null)
                {
                    title = valueEvalService.GetParameterValue(title, returnResult);
                    textValue = valueEvalService.GetParameterValue(textValue, returnResult);
                    css = valueEvalService.GetParameterValue(css, returnResult);
                }
            }

            isLoading = false;
            await InvokeAsync(StateHasChanged);
        });
    }

    /// <summary>
    /// Without an edit state, the value is returned as given.
    /// </summary>
    string GetParameterValue(string value)
    {
        var result = value;
        if (SbeEditState != null)
        {
            result = valueEvalService.GetParameterValue(
               new Silver.Models.SilverModels.SilverParameter { Value = result, ParameterType = Silver.Models.SilverModels.SilverParameterType.BusinessEntityAttribute },
               SbeEditState.Sbe.Data);
        }
        return result;
    }
}
