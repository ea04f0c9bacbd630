/*
 * Offers a button that opens a modal dialog for running one user action against many business
 * entities of the controller named by ControllerName. Picking an action in the dropdown calls
 * ActionSelected, which rebuilds FilteredBulkSbel through UpdateBulkSbel; only entities for which
 * the action is visible and enabled are kept, and for Auto actions also only those with nothing
 * already queued. The table of candidates appears only once an action is chosen and filtering has
 * finished. After a confirmation dialog, Run Action calls the action service once per selected
 * entity. Closing or cancelling resets the selection and raises OnBulkActionClose so the parent
 * can refresh.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Silver.Blazor.Components.User;
using Silver.Blazor.ExtendedServices;
using Silver.BusinessEntities;
using Silver.Models;
using Silver.Models.Actions;
using Silver.Services;
using Syncfusion.Blazor.DropDowns;

namespace Silver.Blazor.Components.BusinessController
{
    /// <summary>
    /// Handles Bulk Action Popup Rendering After updating ui Controller will send Required Events
    /// </summary>
    public class BusinessEntityBulkActionListComponent : SilverSolutionComponentBase
    {

        /// <summary>
        /// Holds available bulk action list from ui  controller which could render based on selected sbel
        /// </summary>
        [Parameter] public List<UserAction> BulkActionList { get; set; }
        /// <summary>
        /// SearchFields to be used to Search sbel
        /// </summary>
        [CascadingParameter(Name = "SearchFields")] public List<SearchFieldModel> SearchFields { get; set; }
        /// <summary>
        /// Controller name for which bulk action is to be taken
        /// </summary>
        [Parameter] public string ControllerName { get; set; }
        /// <summary>
        /// Current Rendering SbeState Holding controller and all other information of controller
        /// should not be confused with sbelState
        /// </summary>
        [CascadingParameter(Name = "SbeEditState")] public SbeEditState SbeEditState { get; set; }
        /// <summary>
        /// Once Action is performed or Cancelled Popup will be closed and Event will be Invoked which could reset Rendering of table
        ///So that Actions would be reflected to sbel like updated or deleted
        /// </summary>
        [Parameter] public EventCallback OnBulkActionClose { get; set; }

        /// <summary>
        /// Available Action is selected from ui
        /// </summary>
        private UserAction SelectedAction;
    /// <summary>
    /// Holds Filtered Applicable and Visible Sbel for selected bulk action 
    /// </summary>
    public SilverBusinessEntityList FilteredBulkSbel { get; set; } = new ();
        /// <summary>
        /// Will Show Or Hide popup
        /// </summary>
        private bool showPopup = false;
        /// <summary>
        /// Holds Selected Action ID
        /// </summary>
        private string actionId;
        /// <summary>
        ///Dialog Service Will Be Used For Confirmation Of the Action 
        /// </summary>
        [Inject] private Syncfusion.Blazor.Popups.SfDialogService dialogService { get; set; } = null;
        /// <summary>
        /// Holds actions already in queue, sbe's having a queued action are skipped for auto actions
        /// </summary>
        [Inject] private IActionQueueService actionQueueService { get; set; } = null;
        /// <summary>
        /// Action service Will Be used to evaluate available and enabled actions
        /// </summary>
        [Inject] private IActionService actionService { get; set; } = null;
        /// <summary>
        /// Used to fetch searched sbel of the controller
        /// </summary>
        [Inject] private IControllerService controllerService { get; set; } = null;
        /// <summary>
        /// To Show When Filtering
        /// </summary>
        private bool IsFiltering = false;

        /// <summary>
        /// Renders perform action button , Will Open A popup which will take confirmation and show selected sbe's
        /// </summary>
        /// <param name="__builder"></param>
        protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
            #region Markup
            {
#pragma warning disable 0219
#pragma warning disable 0168
// Open element
__builder.OpenElement(0, "button");
__builder.AddAttribute(1, "class", "btn btn-success");
// Clicking the trigger button only sets showPopup; the dialog below reads it through its Visible
// parameter.
__builder.AddAttribute<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(2, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, (System.Action)(() => showPopup = true)));
__builder.AddAttribute(3, "title", "Bulk Actions");
__builder.AddMarkupContent(4, "<i class=\"fab fa-stack-overflow\"></i>");
// Close element
__builder.CloseElement();

__builder.AddMarkupContent(5, "\n\n");
// Open component
__builder.OpenComponent<Syncfusion.Blazor.Popups.SfDialog>(6);
// The dialog is modal and fixed in place at 70% of the viewport height, and it can be closed with
// Escape or the close icon.
__builder.AddComponentParameter(7, "AllowDragging", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(false));
__builder.AddComponentParameter(8, "IsModal", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(true));
__builder.AddComponentParameter(9, "Height", "70vh");
__builder.AddComponentParameter(10, "CloseOnEscape", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(true));
__builder.AddComponentParameter(11, "ShowCloseIcon", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(true));
__builder.AddComponentParameter(12, "Visible", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(showPopup));
// Visible is two-way bound, so when the dialog hides itself through Escape or the close icon, the
// false value is written back into showPopup.
__builder.AddComponentParameter(13, "VisibleChanged", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<System.Boolean>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<System.Boolean>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => showPopup = __value, showPopup))));
__builder.AddAttribute(14, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
    // Open component
    __builder2.OpenComponent<Syncfusion.Blazor.Popups.DialogTemplates>(15);
    __builder2.AddAttribute(16, "Header", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
        __builder3.AddMarkupContent(17, "\n            Bulk Action Selection ");

        // The header counts only the rows marked IsSelected in FilteredBulkSbel, so with 10
        // candidates and 3 ticked it reads 3.
        __builder3.AddContent(18, System.Linq.Enumerable.Count<Silver.BusinessEntities.SilverBusinessEntity>(System.Linq.Enumerable.Where<Silver.BusinessEntities.SilverBusinessEntity>(FilteredBulkSbel, (Silver.BusinessEntities.SilverBusinessEntity x) => x.IsSelected)));

        __builder3.AddMarkupContent(19, ";\n            ");
        // Open element
        __builder3.OpenElement(20, "button");
        __builder3.AddAttribute(21, "class", "btn");
        // The refresh button does nothing except re-render, so the header count catches up with
        // selections made inside the table.
        __builder3.AddAttribute<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(22, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, (System.Action)(() => StateHasChanged())));
        __builder3.AddContent(23, "refresh");
        // Close element
        __builder3.CloseElement();
    }
    ));
    __builder2.AddAttribute(24, "Content", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
        // Open component
        __builder3.OpenComponent<Syncfusion.Blazor.DropDowns.SfDropDownList<System.String, Silver.Models.Actions.UserAction>>(25);
        __builder3.AddComponentParameter(26, "DataSource", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Collections.Generic.IEnumerable<Silver.Models.Actions.UserAction>>(BulkActionList));
        // actionId is two-way bound to the dropdown value and is cleared to an empty string
        // whenever the selection is reset.
        __builder3.AddComponentParameter(27, "Value", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>(actionId));
        __builder3.AddComponentParameter(28, "ValueChanged", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<System.String>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<System.String>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => actionId = __value, actionId))));
        __builder3.AddComponentParameter(29, "ValueExpression", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Linq.Expressions.Expression<System.Func<System.String>>>(() => actionId));
        __builder3.AddAttribute(30, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
            // Open component
            __builder4.OpenComponent<Syncfusion.Blazor.DropDowns.DropDownListFieldSettings>(31);
            // Each UserAction is listed by its Name, while its ActionId is what is stored in
            // actionId.
            __builder4.AddComponentParameter(32, "Text", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>("Name"));
            __builder4.AddComponentParameter(33, "Value", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>("ActionId"));
            __builder4.CloseComponent();

            __builder4.AddMarkupContent(34, "\n                ");
            // Open component
            __builder4.OpenComponent<Syncfusion.Blazor.DropDowns.DropDownListEvents<System.String, Silver.Models.Actions.UserAction>>(35);
            // OnValueSelect passes the chosen UserAction in args.ItemData, which starts the
            // filtering in ActionSelected.
            __builder4.AddComponentParameter(36, "OnValueSelect", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<Syncfusion.Blazor.DropDowns.SelectEventArgs<Silver.Models.Actions.UserAction>>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Syncfusion.Blazor.DropDowns.SelectEventArgs<Silver.Models.Actions.UserAction>>(this, args => ActionSelected(args))));
            __builder4.CloseComponent();
        }
        ));
        __builder3.CloseComponent();

        // The table stays hidden until an action is picked and while UpdateBulkSbel is still
        // running, so a half-built list is never shown.
        if (SelectedAction != null && FilteredBulkSbel != null && !IsFiltering)
        {
            // Open component
            __builder3.OpenComponent<Microsoft.AspNetCore.Components.Web.ErrorBoundary>(37);
            __builder3.AddAttribute(38, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                // Open component
                __builder4.OpenComponent<Silver.Blazor.Components.BusinessController.Tables.BaseTable>(39);
                // Multiple selection lets the user tick any subset of the filtered entities, and
                // RunBulkAction later reads those IsSelected flags.
                __builder4.AddComponentParameter(40, "SelectionMode", Silver.Blazor.Models.TableSelectionMode.Multiple);
                __builder4.AddComponentParameter(41, "Sbel", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Silver.BusinessEntities.SilverBusinessEntityList>(FilteredBulkSbel));
                __builder4.CloseComponent();
            }
            ));
            // If the table throws while rendering, the ErrorBoundary shows the exception message
            // in a plain div instead of taking down the dialog.
            __builder3.AddAttribute(42, "ErrorContent", (Microsoft.AspNetCore.Components.RenderFragment<System.Exception>)((context) => (__builder4) => {
                // Open element
                __builder4.OpenElement(43, "div");
                if (context != null)
                {
                    __builder4.AddContent(44, context.Message);
                }
                // Close element
                __builder4.CloseElement();
            }
            ));
            // Close component
            __builder3.CloseComponent();
        }

        // Actions already waiting in the queue are listed below the table, and only when the queue
        // has at least one entry.
        if (actionQueueService.InQueueActions.Count > 0)
        {
            // Open component
            __builder3.OpenComponent<Silver.Blazor.Components.User.UserActionQueueTable>(45);
            __builder3.AddComponentParameter(46, "AccessType", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Silver.Blazor.Components.User.UserActionQueueList.ActionHandlerAccessLevel>(UserActionQueueList.ActionHandlerAccessLevel.BusinessEntityList));
            __builder3.CloseComponent();
        }
    }
    ));
    // Close component
    __builder2.CloseComponent();

    __builder2.AddMarkupContent(47, "\n    ");
    // Open component
    __builder2.OpenComponent<Syncfusion.Blazor.Popups.DialogButtons>(48);
    __builder2.AddAttribute(49, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
        // Open component
        __builder3.OpenComponent<Syncfusion.Blazor.Popups.DialogButton>(50);
        __builder3.AddComponentParameter(51, "IsPrimary", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(true));
        // Run Action goes through a confirmation dialog in RunBulkAction before anything runs.
        __builder3.AddComponentParameter(52, "OnClick", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<Microsoft.AspNetCore.Components.Web.MouseEventArgs>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, e => RunBulkAction())));
        __builder3.AddAttribute(53, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
            __builder4.AddContent(54, "Run Action");
        }
        ));
        __builder3.CloseComponent();

        __builder3.AddMarkupContent(55, "\n        ");
        // Open component
        __builder3.OpenComponent<Syncfusion.Blazor.Popups.DialogButton>(56);
        // Cancel resets the selection, hides the dialog and notifies the parent through
        // ClosePopup.
        __builder3.AddComponentParameter(57, "OnClick", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<Microsoft.AspNetCore.Components.Web.MouseEventArgs>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, e => ClosePopup())));
        __builder3.AddAttribute(58, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
            __builder4.AddContent(59, "Cancel");
        }
        ));
        __builder3.CloseComponent();
    }
    ));
    // Close component
    __builder2.CloseComponent();

    __builder2.AddMarkupContent(60, "\n    ");
    // Open component
    __builder2.OpenComponent<Syncfusion.Blazor.Popups.DialogEvents>(61);
    // Any close of the dialog, including Escape and the close icon, also goes through ClosePopup,
    // so the reset and the parent callback happen on every path.
    __builder2.AddComponentParameter(62, "OnClose", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<Syncfusion.Blazor.Popups.BeforeCloseEventArgs>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Syncfusion.Blazor.Popups.BeforeCloseEventArgs>(this, args => ClosePopup())));
    __builder2.CloseComponent();
}
));
// Close component
__builder.CloseComponent();
#pragma warning restore 0219
#pragma warning restore 0168
}
            #endregion
        }
        /// <summary>
        /// Updates Bulk Sbel as Per selected action
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        private async void ActionSelected(SelectEventArgs<UserAction> args)
        {
            // The picked action is stored first, because UpdateBulkSbel reads SelectedAction to
            // decide which entities qualify.
            SelectedAction = args.ItemData;
            await UpdateBulkSbel();
            // The re-render is marshalled through InvokeAsync because it runs after awaited
            // service calls, so the table appears once IsFiltering is cleared.
            await InvokeAsync(StateHasChanged);
        }
        /// <summary>
        /// Updating Bulk Sbel Based on Applicable validations and Checks
        /// </summary>
        private async Task UpdateBulkSbel()
        {


            // The action is copied into a local so the whole loop filters against one action, even
            // if SelectedAction changes during the awaits.
            var action = SelectedAction;
            var filtered = new SilverBusinessEntityList();
            // The new empty list is published before any await, so the header count drops to 0 and
            // this call becomes the newest filter run.
            FilteredBulkSbel = filtered;
            // While this flag is true, the table is not rendered.
            IsFiltering = true;
            //getting new searched sbel
            var searchedSbel = await controllerService.GetSbelAsync(this.ControllerName, SearchFields, null, null, 0, 1000, null);

                // Each searched entity is checked on its own, and an entity is added only if it
                // passes every check for the chosen run type.
                foreach(var bs in searchedSbel)
                {
                    // Auto actions carry one extra rule: entities that already have any queued
                    // action are left out.
                    if (action.ActionRunType == ActionRunType.Auto)
                    {
                        bool inQueueCheck = true;
                        // InQueueActions maps to collections of queued entries, so each collection
                        // is scanned, and the scan stops at the first match.
                        foreach(var queueUser in actionQueueService.InQueueActions.Values)
                        {
                            // Entities are matched by the string form of their key property, so a
                            // queued entry with key 42 excludes the searched entity whose key is
                            // also 42.
                            if (queueUser.Any(q => q.BusinessEntity.KeyProperty.ValueToString == bs.Data.KeyProperty.ValueToString)) { inQueueCheck = false;break; };
                        }
                        // Visibility is evaluated even when the entity is already queued; the
                        // queue result only takes effect in the combined check below.
                        var isVisible = await actionService.EvaluateUserActionVisibility(Solution, action, bs.Data);
                        // Enablement is evaluated only for entities that are visible and not
                        // queued, which skips the service call for the rest.
                        if (inQueueCheck && isVisible)
                        {
                            var isEnable = await actionService.EvaluateUserActionEnable(Solution, action, bs.Data);
                            if (isEnable)
                            {
                                // An entity added here becomes a row in the table, because
                                // filtered and FilteredBulkSbel are the same list object.
                                filtered.Add(bs);
                            }
                            
                        }
                    }
                    else
                    {
                        // Other run types skip the queue check and need only visibility and
                        // enablement.
                        var isVisible = await actionService.EvaluateUserActionVisibility(Solution, action, bs.Data);
                        if (isVisible)
                        {
                            // As in the Auto branch, enablement is asked only after visibility
                            // passes.
                            var isEnable = await actionService.EvaluateUserActionEnable(Solution, action, bs.Data);
                            if (isEnable)
                            {
                                // Added entities show up in the table once IsFiltering is cleared
                                // and the component re-renders.
                                filtered.Add(bs);
                            }
                            
                        }
                    }
                };
            // Filtering is marked finished only if no later selection has replaced
            // FilteredBulkSbel in the meantime; an older run that finishes late leaves the flag
            // set for the newer run to clear.
            if (ReferenceEquals(FilteredBulkSbel, filtered)) IsFiltering = false;


        }
        /// <summary>
        /// Will be Used When Confirm bulk action button will be clicked
        /// </summary>
        private async void RunBulkAction()
        {
            // Custom labels for the confirmation dialog's two buttons.
            var options = new Syncfusion.Blazor.Popups.DialogOptions
            {
                PrimaryButtonOptions = new Syncfusion.Blazor.Popups.DialogButtonOptions()
                {
                    Content = "Run"
                },
                CancelButtonOptions = new Syncfusion.Blazor.Popups.DialogButtonOptions()
                {
                    Content = "Cancel",
                }
            };
            // ConfirmAsync returns true only when the Run button is chosen; on any other answer
            // nothing runs and the dialog keeps its state.
            bool confirmed = await dialogService.ConfirmAsync("Do you want to Run action ?", "Run Action Confirmation", options);
            if (confirmed) { 
                // Only rows ticked in the table are run; with 5 candidates and 2 ticked,
                // RunUserAction is called twice.
                foreach (var sbe in FilteredBulkSbel.Where(sb=>sb.IsSelected))
                {
                    // Each call gets the solution, the chosen action, the entity data and the
                    // current edit state's StateId.
                    actionService.RunUserAction(this.Solution,this.SelectedAction, sbe.Data,this.SbeEditState.StateId);
                }
                // Clearing the action hides the table through the condition above, but the dialog
                // stays open because showPopup is left unchanged.
                actionId = "";
                SelectedAction = null;
                StateHasChanged();
            }

            
        }
        /// <summary>
        /// To Reset everything and close the popup
        /// </summary>
        private void ClosePopup()
        {
            // Resetting actionId and SelectedAction means a reopened dialog starts with no action
            // chosen and no table.
            actionId = "";
            SelectedAction = null;
            showPopup = false;
            // The parent is notified on every close so it can refresh its table and show updated
            // or deleted entities.
            OnBulkActionClose.InvokeAsync();
        }
    }
}
