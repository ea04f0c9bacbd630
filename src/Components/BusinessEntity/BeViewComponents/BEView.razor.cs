/*
 * Drives a view that edits one business-entity record held in a cascaded SbeEditState. It attaches
 * handlers to that state's events; each handler either opens a confirmation prompt (save, delete)
 * or works through the controller and action services directly. Saves upsert the record and then
 * run the OnCreate or OnUpdate event action, and successful deletes run OnDelete. The parent hears
 * about finished work through OnCompelete. Copy actions build a new entity in another controller,
 * map chosen properties across, and wrap that entity in its own CopyActionEditState for editing.
 */
using Microsoft.AspNetCore.Components;
using Silver.BusinessControllers;
using Silver.BusinessEntities;
using Silver.Configuration;
using Silver.Models;
using Silver.Models.Actions;
using Silver.Models.Template;
using Silver.Blazor.ExtendedServices;
using Silver.Services;
using Silver.Core;



namespace Silver.Blazor.Components.BusinessEntity.BeViewComponents
{
    public partial class BEView
    {
        /// <summary>
        /// Text and state of the single confirmation prompt. ConfirmFormSubmit and ConfirmDelete
        /// fill these fields, set confirmationType to the pending kind and then set
        /// showConfirmation. Save, Discard, Delete and Cancel set showConfirmation back to false.
        /// </summary>
        private string confirmationMessage = "";
        private string confirmationTitle = "";
        private string confirmationOkMessage = "";
        private string confirmationCancelMessage = "Cancel";
        private bool showConfirmation = false;
        private ConfirmationType confirmationType;
        private bool IsLoading = true;
        /// <summary>
        /// Edit state that the handlers were last attached to. OnParametersSet compares it by
        /// reference, so a different cascaded state gets its own handlers.
        /// </summary>
        private SbeEditState? subscribedEditState;
        [Inject]
        private ISolutionService solutionService { get; set; } = null!;
        [Inject]
        private IServiceProvider serviceProvider { get; set; } = null!;
        [Inject]
        private IActionService actionService { get; set; } = null!;

        [Inject]
        private IUserService userService { get; set; } = null!;
        [Inject]
        private IControllerService controllerService { get; set; } = null!;
        /// <summary>
        /// Refilled after an extended method or a delete with the errors from that call; an empty
        /// list means that call reported none.
        /// </summary>
        public Core.Errors errors { get; set; }
        /// <summary>
        /// Target controller and new entity built by RunCopyAction. Each run of a copy action
        /// replaces them.
        /// </summary>
        private SilverCopyAction SelectedCopyAction { get; set; } = null!;
        private SilverBusinessController SelectedCopyActionBC { get; set; } = null!;
        private SilverBusinessEntity SelectedCopyActionSbe { get; set; } = null!;
        [CascadingParameter(Name = "SbeEditState")]
        public SbeEditState SbeEditState { get; set; } = null!;
        /// <summary>
        /// Edit state for the copied entity, created anew and put in edit mode by each
        /// RunCopyAction.
        /// </summary>
        public SbeEditState CopyActionEditState { get; set; } = null!;
        [Parameter]
        public EventCallback<string> OnCompelete { get; set; }

        enum ConfirmationType { Save, Discard, Delete }

        /// <summary>
        /// Runs on every parameter set but adds handlers only once per edit state, so parent
        /// re-renders do not attach them again; loading ends only after the handlers are attached.
        /// </summary>
        protected override void OnParametersSet()
        {
            if (subscribedEditState != SbeEditState) { SubscribeToEvents(); subscribedEditState = SbeEditState; }
            IsLoading = false;
        }

