/*
 * Shows a button with a spinner when the action queue holds actions relevant to the current access
 * level. The button opens a modal dialog listing those actions through UserActionQueueTable. The
 * showPopup flag is shared by the button, the dialog's VisibleChanged binding and its close event.
 * Handlers subscribed to the queue service trigger a re-render so the button appears and
 * disappears as actions start and finish. Dispose removes those handlers.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Sections;
using Microsoft.AspNetCore.Components.Web;
using Silver.Blazor.ExtendedServices;
using Silver.Services;
using Syncfusion.Blazor.Popups;

namespace Silver.Blazor.Components.User
{

    public class UserActionQueueList : SilverSolutionComponentBase, IDisposable
    {
        /// <summary>
        /// Read only by the BusinessEntity and BusinessEntityList checks, which dereference it, so
        /// those levels need an enclosing provider of this value.
        /// </summary>
        [CascadingParameter(Name = "SbeEditState")]
        public SbeEditState SbeEditState { get; set; } = null!;

        [Inject]
        IActionQueueService actionQueueService { set; get; } = null!;

        [Inject]
        IUserService userService { set; get; } = null!;

        /// <summary>
        /// The default needs a cascaded SbeEditState, so hosts without one must pass All.
        /// </summary>
        [Parameter]
        public ActionHandlerAccessLevel AccessType { get; set; } = ActionHandlerAccessLevel.BusinessEntity;

        [Parameter] public EventCallback OnActionsCompleted { get; set; }
         
        /// <summary>
        /// Single source of truth for dialog visibility. The button sets it true, and the Escape
        /// key, close icon and OnClose event set it false.
        /// </summary>
        private bool showPopup = false;

        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            // Evaluated on every render, so the queue service's events are what keep the button
            // current.
            if (CheckQueuedActions())
            {
                __builder.OpenElement(0, "button");
                __builder.AddAttribute(1, "class", "btn btn-sm btn-success d-flex");
                // The callback only sets the flag. An EventCallback bound to this component
                // re-renders it afterwards, so the dialog then receives Visible = true.
                __builder.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => showPopup = true));
                __builder.AddAttribute(3, "title", "Action Queue");
                __builder.AddMarkupContent(4, "<span class=\"ms-1 \"><i class=\"fas fa-tasks\"></i></span>\n        ");
                __builder.AddMarkupContent(5, "<span class=\"ms-1 d-flex\"><div class=\"spinner-border spinner-border-sm\" role=\"status\"><span class=\"visually-hidden\">Loading...</span></div></span>");
                __builder.CloseElement();
            }
            // The dialog is rendered even when the button is hidden. If the queue empties while
            // the dialog is open, it stays open until closed.
            __builder.OpenComponent<SfDialog>(6);
            __builder.AddComponentParameter(7, "CloseOnEscape", true);
            __builder.AddComponentParameter(8, "MinHeight", "700px");
            __builder.AddComponentParameter(9, "IsModal", true);
            __builder.AddComponentParameter(10, "ShowCloseIcon", true);
            __builder.AddComponentParameter(11, "Visible", showPopup);
            // Keeps showPopup in sync when the dialog closes itself, so the next click can reopen
            // it.
            __builder.AddComponentParameter(12, "VisibleChanged", EventCallback.Factory.Create<bool>(this, (bool value) => showPopup = value));
            __builder.AddAttribute(13, "ChildContent", (RenderFragment)((__builder2) => {
                __builder2.OpenComponent<DialogTemplates>(14);
                __builder2.AddAttribute(15, "Header", (RenderFragment)((__builder3) => {
                    __builder3.AddContent(16, "Action Queue");
                }));
                __builder2.AddAttribute(17, "Content", (RenderFragment)((__builder3) => {
                    __builder3.OpenElement(18, "div");
                    __builder3.AddAttribute(19, "class", "d-flex flex-column w-100 h-100");
                    __builder3.OpenComponent<UserActionQueueTable>(20);
                    // Passes the same level so the table filters rows by the same rule that
                    // decided whether the button shows.
                    __builder3.AddComponentParameter(21, "AccessType", AccessType);
                    __builder3.CloseComponent();
                    __builder3.CloseElement();
                }));
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(22, "\n    ");
                __builder2.OpenComponent<DialogEvents>(23);
                __builder2.AddComponentParameter(24, "OnClose", EventCallback.Factory.Create<BeforeCloseEventArgs>(this, () => showPopup = false));
                __builder2.CloseComponent();
            }));
            __builder.CloseComponent();
        }

        protected override void OnInitialized()
        {
            // Service events may be raised off the renderer's context. Each handler goes through
            // InvokeAsync before calling StateHasChanged.
            actionQueueService.OnUserDebounceCompletion += OnUserDebounceCompletion;
            actionQueueService.OnActionHandlerCompleted += OnActionHandlerChanged;
            actionQueueService.OnActionHandlerStarted += OnActionHandlerChanged;
        }

        /// <summary>
        /// Must be async void to match the event's void delegate signature. The user argument is
        /// ignored because any change triggers a full re-render.
        /// </summary>
        private async void OnUserDebounceCompletion(string user) => await InvokeAsync(StateHasChanged);

        private async void OnActionHandlerChanged(ActionHandler ah) => await InvokeAsync(StateHasChanged);

        /// <summary>The queue service outlives this component, so its handlers are removed here.</summary>
        public void Dispose()
        {
            actionQueueService.OnUserDebounceCompletion -= OnUserDebounceCompletion;
            actionQueueService.OnActionHandlerCompleted -= OnActionHandlerChanged;
            actionQueueService.OnActionHandlerStarted -= OnActionHandlerChanged;
        }


        /// <summary>
        /// Returns true when at least one queued handler passes the filter for AccessType. For
        /// example, if the edited entity's key string is "42" and some user's list holds a handler
        /// whose entity key string is also "42", the BusinessEntity case returns true.
        /// </summary>
        private bool CheckQueuedActions()
        {
            if (actionQueueService.InQueueActions.Count > 0)
            {
                switch (AccessType)
                {
                    case ActionHandlerAccessLevel.All:
                        return true;
                    case ActionHandlerAccessLevel.BusinessEntity:
                        // Scans every user's list and stops at the first match. Handlers with no
                        // BusinessEntity never match.
                        foreach (var item in actionQueueService.InQueueActions)
                        {
                            if (item.Value.Any(q => q.BusinessEntity != null && q.BusinessEntity.KeyProperty.ValueToString == SbeEditState.Sbe.Data.KeyProperty.ValueToString))
                                return true;
                        }
                        break;
                    // Matches any queued entity whose configuration has the same name, not just
                    // the edited record.
                    case ActionHandlerAccessLevel.BusinessEntityList:
                        foreach (var item in actionQueueService.InQueueActions)
                        {
                            if (item.Value.Any(q => q.BusinessEntity != null && q.BusinessEntity.Configuration.Name == SbeEditState.Sbe.Configuration.Name))
                                return true;
                        }
                        break;
                }

            }
            // Reached for an empty queue or when no handler matches.
            return false;
        }
        /// <summary>
        /// All shows every queued handler. BusinessEntity matches by key value string.
        /// BusinessEntityList matches by configuration name.
        /// </summary>
        public enum ActionHandlerAccessLevel
        {
            All,
            BusinessEntity,
            BusinessEntityList
        }
    }
}
