/*
 * Button for a configured user action. The action service decides visibility and enabled state for
 * the edit state's solution and entity data, and this is redone whenever the cascaded RefreshID
 * changes. The action queue service is asked for the logged-in user's active runs of this action
 * on this entity, and a spinner shows while any exist. Single-run actions execute through the edit
 * state with the spinner shown. Queued runs can be cancelled by the user, and OnNavigate actions
 * are cancelled on dispose.
 */
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Http.Extensions;
using Silver.Blazor.ExtendedServices;
using Silver.Blazor.Pages.Editor.GraphEditor;
using Silver.BusinessEntities;
using Silver.Models.Actions;
using Silver.Security;
using Silver.Services;
using System;
using System.Threading.Tasks;

namespace Silver.Blazor.Components.BusinessEntity.BeViewComponents.ActionButtons
{
    public partial class UserActionButton : SilverSolutionComponentBase, IDisposable
    {
        private bool SpinnerVisible { get; set; } = false;
        [Parameter] public UserAction UserAction { get; set; }

        [CascadingParameter(Name = "SbeEditState")] public SbeEditState SbeEditState { get; set; }

        [CascadingParameter(Name = "RefreshID")] public Guid RefreshID { get; set; }

        private Guid RefreshedID = Guid.NewGuid();

        [Inject] IActionQueueService actionQueingService { get; set; } = null;
        [Inject] IUserService userService { get; set; } = null;
        [Inject] NavigationManager navManager { get; set; } = null;
        [Inject] IActionService actionService { get; set; } = null;

        private bool enabled = false;
        private bool isVisible = false;

        protected override void OnParametersSet()
        {
            // Same refresh gate as the other view buttons: re-evaluate only when RefreshID moved.
            if (RefreshedID != RefreshID)
            {
                // Evaluate is started without awaiting; it re-renders itself through
                // StateHasChanged once its results arrive.
                Evaluate();
                RefreshedID = RefreshID;
            }
        }

        private async Task Evaluate()
        {
            isVisible = await actionService.EvaluateUserActionVisibility(SbeEditState.Solution, UserAction, SbeEditState.Sbe.Data);
         

            if (isVisible)
            {
                // Enable is evaluated only for a visible action, so a hidden one keeps its
                // previous enabled value.
                enabled = await actionService.EvaluateUserActionEnable(SbeEditState.Solution, UserAction, SbeEditState.Sbe.Data);
            }

            InvokeAsync(StateHasChanged);
            await CheckIfActionIsRunning();
        }

        private async Task CheckIfActionIsRunning()
        {
           // Runs are looked up by user, action ID and the entity's key value as a string, so the
           // same action on another record does not show the spinner.
           var actionHandler = await actionQueingService.GetUsersActiveActions(userService.GetLoggedInUser(), UserAction.ActionId, SbeEditState.Sbe.Data.KeyProperty.ValueToString);

           // The spinner shows for a non-empty result unless the run type is SingleRun; a null or
           // empty result falls to the else branch.
           if (actionHandler !=null && actionHandler.Count>0 && UserAction.ActionRunType != ActionRunType.SingleRun)
           {
                SpinnerVisible = true;
                await InvokeAsync(StateHasChanged);
            }
            else
            {
                // Re-renders only when the spinner actually changes from shown to hidden.
                if (SpinnerVisible) { SpinnerVisible = false; await InvokeAsync(StateHasChanged); }
            }
        }

        private async Task RunAction()
        {
            // Does nothing unless the action is flagged SingleRun; the spinner stays up for the
            // whole awaited click.
            if (UserAction.SingleRun)
            {
                SpinnerVisible = true;
                await InvokeAsync(StateHasChanged);
                await SbeEditState.ClickUserActionButton(UserAction);
                SpinnerVisible = false;
                await InvokeAsync(StateHasChanged);
            }
        }

        private string GetUserActionEditLink()
        {
            var originalUri = navManager.Uri;
            // The current page URI is escaped, so its own ? and & stay inside the returnurl value.
            // With configuration ID A and action B it yields /graphEditor/A/B?returnurl= followed
            // by the escaped URI.
            var returnUrl = $"/graphEditor/{SbeEditState.Solution.Configuration.ID}/{UserAction.ActionId}?returnurl={Uri.EscapeDataString(originalUri)}";
            return returnUrl;
        }

        private async Task Cancel()
        {
            var actionHandlers = await actionQueingService.GetUsersActiveActions(userService.GetLoggedInUser(), UserAction.ActionId, SbeEditState.Sbe.Data.KeyProperty.ValueToString);

            // A null result means nothing to cancel, and the cleanup call is then skipped too.
            if (actionHandlers != null)
            {
                foreach (var actionHandler in actionHandlers)
                {
                    await actionHandler.CancelAsync();
                }

                await actionQueingService.CleanCompletedTasks();
            }
        }

        private async Task CancelAndRefresh()
        {
            await Cancel();
            // Pauses 500 ms after cancelling, then queries the active runs again so the spinner
            // hides once none remain.
            await Task.Delay(500);
            await CheckIfActionIsRunning();
        }

        void IDisposable.Dispose()
        {
            // OnNavigate actions are cancelled when the button leaves the page; the cancel runs
            // without blocking Dispose.
            if (UserAction.ActionRunType == ActionRunType.OnNavigate)
            {
                _ = Cancel();
            }
        }
    }
}