        private void SubscribeToEvents()
        {
            SbeEditState.OnCopyActionClick += RunCopyAction;
            // These handlers go through InvokeAsync so their work runs on the component's
            // dispatcher, whichever thread raises the event.
            SbeEditState.OnDelete += () => { InvokeAsync(ConfirmDelete); };
            SbeEditState.OnSaveAndCopy += () => { InvokeAsync(SaveAndCopy); };
            SbeEditState.OnSaveAndNew += () => { InvokeAsync(SaveAndNew); };
            SbeEditState.OnSave += () => { ConfirmFormSubmit(); };
            SbeEditState.OnCopyActionClick += (SilverCopyAction silverCopyAction) => { RunCopyAction(silverCopyAction); };
            SbeEditState.OnCancelClick += async () => { await CancelEdit(); };
            SbeEditState.OnSbeChange += (sbeChanged) => { InvokeAsync(StateHasChanged); };
            SbeEditState.OnActionButtonClick += HandleActionButton;
            // Removing before adding keeps RunExtendedMethod attached at most once, even if
            // SubscribeToEvents runs again on the same edit state.
            SbeEditState.OnExtendedMethodClick -= RunExtendedMethod;
            SbeEditState.OnExtendedMethodClick += RunExtendedMethod;

        }

        private void ConfirmFormSubmit()
        {
            Console.WriteLine("ConfirmFormSubmit:BeView");
            // The wording depends on the record's mode. EditModes.New gives an Add prompt naming
            // the entity; any other mode gives an Update prompt.
            confirmationMessage = SbeEditState.Sbe.Data.EditMode == EditModes.New ? "Do you want to add this " + SbeEditState.Sbe.Name + "?" : "Do you confirm this update?";
            confirmationTitle = SbeEditState.Sbe.Data.EditMode == EditModes.New ? "Add Confirmation" : "Update confirmation!";
            confirmationOkMessage = SbeEditState.Sbe.Data.EditMode == EditModes.New ? "Add" : "Update";
            confirmationType = ConfirmationType.Save;
            showConfirmation = true;
            InvokeAsync(StateHasChanged);
        }
        /// <summary>Runs the method on the record and saves it; the page then reloads the record, or shows the errors.</summary>
        private void RunExtendedMethod(string methodName)
        {
            controllerService.ExecuteExtendedMethod(methodName, SbeEditState.Sbe, false, false);
            // The collection expression copies the controller's errors into a new list, so later
            // controller calls do not change what is shown.
            errors = [.. controllerService.Errors];
            if (errors.Count == 0)
                SbeEditState.RequestRefresh();
            else
                InvokeAsync(StateHasChanged);
        }
        private async Task CancelEdit()
        {
            // Edit mode is left before the parent is told. OnCompelete gets a null value here,
            // unlike the "saved" value that SaveAndReturn passes.
            SbeEditState.EditMode = false;
            await OnCompelete.InvokeAsync();
        }
        private void ConfirmDelete()
        {
            Console.WriteLine("ConfirmDelete:BeView");
            confirmationMessage = "Do you confirm to delete this item?";
            confirmationTitle = "Delete " + SbeEditState.Sbe.Name;
            confirmationOkMessage = "Delete";
            confirmationType = ConfirmationType.Delete;
            showConfirmation = true;
            InvokeAsync(StateHasChanged);
        }
        private async Task Save()
        {
            Console.WriteLine("Save:BeView");
            showConfirmation = false;
            // The mode is captured before the upsert, so the OnCreate or OnUpdate choice uses the
            // mode the record had when the user saved.
            EditModes editMode = SbeEditState.Sbe.Data.EditMode;
            // When UpdateOnConfirm is false nothing is persisted here, but the method still leaves
            // edit mode and clears the change flag.
            if (SbeEditState.UpdateOnConfirm)
            {
                await controllerService.UpsertSbeAsync(SbeEditState.Sbe, false, false);
                // Event actions run only when the upsert left no controller errors.
                if (controllerService.Errors.Count == 0)
                {
                  
                    if (editMode == EditModes.New)
                    {
                        await actionService.RunEventAction(SbeEditState.Solution, SbeEditState.Sbe, EventActionType.OnCreate);
                    }
                    else
                    {
                        await actionService.RunEventAction(SbeEditState.Solution, SbeEditState.Sbe, EventActionType.OnUpdate);
                    }
                }

            }
            SbeEditState.EditMode = false;
            SbeEditState.SetSbeChange(false);


        }
       

