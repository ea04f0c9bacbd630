/*
 * A routed Blazor page that loads one business entity by controller name and id, or starts a new
 * one when the id is "new", and shows it through BEView. OnInitialized captures the current
 * solution and subscribes to action-service refreshes. OnParametersSetAsync checks the route
 * values and calls LoadSbe, which resolves the controller, fetches or creates the entity, checks
 * create or retrieve permission and wraps the result in an SbeEditState. That state, the solution
 * and a refresh id reach BEView as cascading values, and the state's loading and refresh events
 * call back into the page. Event handlers are detached whenever the state is replaced and when the
 * page is disposed.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.WebUtilities;
using Silver.Application;
using Silver.BusinessControllers;
using Silver.BusinessEntities;
using Silver.Core;
using Silver.Models;
using Silver.Models.Actions;
using Silver.Models.Template;
using Silver.Services;
using Silver.Blazor.Components.Shared;
using Silver.Blazor.Components.General;
using Silver.Blazor.Components.BusinessEntity.BeViewComponents;
using Silver.Blazor.ExtendedServices;
using Silver.Blazor.BlazorExtensions;
using Microsoft.JSInterop;

namespace Silver.Blazor.Components.Pages;

/// <summary>
/// Both routes bind to the same parameters, and Id stays a string so the literal "new" can select
/// creation.
/// </summary>
[Route("/{ControllerName}/{Id}")]
[Route("/v2/{ControllerName}/{Id}")]
[Layout(typeof(SilverMainLayout))]
public class BusinessEntityPage : SilverSolutionComponentBase, IDisposable
{
    [Parameter] public string ControllerName { get; set; } = null!;
    [Parameter] public string? Id { get; set; }

    [Inject] InteractiveAuthorizationOperations AuthorizationOperations { get; set; }
    [Inject] IServiceProvider serviceProvider { get; set; } = null!;
    [Inject] IMethodEvaluator methodEvaluator { get; set; } = null!;
    [Inject] ISolutionService solutionService { get; set; } = null!;
    [Inject] IActionService actionService { get; set; } = null!;
    [Inject] IAppState appState { get; set; } = null!;
    [Inject] NavigationManager navManager { get; set; } = null!;
    [Inject] IControllerService controllerService { get; set; } = null!;


    public SilverSolution Solution { get; set; } = null!;
    public Errors errors { get; set; } = null!;
    public SbeEditState? SbeEditState { get; set; }
    /// <summary>
    /// Cascaded under the name "RefreshID"; a fresh Guid on each action-service refresh gives
    /// descendants that take it a changed value to react to.
    /// </summary>
    private Guid RefreshId = Guid.Empty;
    /// <summary>
    /// Starts true so the loading overlay shows on the first render, before any parameters are
    /// processed.
    /// </summary>
    private bool IsLoading = true;
    private string? LoadingMessage;


    /// <summary>
    /// Errors render first and the loading overlay last, so the overlay sits over the content.
    /// BEView is rendered only while both the edit state and the solution exist, nested inside
    /// three cascading values. The sequence numbers are fixed literals, which lets the renderer
    /// match elements across renders.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<ErrorsComponent>(0);
        builder.AddComponentParameter(1, "Errors", errors);
        builder.CloseComponent();

        if (SbeEditState != null && Solution != null)
        {
            builder.OpenComponent<CascadingValue<SilverSolution>>(2);
            builder.AddComponentParameter(3, "Name", "Solution");
            builder.AddComponentParameter(4, "Value", Solution);
            builder.AddComponentParameter(5, "ChildContent", (RenderFragment)(solutionBuilder =>
            {
                solutionBuilder.OpenComponent<CascadingValue<SbeEditState>>(6);
                solutionBuilder.AddComponentParameter(7, "Value", SbeEditState);
                solutionBuilder.AddComponentParameter(8, "Name", "SbeEditState");
                solutionBuilder.AddComponentParameter(9, "ChildContent", (RenderFragment)(stateBuilder =>
                {
                    stateBuilder.OpenComponent<CascadingValue<Guid>>(10);
                    stateBuilder.AddComponentParameter(11, "Value", RefreshId);
                    stateBuilder.AddComponentParameter(12, "Name", "RefreshID");
                    stateBuilder.AddComponentParameter(13, "ChildContent", (RenderFragment)(refreshBuilder =>
                    {
                        refreshBuilder.OpenElement(14, "div");
                        refreshBuilder.AddAttribute(15, "class", "business-entity-grid-container");
                        refreshBuilder.OpenComponent<BEView>(16);
                        // The parameter name is given as a string, so it has to match the name
                        // BEView declares; Blazor throws on an unknown parameter name.
                        refreshBuilder.AddComponentParameter(17, "OnCompelete", EventCallback.Factory.Create<string>(this, OnEditFinish));
                        refreshBuilder.CloseComponent();
                        refreshBuilder.CloseElement();
                    }));
                    stateBuilder.CloseComponent();
                }));
                solutionBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        builder.OpenComponent<SilverLoading>(18);
        builder.AddComponentParameter(19, "Loading", IsLoading);
        builder.AddComponentParameter(20, "Message", LoadingMessage);
        builder.CloseComponent();
    }

    /// <summary>
    /// Runs on every route change, so errors are rebuilt each time, and the overlay is switched
    /// back on when a previous load already turned it off.
    /// </summary>
    protected override async Task OnParametersSetAsync()
    {
        LoadingMessage = $"Loading {ControllerName}";
        errors = new Errors();

        if (!IsLoading)
        {
            IsLoading = true;
            await InvokeAsync(StateHasChanged);
        }

        // Both checks run, so a blank controller and a blank id each add their own message before
        // the early return.
        if (ControllerName == null || ControllerName.Trim() == "")
            errors.Add(new Error("Controller name is not valid."));
        if (string.IsNullOrWhiteSpace(Id))
            errors.Add(new Error("Invalid Id."));

        if (errors.Count > 0)
        {
            IsLoading = false;
            await InvokeAsync(StateHasChanged);
            return;
        }

        // LoadSbe can return early without clearing IsLoading, so the flag is reset here in every
        // case.
        await LoadSbe();

        IsLoading = false;
        await InvokeAsync(StateHasChanged);
    }

    /// <summary>
    /// Runs once before the first OnParametersSetAsync, so Solution is set before LoadSbe passes it
    /// on.
    /// </summary>
    protected override void OnInitialized()
    {
        Solution = controllerService.GetCurrentSolution();
        actionService.OnRefreshRequest += ActionServiceRefreshRequested;
    }

    /// <summary>
    /// Detaches and disposes any previous edit state, then renders with it null so BEView is
    /// removed while the new entity loads. Every early return leaves SbeEditState null, so only
    /// errors and the overlay remain on screen.
    /// </summary>
    private async Task LoadSbe()
    {
        IsLoading = true;
        if (SbeEditState != null)
        {
            SbeEditState.OnLoading -= OnLoadingSbe;
            SbeEditState.OnRefreshRequest -= RefreshRequested;
            SbeEditState.Dispose();
        }

        SbeEditState = null;
        await InvokeAsync(StateHasChanged);

        var silverBc = controllerService.GetController(ControllerName);

        if (silverBc == null)
        {
            errors.Add(new Error($"Invalid Id."));
            return;
        }

        SilverBusinessEntity? sbe = null;
        BeCard? cardTemplate = null;

        // The configured template is a string compared with each card's ControlId in string form;
        // when nothing matches, cardTemplate stays null.
        if (silverBc.MainBusinessEntity.Data.Configuration.CardTemplate != null)
        {
            var cardTemplates = solutionService.GetSolutionConfigurations(Solution);
            cardTemplate = cardTemplates.BusinessEntityCards.FirstOrDefault(x => x.ControlId.ToString() == silverBc.MainBusinessEntity.Data.Configuration.CardTemplate);
        }

        // The comparison ignores case, so both "new" and "NEW" create a new entity.
        if (string.Equals(Id, "new", StringComparison.OrdinalIgnoreCase))
        {
            var sbeResult = await AuthorizationOperations.RunAsync(() => controllerService.GetNewSbe(silverBc));
            // When the call does not succeed, the method returns without adding an error of its
            // own.
            if (!sbeResult.Succeeded)
                return;
            sbe = sbeResult.Value;

            var result = await methodEvaluator.EvaluateCreate(silverBc, sbe.Data);
            if (!result)
            {
                errors.Add(new Error("Insufficient permissions!"));
                return;
            }
        }
        else
        {
            var sbeResult = await AuthorizationOperations.RunAsync(() => controllerService.GetSbeAsync(ControllerName, Id!));
            if (!sbeResult.Succeeded)
                return;
            sbe = sbeResult.Value;

            var result = await methodEvaluator.EvaluateRetrieve(silverBc, sbe.Data);
            if (!result)
            {
                errors.Add(new Error("Insufficient permissions!"));
                return;
            }
        }

        if (sbe == null)
        {
            errors.Add(new Error($"{ControllerName} with id {Id} not found!"));
            if (silverBc.Errors.Count > 0)
            {
                errors.AddRange(silverBc.Errors);
            }

            IsLoading = false;
            return;
        }

        // A not-found entity carries its own errors, which are shown in place of a generic
        // message.
        if (sbe.NotFound)
        {
            errors.AddRange(sbe.Errors);
            IsLoading = false;
            return;
        }

        // The page subscribes to the new state so its loading messages and refresh requests reach
        // this component.
        SbeEditState = new SbeEditState(Solution, silverBc!, sbe, cardTemplate, serviceProvider);
        SbeEditState.OnLoading += OnLoadingSbe;
        SbeEditState.OnRefreshRequest += RefreshRequested;
        IsLoading = false;
        SbeEditState.SbeChanged = false;

        if (SbeEditState.Sbe.Data.EditMode == EditModes.New)
        {
            SbeEditState.EditMode = true;

            // Only for new entities: query values prefill matching properties, e.g. "?Name=Foo"
            // sets property Name to "Foo". Keys without a matching property are skipped, and a
            // repeated key gives its values joined by commas.
            var queryString = new Uri(navManager.Uri).Query;
            var queryDictionary = QueryHelpers.ParseQuery(queryString);
            foreach (var parameter in queryDictionary)
            {
                var prop = SbeEditState.Sbe.Data.Property(parameter.Key);
                if (prop != null)
                {
                    prop.Value = parameter.Value.ToString();
                }
            }
        }

        await InvokeAsync(StateHasChanged);

        // OnLoad event actions run only after the loaded entity has been rendered.
        await actionService.RunEventAction(Solution, sbe, EventActionType.OnLoad);
    }

    /// <summary>
    /// Events whose stateId differs from the current state's id are ignored, so an older state
    /// cannot change the overlay.
    /// </summary>
    private void OnLoadingSbe(bool state, string msg, Guid stateId, CancellationTokenSource ct)
    {
        if (stateId == SbeEditState.StateId)
        {
            LoadingMessage = msg;
            IsLoading = state;
            InvokeAsync(StateHasChanged);
        }
    }

    /// <summary>
    /// Refetches the same entity and swaps it into the existing edit state instead of rebuilding
    /// it. The refresh id changes first, and nothing changes when the fetch fails or no state
    /// exists.
    /// </summary>
    private async void ActionServiceRefreshRequested()
    {
        RefreshId = Guid.NewGuid();
        var sbeResult = await AuthorizationOperations.RunAsync(() => controllerService.GetSbeAsync(ControllerName, Id!));

        if (!sbeResult.Succeeded || SbeEditState == null)
            return;

        SbeEditState.Sbe = sbeResult.Value;

        SbeEditState.NotifyOnRefresh();
        await InvokeAsync(StateHasChanged);
    }

    /// <summary>
    /// The old state is kept in a local because LoadSbe replaces SbeEditState. LoadSbe is started
    /// without being awaited, and its synchronous first part runs before the old state is notified.
    /// </summary>
    void RefreshRequested()
    {
        var editState = SbeEditState;
        SbeEditState.OnLoading -= OnLoadingSbe;
        SbeEditState.OnRefreshRequest -= RefreshRequested;
        _ = LoadSbe();
        editState.NotifyOnRefresh();
    }

    /// <summary>
    /// A return url in the navigation takes precedence. Otherwise an entity in Edit mode is
    /// reloaded in place, and any other mode navigates to the controller's page.
    /// </summary>
    private async Task OnEditFinish()
    {
        var returnUrl = navManager.GetReturnUrl();

        if (returnUrl != null)
        {
            navManager.NavigateTo(returnUrl);
        }
        else
        {
            if (SbeEditState.Sbe.Data.EditMode == Silver.BusinessEntities.EditModes.Edit)
            {
                await LoadSbe();
                await InvokeAsync(StateHasChanged);
            }
            else
            {
                navManager.NavigateTo(SbeEditState.SilverBc.GetSilverControllerPageUrl());
            }
        }
    }

    /// <summary>
    /// Removing the action-service handler stops refreshes from reaching this component after
    /// disposal. The current edit state is cancelled before it is disposed.
    /// </summary>
    void IDisposable.Dispose()
    {
        actionService.OnRefreshRequest -= ActionServiceRefreshRequested;

        if (SbeEditState != null)
        {
            SbeEditState.OnLoading -= OnLoadingSbe;
            SbeEditState.OnRefreshRequest -= RefreshRequested;
            SbeEditState.InvokeCancel();
            SbeEditState.Dispose();
        }
    }
}
