/*
 * Shows the interactive authorization coordinator's state as a warning alert: the active sign-in
 * prompt with retry and cancel buttons, then each remaining problem with a close button. The
 * component subscribes to the coordinator's Changed event when initialized and unsubscribes when
 * disposed. Each change re-renders through InvokeAsync, so events raised outside the renderer's
 * synchronization context are marshalled onto it.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Silver.Blazor.ExtendedServices;

namespace Silver.Blazor.Components.Shared;

/// <summary>
/// Shows the coordinator's active sign-in prompt and the problems that signing in cannot solve.
/// </summary>
public class OutgoingAuthorizationPanel : SilverSolutionComponentBase, IDisposable
{
    [Inject]
    private InteractiveAuthorizationCoordinator coordinator { get; set; }
    [Inject]
    private IAppState appState { get; set; }

    protected override void OnInitialized() => coordinator.Changed += OnChanged;

    private void OnChanged() => InvokeAsync(StateHasChanged);

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        var active = coordinator.Active;
        var problems = coordinator.Problems;
        // With no active prompt and no problems, the panel renders no element.
        if (active == null && problems.Count == 0) return;
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "outgoing-authorization alert alert-warning");
        if (active != null)
        {
            builder.OpenElement(2, "p");
            builder.AddContent(3, active.Problem.Message);
            builder.CloseElement();
            builder.OpenElement(4, "button");
            builder.AddAttribute(5, "class", "btn btn-primary me-2");
            // Each button captures the active entry of this render, so Complete receives the
            // prompt that was shown even if the coordinator's Active has changed since.
            builder.AddAttribute(6, "onclick", EventCallback.Factory.Create(this, () => coordinator.Complete(active, InteractiveAuthorizationResult.Authorized)));
            builder.AddContent(7, appState.Translate("Signed in, retry"));
            builder.CloseElement();
            builder.OpenElement(8, "button");
            builder.AddAttribute(9, "class", "btn btn-secondary");
            builder.AddAttribute(10, "onclick", EventCallback.Factory.Create(this, () => coordinator.Complete(active, InteractiveAuthorizationResult.Cancelled)));
            builder.AddContent(11, appState.Translate("Cancel"));
            builder.CloseElement();
        }
        foreach (var problem in problems)
        {
            builder.OpenElement(12, "p");
            // Keying by the problem object keeps each paragraph matched to its own problem when
            // others are dismissed and the list shrinks.
            builder.SetKey(problem);
            builder.AddContent(13, problem.Message);
            builder.OpenElement(14, "button");
            builder.AddAttribute(15, "class", "btn-close ms-2");
            builder.AddAttribute(16, "onclick", EventCallback.Factory.Create(this, () => coordinator.Dismiss(problem)));
            builder.CloseElement();
            builder.CloseElement();
        }
        builder.CloseElement();
    }

    /// <summary>
    /// Without this, the coordinator's event keeps a reference to the disposed component and keeps
    /// calling it.
    /// </summary>
    public void Dispose() => coordinator.Changed -= OnChanged;
}