        private async Task SaveAndReturn()
        {
            await Save();
            // Passing "saved" lets the parent tell a save apart from the null value sent by
            // cancel, discard and delete.
            await OnCompelete.InvokeAsync("saved");
        }
        private async Task ReloadSbe()
        {
            // Replaces the edited entity with a fresh load by its identifier, which drops unsaved
            // edits; Discard depends on this.
            SbeEditState.Sbe = await controllerService.GetSbeAsync(SbeEditState.SilverBc, SbeEditState.Sbe.Data.EntityIdentifier);
        }

        private async Task SaveAndCopy()
        {
            // Validation comes first. An invalid form only re-renders to show its messages, and
            // nothing is saved.
            bool valid = await SbeEditState.ValidateForm();
            if (!valid) { await InvokeAsync(StateHasChanged); return; }
            await Save();
            // After the save, clearing the key and marking the entity New turns the same values
            // into a new record. For example, a saved record keeps every field but loses its key,
            // so the next Save runs OnCreate.
            SbeEditState.Sbe.Data.KeyProperty.Value = null;
            SbeEditState.Sbe.Data.EditMode = EditModes.New;
            SbeEditState.EditMode = true;
            await InvokeAsync(StateHasChanged);
        }
        private async Task SaveAndNew()
        {
            bool valid = await SbeEditState.ValidateForm();
            if (!valid) { await InvokeAsync(StateHasChanged); return; }
            await Save();
            // Unlike SaveAndCopy, this replaces the entity with a blank one from the controller
            // rather than reusing the saved values.
            SbeEditState.Sbe = await controllerService.GetNewSbe(SbeEditState.SilverBc);
            SbeEditState.EditMode = true;
            await InvokeAsync(StateHasChanged);
        }
        private async Task Discard()
        {
            // Reloading first drops unsaved edits. Then the change flag is cleared and the prompt
            // closed before the parent is told.
            await ReloadSbe();
            SbeEditState.SbeChanged = false;
            showConfirmation = false;
            StateHasChanged();
            await OnCompelete.InvokeAsync();

        }
        private async Task Delete()
        {
            // A failed delete shows its errors; the OnDelete event action and completion callback
            // run only after a successful one.
            SilverActionResult result = await controllerService.DeleteSbeAsync(SbeEditState.Sbe.Data, null, false, false);
            errors = [.. result.Errors];
            showConfirmation = false;
            await InvokeAsync(StateHasChanged);
            if (result.Result != SilverActionResult.SilverActionsResults.Success) return;
            await actionService.RunEventAction(SbeEditState.Solution, SbeEditState.Sbe, EventActionType.OnDelete);
            await OnCompelete.InvokeAsync();
        }

        private async Task Cancel()
        {
            // Closing the prompt without acting keeps the record marked as changed, so its edits
            // still count as pending.
            SbeEditState.SbeChanged = true;
            showConfirmation = false;
            await OnCompelete.InvokeAsync();
        }

