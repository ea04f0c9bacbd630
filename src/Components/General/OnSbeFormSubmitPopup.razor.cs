/*
 * Opens a modal dialog to edit a business entity when a form-submit request reaches the cascaded
 * SbeEditState, and returns the outcome to the requester. A request whose user action id matches
 * UserActionId keeps the requester's completion source and takes the controller, entity and form
 * action from the request parameters. It then resolves an optional card template and builds a
 * separate SbeEditState in edit mode for the form. The dialog cascades that state to a BEView,
 * whose completion callback ends the request with OK and the edited data or with an error. Closing
 * the dialog ends it with an error, and Dispose removes the subscription.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Silver.Blazor;
using Silver.Blazor.Components.BusinessEntity.BeViewComponents;
using Silver.BusinessControllers;
using Silver.BusinessEntities;
using Silver.Models.Actions;
using Silver.Models.ViewModels;
using Silver.Security;
using Silver.Services;
using Syncfusion.Blazor.Popups;

namespace Silver.Blazor.Components.General
{
    public class OnSbeFormSubmitPopup : SilverSolutionComponentBase, IDisposable
    {
        private bool ShowDialog = false;
        public Silver.Models.Actions.UpdateEntityFormAction UpdateEntity { get; set; }

        public List<SilverComboBoxModel> ValidationMessages { set; get; } = new List<SilverComboBoxModel>();

        [CascadingParameter(Name = "SbeEditState")]
        public ExtendedServices.SbeEditState SbeEditState { get; set; }

        /// <summary>
        /// Edit state built for each request for the entity in the dialog; it is separate from the
        /// cascaded SbeEditState that raised the request.
        /// </summary>
        public ExtendedServices.SbeEditState FormEditState { get; set; }
        [Parameter] public string UserActionId { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (!ShowDialog) return;

            builder.OpenComponent<SfDialog>(0);
            builder.AddAttribute(1, "Width", "80%");
            builder.AddAttribute(2, "Visible", true);
            builder.AddAttribute(3, "IsModal", true);
            builder.AddAttribute(4, "ChildContent", (RenderFragment)RenderDialogContent);
            builder.CloseComponent();
        }

        private void RenderDialogContent(RenderTreeBuilder builder)
        {
            builder.OpenComponent<DialogEvents>(0);
            builder.AddAttribute(1, "OnClose", EventCallback.Factory.Create<BeforeCloseEventArgs>(this, Cancel));
            builder.CloseComponent();

            // Re-cascades under the same name, SbeEditState, so descendants that ask for that name
            // get the dialog's FormEditState instead of the outer state.
            builder.OpenComponent<CascadingValue<ExtendedServices.SbeEditState>>(2);
            builder.AddAttribute(3, "Value", FormEditState);
            builder.AddAttribute(4, "Name", "SbeEditState");
            builder.AddAttribute(5, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenComponent<BEView>(6);
                // BEView reports completion through this callback, and OnEditFinish treats a null
                // string as a failed edit.
                content.AddAttribute(7, "OnCompelete", EventCallback.Factory.Create<string>(this, OnEditFinish));
                content.CloseComponent();
            }));
            builder.CloseComponent();
        }

        protected override Task OnInitializedAsync()
        {
            if (SbeEditState != null)
            {
                SbeEditState.OnSbeFormSubmit += OnUpdateFormRequest;
            }

            return base.OnInitializedAsync();
        }

        private async void OnUpdateFormRequest(string userActionID, Silver.Core.SilverActionRequest request,
            TaskCompletionSource<Silver.Core.SilverActionResult> taskCompletionSource, System.Threading.CancellationTokenSource ct)
        {
            if (userActionID != UserActionId) return;
            taskCompletion = taskCompletionSource;

            // All three values are read by fixed keys and cast with as, so a value of the wrong
            // type becomes null instead of throwing at the cast.
            var silverBc = request.Parameters["SilverBusinessController"] as SilverBusinessController;
            var sbe = (request.Parameters["SilverBusinessEntity"] as SilverBusinessEntity);
            var updateEntityFormAction = request.Parameters["IEntityFormAction"] as IEntityFormAction;

            Silver.Models.Template.BeCard card = null;
            // A card is looked up only when the main entity's configuration names a card template.
            // Each card's ControlId is compared as a string with that name, and card stays null
            // when none matches.
            if (silverBc.MainBusinessEntity.Data.Configuration.CardTemplate != null)
            {
                var soluctionConfiguration = solutionService.GetSolutionConfigurations(this.SbeEditState.Solution);
                card = soluctionConfiguration.BusinessEntityCards.FirstOrDefault(x => x.ControlId.ToString() == silverBc.MainBusinessEntity.Data.Configuration.CardTemplate);
            }

            this.FormEditState = new Silver.Blazor.ExtendedServices.SbeEditState(this.SbeEditState.Solution, silverBc,
                   sbe, card, serviceProvider);

            this.FormEditState.ShowAsActionForm = true;
            this.FormEditState.UpdateOnConfirm = updateEntityFormAction.UpsertOnConfirm;
            this.FormEditState.EditMode = true;
            ShowDialog = true;

            await InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// A null value gives an error result, and any other value gives OK with the form's entity
        /// data as ResultObject. The dialog is hidden and re-rendered before the task is completed,
        /// so the requester resumes after the popup is gone.
        /// </summary>
        private async Task OnEditFinish(string value)
        {
            SilverActionResult = new Silver.Core.SilverActionResult();
            if (value == null)
            {
                SilverActionResult.Result = Silver.Core.SilverActionResult.SilverActionsResults.error;
            }
            else
            {
                SilverActionResult.Result = Silver.Core.SilverActionResult.SilverActionsResults.OK;
                SilverActionResult.ResultObject = this.FormEditState.Sbe.Data;
            }

            ShowDialog = false;
            await InvokeAsync(StateHasChanged);
            taskCompletion?.SetResult(SilverActionResult);
        }

        /// <summary>
        /// Closing the dialog reports an error result, just as a failed edit does.
        /// </summary>
        private async Task Cancel()
        {
            ShowDialog = false;
            SilverActionResult = new Silver.Core.SilverActionResult();

            SilverActionResult.Result = Silver.Core.SilverActionResult.SilverActionsResults.error;
            taskCompletion.SetResult(SilverActionResult);
        }

        /// <summary>
        /// Unsubscribes so the shared SbeEditState stops calling into this component after
        /// disposal.
        /// </summary>
        void IDisposable.Dispose()
        {
            if (SbeEditState != null)
            {
                SbeEditState.OnSbeFormSubmit -= OnUpdateFormRequest;
            }
        }

        private TaskCompletionSource<Silver.Core.SilverActionResult> taskCompletion;
        /// <summary>
        /// Result of the latest completion; a new one is built on each finish or cancel.
        /// </summary>
        private Silver.Core.SilverActionResult SilverActionResult;

        [Inject] IServiceProvider serviceProvider { get; set; } = null;
        [Inject] ISolutionService solutionService { get; set; } = null;

    }
}
