/*
 * Shows a business entity list table as a dashboard panel. On each parameter set, the title and
 * CSS class start from the item's raw values. When a source method is selected and returns a
 * result, they are evaluated against that result. The list's controller is then looked up by
 * controller name and list name, and the rendered table reaches it through a cascading value named
 * SilverBC.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Silver.Blazor.Components.BusinessController.Tables;
using Silver.Blazor.Models;
using Silver.BusinessControllers;
using Silver.Models.Dashboard.Grid;
using Silver.Services;

namespace Silver.Blazor.Components.General.Dashboard;

public class GridBusinessEntityListView : SilverSolutionComponentBase
{
    [Inject] private IControllerService controllerService { get; set; } = null!;
    [Inject] private IMethodEvaluator methodEvaluator { get; set; } = null!;
    [Inject] private IValueEvaluatorService valueEvalService { get; set; } = null!;

    [Parameter] public GridBusinessEntityList GridBusinessEntityList { get; set; } = null!;

    private string? title;
    private string? textValue;
    private string? css;
    private SilverBusinessController SBC;

    protected override async Task OnParametersSetAsync()
    {
        title = GridBusinessEntityList.Title;
        css = GridBusinessEntityList.Style.Class;
        if (GridBusinessEntityList.IsMethodSelected())
        {
            GridBusinessEntityList.SourceMethodAction.IsActive = true;
            var returnResult = await methodEvaluator.RunMethodCaller<Silver.Models.Actions.ReturnAction>(GridBusinessEntityList.SourceMethodAction, "Grid Text Item action");
            // If the method returns null, title and css keep the raw, unevaluated values from the
            // item.
            if (returnResult != null)
            {
                title = valueEvalService.GetParameterValue(title, returnResult);
                css = valueEvalService.GetParameterValue(css, returnResult);
            }
        }

        // The controller is fetched again on every parameter set, even when no method runs.
        SBC = controllerService.GetController(GridBusinessEntityList.ControllerName, GridBusinessEntityList.BusinessEntityListName);
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<GridItemWrapper>(0);
        builder.AddComponentParameter(1, "BaseItem", GridBusinessEntityList);
        builder.AddComponentParameter(2, "CssClass", css);
        builder.AddComponentParameter(3, "Title", title);
        builder.AddAttribute(4, "ChildContent", (RenderFragment)(wrapperBuilder =>
        {
            wrapperBuilder.OpenComponent<CascadingValue<SilverBusinessController>>(5);
            wrapperBuilder.AddComponentParameter(6, "Name", "SilverBC");
            wrapperBuilder.AddComponentParameter(7, "Value", SBC);
            wrapperBuilder.AddAttribute(8, "ChildContent", (RenderFragment)(tableBuilder =>
            {
                // SbelTable is given only its selection mode here; the controller reaches it
                // through the enclosing cascading value.
                tableBuilder.OpenComponent<SbelTable>(9);
                tableBuilder.AddComponentParameter(10, "TableSelectionMode", TableSelectionMode.Inline);
                tableBuilder.CloseComponent();
            }));
            wrapperBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }
}
