/*
 * Shows a business entity form for a dashboard grid item, with a loading overlay while it loads.
 * OnParametersSetAsync runs the item's source method on a background task and locates the returned
 * entity. It then obtains a controller and an SBE for that entity, resolves a card template and
 * builds an SbeEditState. Rendering cascades that state and its controller to BeViewForm. The
 * title and CSS class start from the item's settings and are evaluated against the method result
 * when there is one.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Silver.BusinessControllers;
using Silver.Models;
using Silver.Models.Actions;
using Silver.Models.Dashboard.Grid;
using Silver.Services;

using System.Threading.Tasks;
using System.Linq;

using Silver.Models.Template;
using Silver.Blazor.ExtendedServices;
using Silver.BusinessEntities;
using System;

namespace Silver.Blazor.Components.General.Dashboard;

public class DashboardBusinessEntityView : SilverSolutionComponentBase
{
    [Inject]
    private IValueEvaluatorService valueEvalService { get; set; } = null;
    [Inject]
    private ISolutionService solutionService { get; set; } = null;
    [Inject]
    private IServiceProvider serviceProvider { get; set; } = null;
    [Inject]
    private IControllerService controllerService { get; set; } = null;
    [Inject]
    private IMethodEvaluator methodEvaluator { get; set; } = null;


    [Parameter]
    public GridUserDashboardBusinessEntityItem GridBusinessEntityItem { get; set; }

    //Local
    bool isLoading;
    string title;
    string css;
    /// <summary>
    /// Null until a load builds it, and the form renders only when it is set. It is not cleared
    /// when a new load starts, so a state from an earlier load stays in place if a later load
    /// builds none.
    /// </summary>
    SbeEditState SbeEditState;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<GridItemWrapper>(0);
        builder.AddComponentParameter(1, "BaseItem", GridBusinessEntityItem);
        builder.AddComponentParameter(2, "CssClass", css);
        builder.AddComponentParameter(3, "Title", title);
        builder.AddAttribute(4, "ChildContent", (RenderFragment)(content =>
        {
            if (!isLoading && SbeEditState != null)
            {
                // Both cascading values are named, so descendants must ask for them as
                // "SbeEditState" and "SilverBc".
                content.OpenComponent<CascadingValue<SbeEditState>>(5);
                content.AddComponentParameter(6, "Value", SbeEditState);
                content.AddComponentParameter(7, "Name", "SbeEditState");
                content.AddAttribute(8, "ChildContent", (RenderFragment)(stateContent =>
                {
                    stateContent.OpenComponent<CascadingValue<SilverBusinessController>>(9);
                    stateContent.AddComponentParameter(10, "Value", SbeEditState.SilverBc);
                    stateContent.AddComponentParameter(11, "Name", "SilverBc");
                    stateContent.AddAttribute(12, "ChildContent", (RenderFragment)(controllerContent =>
                    {
                        controllerContent.OpenComponent<Silver.Blazor.Components.BusinessEntity.BeViewComponents.Form.BeViewForm>(13);
                        controllerContent.CloseComponent();
                    }));
                    stateContent.CloseComponent();
                }));
                content.CloseComponent();
            }
            content.OpenComponent<SilverLoading>(14);
            content.AddComponentParameter(15, "Loading", isLoading);
            content.AddComponentParameter(16, "Message", "Loading...");
            content.AddComponentParameter(17, "Delay", 0);
            content.AddComponentParameter(18, "Position", SilverLoading.LoadingPosition.Container);
            content.CloseComponent();
        }));
        builder.CloseComponent();
    }

    protected override async Task OnParametersSetAsync()
    {
        // Shows the overlay before the background work starts.
        isLoading = true;
        await InvokeAsync(StateHasChanged);
        await Task.Run(async () =>
        {
            // Taken from the item again on every load, so evaluation always starts from the
            // configured strings and never from an earlier load's evaluated text.
            title = GridBusinessEntityItem.Title;
            css = GridBusinessEntityItem.Style.Class;

            if (GridBusinessEntityItem.IsMethodSelected())
            {
                GridBusinessEntityItem.SourceMethodAction.IsActive = true;
                ReturnAction returnResult = await methodEvaluator.RunMethodCaller<ReturnAction>(GridBusinessEntityItem.SourceMethodAction, "Grid BusinessEntity Item Action");
                // If the method returns null, or no method is selected, no form is shown once
                // loading ends.
                if (returnResult != null)
                {
                    title = valueEvalService.GetParameterValue(title, returnResult);
                    css = valueEvalService.GetParameterValue(css, returnResult);
                    // This chain assumes that a return parameter exists for Source, that a result
                    // exists with that parameter's Name, and that its variable is an
                    // IBusinessEntity. If either lookup misses, the next member access throws.
                    var businessEntitySourceId = GridBusinessEntityItem.SourceMethodAction.ReturnParameters.FirstOrDefault(x => x.ID == GridBusinessEntityItem.Source);
                    var beActionVar = returnResult.ReturnResults.FirstOrDefault(x => x.Name == businessEntitySourceId.Name);
                    var be = beActionVar.Variable as IBusinessEntity;

                    SilverBusinessController sbc = controllerService.GetController(be);
                    SilverBusinessEntity sbe = await controllerService.GetNewSbe(sbc, be);
                    SolutionConfigurations solutionConfiguration = solutionService.GetSolutionConfigurations(Solution);
                    BeCard card;
                    // An explicit TemplateID on the item takes precedence over the entity's
                    // configured CardTemplate. Both are matched against the card's ControlId as a
                    // string, and card is null when nothing matches.
                    if (GridBusinessEntityItem.TemplateID != null)
                        card = solutionConfiguration.BusinessEntityCards.FirstOrDefault(x => x.ControlId.ToString() == GridBusinessEntityItem.TemplateID);
                    else
                        card = solutionConfiguration.BusinessEntityCards.FirstOrDefault(x => x.ControlId.ToString() == sbe.Data.Configuration.CardTemplate);
                    SbeEditState = new SbeEditState(Solution, sbc, sbe, card, serviceProvider);
                }

            }
        });
        // Set after the background work completes, whether or not a form was built.
        isLoading = false;
        await InvokeAsync(StateHasChanged);
    }

}