        private void RunCopyAction(SilverCopyAction silverCopyAction)
        {
            Console.WriteLine("RunCopyAction:BeView");
            // Looks up the target controller by name and builds a blank entity from its main
            // entity configuration. The data object is instantiated separately and assigned to it.
            SelectedCopyActionBC = controllerService.GetController(silverCopyAction.TargetBusinessControllerName);
            SelectedCopyActionSbe = SelectedCopyActionBC.InstantiateSilverBusinessEntity(SelectedCopyActionBC.MainBusinessEntity.Configuration);
            SelectedCopyActionSbe.Data = SelectedCopyActionBC.InstantiateBusinessEntity(SelectedCopyActionBC.MainBusinessEntity.Data.Configuration, true);
            BeCard? newBeCard = null;
            // Fetch card template if configured for new Sbe
            if (SelectedCopyActionBC.MainBusinessEntity.Data.Configuration.CardTemplate != null)
            {
                SolutionConfigurations solutionConf = solutionService.GetSolutionConfigurations(SbeEditState.Solution);
                newBeCard = solutionConf.BusinessEntityCards.FirstOrDefault(x => x.ControlId.ToString() == SelectedCopyActionBC.MainBusinessEntity.Data.Configuration.CardTemplate);
            }
            // Populate values to the new sbe, changing mapped values
            foreach (var transform in silverCopyAction.Transformations)
            {
                // A transformation missing its source or target property name raises an error
                // notification and is skipped; the remaining transformations still run.
                if (transform.PropertyName == null || transform.PropertyName == "" || transform.TargetProperty == null || transform.TargetProperty == "")
                {
                    userService.SetNotification(new Notification() { Title = "Copy Action failed!", Message = "Transformation is not configured properly. please check the configuration", TypeOfNotification = INotification.NotificationType.Error });
                    continue;
                }
                BusinessEntityProperty newSbeProperty = SelectedCopyActionSbe.Data.Property(transform.TargetProperty);
                // Both the raw value and the lookup value are copied. For example, PropertyName
                // "A" with TargetProperty "B" copies A's value and lookup value into the new
                // entity's B.
                newSbeProperty.Value = SbeEditState.Sbe.Data.Property(transform.PropertyName).Value;
                newSbeProperty.LookUpValue = SbeEditState.Sbe.Data.Property(transform.PropertyName).LookUpValue;
                // UserInput decides how the field appears on the copy. "optional" shows it.
                // "required" makes it required and visible on both the property and its mapping.
                // "suppress" hides it, and "prohibited" makes it read-only on both. Any other
                // value leaves the field as built.
                switch (transform.UserInput)
                {
                    case "optional":
                        newSbeProperty.HideFromUI = false;
                        break;
                    case "required":
                        newSbeProperty.Required = newSbeProperty.Mapping.Input.Required = true;
                        newSbeProperty.HideFromUI = newSbeProperty.Mapping.HideFromUI = false;
                        break;
                    case "suppress":
                        newSbeProperty.HideFromUI = true;
                        break;
                    case "prohibited":
                        newSbeProperty.ReadOnly = newSbeProperty.Mapping.Input.ReadOnly = true;
                        break;
                }
            }
            // The copy gets its own edit state in edit mode, using the card found above, or null
            // when no template is configured or none matches.
            CopyActionEditState = new SbeEditState(SbeEditState.Solution, SelectedCopyActionBC, SelectedCopyActionSbe, newBeCard, serviceProvider);
            CopyActionEditState.EditMode = true;
            InvokeAsync(StateHasChanged);
        }

        private async void HandleActionButton(CardButton cb)
        {
            // The mode comes from the button. SaveCopy and SaveAndCopy both run SaveAndCopy, and a
            // mode with no case only re-renders.
            CardButton.BeViewButtonMode mode = cb.GetButtonMode();
            switch (mode)
            {
                case CardButton.BeViewButtonMode.Edit:
                    SbeEditState.EditMode = true;
                    break;
                case CardButton.BeViewButtonMode.Cancel:
                    await CancelEdit();
                    break;
                case CardButton.BeViewButtonMode.Delete:
                    ConfirmDelete();
                    break;
                case CardButton.BeViewButtonMode.SaveCopy:
                case CardButton.BeViewButtonMode.SaveAndCopy:
                    await SaveAndCopy();
                    break;
                case CardButton.BeViewButtonMode.SaveAndNew:
                    await SaveAndNew();
                    break;
                case CardButton.BeViewButtonMode.CopyAction:
                    // Finds the copy action by matching the button's ActionSource against the
                    // names of the current entity's configured copy actions.
                    SilverCopyAction copyAction = SbeEditState.Sbe.Configuration.CopyActions.FirstOrDefault(x => x.Name == cb.ActionSource);
                    RunCopyAction(copyAction);
                    break;

            }
            await InvokeAsync(StateHasChanged);
        }

    }
}
