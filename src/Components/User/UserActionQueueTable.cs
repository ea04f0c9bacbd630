/*
 * Lists queued actions grouped by the user key of the queue service's InQueueActions map. Each
 * group gets a table of handlers filtered by the AccessType the parent dialog passes in. Rows
 * whose action allows cancelling get a button that asks for confirmation and then cancels through
 * the queue service. The component re-renders when handlers start or complete and unsubscribes
 * from those events on disposal.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Silver.Blazor.ExtendedServices;
using Silver.Services;
using Syncfusion.Blazor.Popups;

namespace Silver.Blazor.Components.User
{
    public class UserActionQueueTable : SilverSolutionComponentBase, IDisposable
    {
        [Parameter]
        public UserActionQueueList.ActionHandlerAccessLevel AccessType { get; set; }

        /// <summary>
        /// Dereferenced only by the two entity-based filters in GetActionHandlers.
        /// </summary>
        [CascadingParameter(Name = "SbeEditState")]
        public SbeEditState SbeEditState { get; set; } = null!;

        [Inject]
        SfDialogService dialogService { set; get; } = null!;

        [Inject]
        IActionQueueService actionQueueService { set; get; } = null!;

        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            __builder.AddMarkupContent(0, "<div style=\"font-size:x-large;font-weight:600\">\n    In queue actions :\n</div>");
            // Every user key gets a heading and a table even if filtering leaves no rows, so the
            // dialog can show empty tables.
            foreach (var queueUser in actionQueueService.InQueueActions)
            {
                __builder.OpenElement(1, "div");
                __builder.AddAttribute(2, "class", "mt-3");
                __builder.OpenElement(3, "div");
                __builder.AddAttribute(4, "class", "mb-2");
                __builder.OpenElement(5, "strong");
                // The map key identifies the user group and is printed as the section heading.
                __builder.AddContent(6, queueUser.Key);
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.AddMarkupContent(7, "\n        ");
                __builder.OpenElement(8, "table");
                __builder.AddAttribute(9, "class", "table table-hover table-striped");
                __builder.AddMarkupContent(10, "<thead><tr><th style=\" width:15%;\">Action Name</th>\n                    <th style=\" width:15%;\">User</th>\n                    <th style=\" width:20%;\">Starting Time</th>\n                    <th style=\" width:15%;\">BusinessEntity</th>\n                    <th style=\" width:30%;\">Display Label</th>\n                    <th style=\"text-align:center ; width:5%;\"></th></tr></thead>\n            ");
                __builder.OpenElement(11, "tbody");
                // The filter is applied per user group, so each table holds only that user's
                // matching handlers.
                foreach (var queueTask in GetActionHandlers(queueUser))
                {
                    __builder.OpenElement(12, "tr");
                    __builder.OpenElement(13, "td");
                    __builder.AddAttribute(14, "style", " width:15%;");
                    __builder.AddContent(15, queueTask.UserAction.Name);
                    __builder.CloseElement();
                    __builder.AddMarkupContent(16, "\n\n                        ");
                    __builder.OpenElement(17, "td");
                    __builder.AddAttribute(18, "style", " width:15%;");
                    __builder.AddContent(19, queueTask.User.CurrentUserName);
                    __builder.CloseElement();
                    __builder.AddMarkupContent(20, "\n                        ");
                    __builder.OpenElement(21, "td");
                    __builder.AddAttribute(22, "style", " width:20%;");
                    // Rendered with the value's default string form, without explicit formatting.
                    __builder.AddContent(23, queueTask.StartedAt);
                    __builder.CloseElement();
                    __builder.AddMarkupContent(24, "\n                        ");
                    __builder.OpenElement(25, "td");
                    __builder.AddAttribute(26, "style", "width:15%;");
                    __builder.AddContent(27, queueTask.UserAction.TargetController);
                    __builder.CloseElement();
                    __builder.AddMarkupContent(28, "\n                        ");
                    __builder.OpenElement(29, "td");
                    __builder.AddAttribute(30, "style", " width:30%;");
                    // The cell itself is always emitted so the columns stay aligned when there is
                    // no label.
                    if (queueTask.DisplayLabel != null)
                    {
                        __builder.OpenElement(31, "div");
                        __builder.AddContent(32, queueTask.DisplayLabel);
                        __builder.CloseElement();
                    }
                    __builder.CloseElement();
                    __builder.AddMarkupContent(33, "\n                        ");
                    __builder.OpenElement(34, "td");
                    __builder.AddAttribute(35, "style", "text-align:center ; width:5%;");
                    // The cancel column stays empty for actions that do not allow cancelling.
                    if (queueTask.UserAction.AllowCancel)
                    {
                        __builder.OpenElement(36, "button");
                        __builder.AddAttribute(37, "class", "btn btn-sm");
                        __builder.AddAttribute(38, "style", "cursor:pointer");
                        // The foreach variable is fresh on each iteration, so each button's lambda
                        // cancels its own row's handler.
                        __builder.AddAttribute(39, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => CancelActionHandler(queueTask)));
                        __builder.AddMarkupContent(40, "<i class=\"fas fa-times text-danger\"></i>");
                        __builder.CloseElement();
                    }
                    __builder.CloseElement();
                    __builder.CloseElement();
                }
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.CloseElement();
            }
        }

        protected override void OnInitialized()
        {
            // Unlike the list component, this one ignores the per-user debounce event and
            // refreshes only on handler start or completion.
            actionQueueService.OnActionHandlerStarted += OnActionHandlerChanged;
            actionQueueService.OnActionHandlerCompleted += OnActionHandlerChanged;
        }

        /// <summary>
        /// InvokeAsync moves the re-render onto the renderer's context, since the service may raise
        /// events from elsewhere.
        /// </summary>
        private async void OnActionHandlerChanged(ActionHandler ah) => await InvokeAsync(StateHasChanged);

        /// <summary>The queue service outlives this component, so its handlers are removed here.</summary>
        public void Dispose()
        {
            actionQueueService.OnActionHandlerStarted -= OnActionHandlerChanged;
            actionQueueService.OnActionHandlerCompleted -= OnActionHandlerChanged;
        }

        /// <summary>
        /// With All, the service's own list is returned without a copy. The other levels return a
        /// new filtered list built by ToList.
        /// </summary>
        private List<ActionHandler> GetActionHandlers(KeyValuePair<string, List<ActionHandler>> queueUser)
        {
            var actionHandlers = queueUser.Value;

            switch (AccessType)
            {
                case UserActionQueueList.ActionHandlerAccessLevel.All:
                    break;
                case UserActionQueueList.ActionHandlerAccessLevel.BusinessEntity:
                    // For example, if the edited entity's key string is "7", only handlers whose
                    // entity key string is "7" are kept. Handlers without an entity are dropped.
                    actionHandlers = actionHandlers.Where(q => q.BusinessEntity != null && q.BusinessEntity.KeyProperty.ValueToString == SbeEditState.Sbe.Data.KeyProperty.ValueToString).ToList();
                    break;
                case UserActionQueueList.ActionHandlerAccessLevel.BusinessEntityList:
                    // Keeps every handler whose entity shares the edited entity's configuration
                    // name, covering the whole list view of that type.
                    actionHandlers = actionHandlers.Where(q => q.BusinessEntity != null && q.BusinessEntity.Configuration.Name == SbeEditState.Sbe.Configuration.Name).ToList();
                    break;
            }
            return actionHandlers;
        }

        private async Task CancelActionHandler(ActionHandler ah)
        {
            // ConfirmAsync returns true only for the Accept button. Decline or closing the dialog
            // yields false, and nothing is cancelled.
            var confirmed = await dialogService.ConfirmAsync("Do you want to cancel action ?", "Cancel Action Confirmation",
                new DialogOptions()
                {
                    PrimaryButtonOptions = new() { Content = "Accept" },
                    CancelButtonOptions = new() { Content = "Decline" }
                });

            if (confirmed)
            {
                await actionQueueService.CancelAction(ah);
                // Re-renders right after cancelling so the row goes away even if no started or
                // completed event follows.
                await InvokeAsync(StateHasChanged);
            }
        }
    }
}
