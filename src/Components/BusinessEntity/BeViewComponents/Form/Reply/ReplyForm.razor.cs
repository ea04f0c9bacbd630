/*
 * Shows one reply through BeViewForm, with Save and Cancel buttons while editing and
 * permission-gated Edit, Delete and Reply buttons otherwise. Permissions come from the method
 * evaluator and are evaluated each time parameters are set. Save, Cancel and Edit change the
 * cascaded edit state and then call Reload on the captured form, so it switches between the
 * template view and the form. A successful delete and a Reply click are passed to the parent
 * through OnDelete and OnReplyClick.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Silver.Api.Security;
using Silver.Blazor.Components.BusinessEntity.BeViewComponents.ActionButtons;
using Silver.BusinessControllers;
using Silver.BusinessEntities;
using Silver.Core;
using Silver.Models.Addons.Enums.Reply;
using Silver.Models.Addons.Results;
using Silver.Models.EditModel;
using Silver.Models.EditModel.BusinessEntity;
using Silver.Services;
using Silver.Services.BusinessEntityModules;
using Silver.Services.BusinessEntityModules.Events;
using System.Security.Claims;

namespace Silver.Blazor.Components.BusinessEntity.BeViewComponents.Form.Reply
{
    public class ReplyForm: SilverSolutionComponentBase
    {
        /// <summary>
        /// Each flag starts false, so the button it guards stays hidden until the evaluator calls
        /// complete.
        /// </summary>
        private bool allowDelete = false;
        private bool allowEdit = false;
        private bool allowReply = false;
        /// <summary>
        /// Captured from the render tree; OnSave, OnCancel and OnEditClick call Reload on it, so
        /// the form must have rendered first.
        /// </summary>
        private BeViewForm form;
        /// <summary>
        /// Null until a save, and cleared again by Cancel; otherwise holds the errors from the last
        /// update.
        /// </summary>
        private List<Error> errors;

        [Inject]
        private IMethodEvaluator methodEvaluator { get; set; }

        [Inject]
        private IControllerService controllerService { get; set; }

        [CascadingParameter(Name = "ReplyConfiguration")]
        public ReplyModeConfiguration ReplyConfiguration { get; set; }
        
        
        [CascadingParameter(Name = "SbeEditState")]
        public ExtendedServices.SbeEditState SbeEditState { get; set; }
        
        [Parameter]
        public EventCallback OnDelete { get; set; }
        
        [Parameter]
        public EventCallback OnReplyClick { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<BeViewForm>(0);
            builder.AddComponentReferenceCapture(1, value => form = (BeViewForm)value);
            builder.CloseComponent();
            builder.AddMarkupContent(2, "\n");

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "upsert-buttons");

            // While editing, only Save and Cancel show; the permission flags apply only outside
            // edit mode.
            if (SbeEditState.EditMode)
            {
                builder.OpenElement(5, "button");
                builder.AddAttribute(6, "class", "btn btn-primary");
                builder.AddAttribute(7, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnSave));
                builder.AddContent(8, "Save");
                builder.CloseElement();
                builder.AddMarkupContent(9, "\n        ");
                builder.OpenElement(10, "button");
                builder.AddAttribute(11, "class", "btn btn-primary");
                builder.AddAttribute(12, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnCancel));
                builder.AddContent(13, "Cancel");
                builder.CloseElement();
            }
            else
            {
                if (allowEdit)
                {
                    builder.OpenElement(14, "button");
                    builder.AddAttribute(15, "class", "btn btn-sm");
                    builder.AddAttribute(16, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnEditClick));
                    builder.AddContent(17, "Edit");
                    builder.CloseElement();
                }

                if (allowDelete)
                {
                    builder.OpenElement(18, "button");
                    builder.AddAttribute(19, "class", "btn btn-sm");
                    builder.AddAttribute(20, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnDeleteClick));
                    builder.AddContent(21, "Delete");
                    builder.CloseElement();
                }

                if (allowReply)
                {
                    builder.OpenElement(22, "button");
                    builder.AddAttribute(23, "class", "btn btn-sm");
                    // Reply does no work here; it only forwards the click to the parent's
                    // OnReplyClick.
                    builder.AddAttribute(24, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnReplyClick.InvokeAsync()));
                    builder.AddContent(25, "Reply");
                    builder.CloseElement();
                }
            }

            builder.OpenComponent<BeViewActionButtons>(26);
            builder.AddComponentParameter(27, "ShowUserActionButtons", true);
            builder.CloseComponent();

            // Receives the errors from the last save; the list is null before any save and after
            // Cancel.
            builder.OpenComponent<General.ErrorsComponent>(28);
            builder.AddComponentParameter(29, "Errors", errors);
            builder.CloseComponent();

            builder.CloseElement();
        }

        /// <summary>
        /// Runs on every parameter update, so permissions are checked against whatever record the
        /// edit state holds at that time.
        /// </summary>
        protected override async Task OnParametersSetAsync()
        {
            // Yes/no if the reply can be deleted
            allowDelete = await methodEvaluator.EvaluateDelete(SbeEditState.SilverBc, SbeEditState.Sbe.Data);
            // Yes/no if the reply can be edited
            allowEdit = await methodEvaluator.EvaluateUpdate(SbeEditState.SilverBc, SbeEditState.Sbe.Data);
            // Only set allow to true, if the sub-reply is configured
            if (ReplyConfiguration.EnableInline)
            {
                // Yes/no if the reply can be added to a sub reply
                allowReply = await methodEvaluator.EvaluateCreate(SbeEditState.SilverBc, SbeEditState.Sbe.Data);
            }

        }

        /// <summary>
        /// Discards edits by fetching the stored record again by its key string and replacing Sbe
        /// on the same edit state object; BeViewForm keeps its subscriptions because the state
        /// reference does not change.
        /// </summary>
        private async Task OnCancel()
        {
            // Reload the stored sbe
            SilverBusinessEntity sbe = await controllerService.GetSbeAsync(SbeEditState.SilverBc, SbeEditState.Sbe.Data.KeyProperty.ValueToString);
            
            SbeEditState.EditMode = false;
            errors = null;
            SbeEditState.Sbe = sbe;
            await form.Reload();
        }
        /// <summary>
        /// The update's outcome is judged only by controllerService.Errors, read right after the
        /// call.
        /// </summary>
        private async Task OnSave()
        {
            // Update the sbe
            await controllerService.UpdateSbeAsync(SbeEditState.Sbe.Data);
            // Edit mode is left only when the update reported no errors; otherwise they are shown
            // and the unsaved changes stay editable.
            errors = [.. controllerService.Errors];
            // The collection expression copied the service's errors into a new list, so later
            // service calls do not change what is shown; any entry keeps edit mode on.
            if (errors.Count > 0)
            {
                return;
            }
            SbeEditState.EditMode = false;
            await form.Reload();
        }

        /// <summary>
        /// OnDelete is raised only when the result is Success; any other result leaves the form as
        /// it is and shows no error.
        /// </summary>
        private async Task OnDeleteClick()
        {
            var res = await controllerService.DeleteSbeAsync(SbeEditState.Sbe.Data);

            if (res.Result == SilverActionResult.SilverActionsResults.Success)
            {
                await this.OnDelete.InvokeAsync();
            }
        }

        /// <summary>
        /// Entering edit mode and reloading makes BeViewForm show inputs instead of the template
        /// view when a template applies.
        /// </summary>
        private async Task OnEditClick()
        {
            SbeEditState.EditMode = true;
            await form.Reload();
        }
    }
}
