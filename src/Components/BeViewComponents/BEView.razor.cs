/*
 * Shows one business entity record and the lists linked to it, either as a compact split view or
 * as tabs with the main form first and one tab per linked list. Each parameter set resets the
 * selection and edit state, derives a form id, fetches the controller once and, in compact mode,
 * binds every linked list; each render then rewrites the browser URL to match the record. Save,
 * discard and delete requests all go through one confirmation dialog, whose primary button depends
 * on confirmationType, and the accepted action is reported to the parent through OnSave, OnCancel
 * or OnSbeDelete. Picking a linked row or running a copy action opens a nested BEView in a modal
 * dialog, and that view's callbacks write back into this one. The controller, the changed flag,
 * the entity, the form id and the priority reach descendants as named cascading values.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Silver.BusinessControllers;
using Syncfusion.Blazor.Popups;
using Silver.Core;
using Silver.Utils;
using System;
using System.Net;
using System.Threading.Tasks;
using Microsoft.JSInterop;
using Silver.Services;
using System.Collections.Generic;
using System.Linq;
using Silver.BusinessEntities;
using Blazored.Modal.Services;
using Blazored.Modal;
using Silver.Blazor.UIElements;
using Silver.Extentions;
using Silver.Configuration;
using System.Net.Http.Json;
using Syncfusion.Blazor.Layouts;
using Syncfusion.Blazor.Navigations;
using Microsoft.AspNetCore.WebUtilities;
using global::Silver.Blazor.ExtendedServices;
using Syncfusion.Blazor.Charts;
using Microsoft.AspNetCore.Http;
using Silver.BusinessEntities.Sales.Basic;
using Blazored.LocalStorage;

namespace Silver.Blazor.Components.BeViewComponents
{
    /// <summary>
    /// Builds its UI directly in BuildRenderTree rather than from markup. It implements IDisposable
    /// so that the app-state change handler can be detached when the component is removed.
    /// </summary>
    public class BEView : ComponentBase, IDisposable
    {

        #region Injection section
        /// <summary>
        /// Source of the current URI. OnParametersSet reads the compactview flag from its query
        /// string, and SelectDefaultTab reads SelectedTab from it.
        /// </summary>
        [Inject]
        NavigationManager navigationManager { get; set; }
        /// <summary>
        /// UpdateUrl calls this to rewrite the browser address after each render.
        /// </summary>
        [Inject]
        ISilverJsHandler silverJsHandler { get; set; }

        [Inject]
        IModalService modalService { get; set; }

        /// <summary>
        /// Carries the success, warning and error notifications raised by copy actions.
        /// </summary>
        [Inject]
        IUserService userService { get; set; }

        /// <summary>
        /// Supplies controllers by name and performs the entity reads, upserts and deletes used
        /// here.
        /// </summary>
        [Inject]
        IControllerService controllerService { get; set; }
        /// <summary>
        /// Holds the compact view switch that picks the layout, the translation lookup and the
        /// change event that triggers re-rendering.
        /// </summary>
        [Inject]
        IAppState appState { get; set; }




        #endregion

        /// <summary>
        /// While false, the compact layout leaves out panes for linked lists that have no rows. The
        /// tab layout shows every list whatever its count.
        /// </summary>
        private bool showEmptyTables = false;
        /// <summary>
        /// Bound to the Visible attribute of the confirmation dialog. The Confirm methods set it,
        /// and Save, Discard and Cancel clear it.
        /// </summary>
        private bool showConfirmation = false;

        /// <summary>
        /// The title, message and OK text below are filled in by ConfirmFormSubmit, ConfirmDiscard
        /// or ConfirmDelete just before the dialog is shown. The cancel text keeps its initial
        /// value.
        /// </summary>
        private string confirmationTitle = "";
        private string confirmationOkMessage = "";
        private string confirmationCancelMessage = "Cancel";
        private string confirmationMessage = "";

        /// <summary>
        /// The row picked in a linked-list table. While it is non-null, a modal dialog holding a
        /// nested BEView for it is rendered. It is cleared on each parameter set, on deselection
        /// and after a sub-save.
        /// </summary>
        public SilverBusinessEntity SelectedSbe { get; set; }

        private SilverCopyAction SelectedCopyAction { get; set; }
        /// <summary>
        /// The controller of the copy target. It is kept so that OnCopyActionFormSubmit can create
        /// through it and then read its Errors.
        /// </summary>
        private SilverBusinessController SelectedCopyActionBC { get; set; }
        /// <summary>
        /// The new target entity built by RunCopyAction. While it is non-null, the copy dialog is
        /// rendered.
        /// </summary>
        private SilverBusinessEntity SelectedCopyActionSbe { get; set; }

        /// <summary>
        /// a flag to determin wether the fom should load in edit mode or readonly
        /// </summary>
        public bool EditMode { get; set; } = false;


        /// <summary>
        /// Replaced in OnParametersSet by the configuration name joined to the key value. For
        /// example, "Order" and key "42" give "Order42". It is cascaded to descendants as "FormId".
        /// </summary>
        private string formId { get; set; } = "BeViewForm";



        /// <summary>
        /// The record being shown. Parents set it, and RefreshMainSbe also overwrites it after
        /// reloading the entity.
        /// </summary>
        [Parameter] public SilverBusinessEntity MainSbe { get; set; }
        /// <summary>
        /// Fetched from controllerService by MainSbe's configuration name the first time parameters
        /// arrive, then reused. RefreshMainSbe swaps it for a freshly fetched controller.
        /// </summary>
        SilverBusinessController SilverBc { get; set; }

        /// <summary>
        /// Raised when the user leaves without saving, either directly or after confirming a
        /// discard.
        /// </summary>
        [Parameter]
        public EventCallback OnCancel { get; set; }

        /// <summary>
        /// Receives MainSbe once a save is confirmed. Persisting it is left to the parent.
        /// </summary>
        [Parameter]
        public EventCallback<SilverBusinessEntity> OnSave { get; set; }

        /// <summary>
        /// Receives the entity identifier after a successful delete.
        /// </summary>
        [Parameter]
        public EventCallback<string> OnSbeDelete { get; set; }

        /// <summary>
        /// Name of the linked list chosen through LinkedListItemClicked, or empty for the main
        /// view. It is reset on each parameter set.
        /// </summary>
        private string SelectedView { get; set; } = "";
       

        /// <summary>
        /// Reference captured from the BeViewPriorityRange in the header. It stays null until that
        /// component has rendered, and the code that reads it falls back to defaults while it is
        /// null.
        /// </summary>
        private BeViewPriorityRange PeriorityRange;
        private SilverToast SilverToastObj;
        private BEView SelectedSbeBeView;
        private BeViewForm BeViewFormObj;

        /// <summary>
        /// Reference to the nested BEView inside the copy dialog, captured at render time.
        /// </summary>
        private BEView SelectedCopyActionSbeBeView;

       

        /// <summary>
        /// Chooses which primary button the confirmation dialog renders and therefore which action
        /// an OK click runs.
        /// </summary>
        private ConfirmationType confirmationType;
        /// <summary>
        /// Set by SetSbeChange when the form reports an edit and cleared on each parameter set and
        /// on Discard. ConfirmDiscard checks it, and it is cascaded as "SbeChanged".
        /// </summary>
        public bool SbeChanged = false;
        /// <summary>
        /// Parsed from the compactview query parameter. The layout switch itself reads
        /// appState.CompactView.
        /// </summary>
        bool compactView = false;
        private enum ConfirmationType
        {
            Save,
            Discard,
            Delete
        }
        /// <summary>
        /// Re-renders whenever app state changes. The handler is removed on dispose, so appState
        /// does not keep this component reachable.
        /// </summary>
        protected override void OnInitialized()
        {
            appState.OnChange += OnAppStateChange;
        }

        private void OnAppStateChange() => StateHasChanged();

        public void Dispose()
        {
            appState.OnChange -= OnAppStateChange;
        }
        /// <summary>
        /// Runs whenever the parent supplies parameters, so a new or replaced MainSbe starts
        /// read-only with no open row dialog and no selected view.
        /// </summary>
        protected override void OnParametersSet()
        {
            var uri = navigationManager.Uri;
            var uriObj = new Uri(uri);
            var query = uriObj.Query;

            // ParseQuery accepts the query string with its leading question mark and returns a
            // dictionary of values.
            var queryParsed = QueryHelpers.ParseQuery(query);

            if (queryParsed.ContainsKey("compactview"))
            {
                // The comparison ignores case, so "?compactview=True" gives true and any other
                // value gives false. When the key is absent, the previous value is kept.
                compactView = queryParsed["compactview"].ToString().ToLower() == "true" ? true : false;
            }

            SelectedSbe = null;
            EditMode = false;
            SelectedView = "";
            // With no entity, the form id, controller and edit mode are left as they are, and
            // BuildRenderTree renders nothing.
            if (MainSbe != null)
            {
                formId = MainSbe.Configuration.Name + MainSbe.Data.KeyProperty.ValueToString;
                SbeChanged = false;
                // Only the first parameter set fetches the controller, so later entities reuse the
                // same controller instance.
                if (SilverBc == null)
                {
                    SilverBc = controllerService.GetController(MainSbe.Configuration.Name);
                }

                // A record in Add mode opens straight into edit mode, because there is nothing yet
                // to view read-only.
                if (MainSbe.Data.EditMode == EditModes.Add)
                {
                    EditMode = true;
                }
            }


            // The compact layout shows every linked list at once, so all of them are bound up
            // front. A record still being added is skipped, since its key has nothing linked yet.
            if(appState.CompactView && MainSbe.Data.EditMode != EditModes.Add)
            {
                DatabindAllLinkedListTables();
            }
           
            base.OnParametersSet();
        }

        protected async override Task OnAfterRenderAsync(bool firstRender)
        {
            // Runs after every render, including re-renders, so the address bar keeps following
            // the entity shown here.
            await UpdateUrl();

            
        }

        /// <summary>
        /// dashboardLayout is never assigned a reference in this render tree, so the refresh is
        /// skipped while it is null.
        /// </summary>
        public async Task RefreshDashboard()
        {
            if (dashboardLayout != null)
                await dashboardLayout.Refresh();
        }

        /// <summary>
        /// Storing the row is enough. The next render sees a non-null SelectedSbe and opens the row
        /// dialog.
        /// </summary>
        private void OnItemSelection(SilverBusinessEntity sbe)
        {
            SelectedSbe = sbe;
        }


        /// <summary>
        /// Clearing the target removes the copy dialog from the tree. The nested BEView had
        /// rewritten the URL for its own entity, so the URL is rewritten again for this record.
        /// </summary>
        private async Task OnCopyActionDialogClosed()
        {
            SelectedCopyActionSbe = null;
            await UpdateUrl();
        }
        /// <summary>
        /// Used by the row dialog's Closed event and by the nested view's OnCancel, so closing
        /// either way drops the dialog on the next render.
        /// </summary>
        private void OnDeselection()
        {
            SelectedSbe = null;
        }

        /// <summary>
        /// Returns 1 until the priority range component has rendered and been captured, then
        /// returns whatever priority it holds.
        /// </summary>
        public int GetPriority()
        {
            if (PeriorityRange == null)
                return 1;
            return PeriorityRange.Priority;
        }

        /// <summary>
        /// Builds the URL for an added record from its filled, visible properties. For example,
        /// Name "Customer" with City "New York" gives "/new/Customer?City=New+York", because
        /// WebUtility.UrlEncode turns spaces into plus signs. An existing record gives
        /// "/{Name}?id={key}".
        /// </summary>
        private async Task UpdateUrl()
        {
            if (MainSbe.Data.EditMode == EditModes.Add)
            {
                var itemsC = new List<string>();
                // Visibility uses the current priority. When no priority range is captured yet,
                // the mandatory-only flag passed is true.
                foreach (var prty in MainSbe.Data.Properties.Where(x=> 
                x.ValueToString != "" && 
                x.IsVisible(MainSbe.Data, GetPriority(), PeriorityRange == null || PeriorityRange.MandatoryOnly)).ToList())
                {
                    itemsC.Add(prty.Base.Name + "=" + WebUtility.UrlEncode(prty.ValueToString));
                }

                // The question mark is added only when at least one pair exists, so an empty new
                // record yields "/new/Customer".
                await silverJsHandler.UpdateUrl($"/new/{MainSbe.Name}{(itemsC.Count > 0 ? "?" : "")}{String.Join('&', itemsC)}");

            }
            else
            {

                await silverJsHandler.UpdateUrl($"/{MainSbe.Name}?id={MainSbe.Data.KeyProperty.ValueToString}");
            }
        }


        /// <summary>
        /// Wired to the nested row view's OnSbeDelete. The identifier it sends is ignored, and the
        /// method only closes the row dialog.
        /// </summary>
        private void OnItemDelete()
        {
            OnDeselection();
        }

        /// <summary>
        /// Bound to the Save confirmation button. It hides the dialog, returns the form to
        /// read-only and hands the entity to the parent. In nested dialogs, that parent handler is
        /// SaveSubSbe or OnCopyActionFormSubmit.
        /// </summary>
        private async Task Save()
        {
            showConfirmation = false;
            EditMode = false;
            await OnSave.InvokeAsync(MainSbe);
        }

        /// <summary>
        /// With pending edits, it shows the confirmation dialog in Discard mode and leaves the rest
        /// to the Discard button. With no edits, the parent is told to cancel at once.
        /// </summary>
        public async Task ConfirmDiscard()
        {
            if (SbeChanged)
            {
                confirmationMessage = $"There are pending changes.are you sure you want to cancel the changes ?";
                confirmationTitle = "Changes pending!";
                confirmationOkMessage = "Discard";
                confirmationType = ConfirmationType.Discard;
                showConfirmation = true;
            }
            else
            {
                await OnCancel.InvokeAsync();
                StateHasChanged();
            }
        }

        /// <summary>
        /// Clears the changed flag before notifying the parent, so a re-render during the callback
        /// no longer cascades pending changes.
        /// </summary>
        private async Task Discard()
        {
            SbeChanged = false;
            showConfirmation = false;
            await OnCancel.InvokeAsync();
            StateHasChanged();
        }




        /// <summary>
        /// Raised by the form once it has validated. Nothing is saved here; the text depends on the
        /// entity's edit mode. For example, Add on "Invoice" gives "Do you want to add this
        /// Invoice?" with an "Add" button, and any other mode asks to confirm an update.
        /// </summary>
        private void ConfirmFormSubmit(IBusinessEntity be)
        {
            confirmationMessage = be.EditMode == EditModes.Add ? "Do you want to add this " + MainSbe.Name + "?" : "Do you confirm this update?";
            confirmationTitle = be.EditMode == EditModes.Add ? "Add Confirmation" : "Update confirmation!";
            confirmationOkMessage = be.EditMode == EditModes.Add ? "Add" : "Update";
            confirmationType = ConfirmationType.Save;
            showConfirmation = true;
        }

        /// <summary>
        /// Only prepares the dialog. The delete itself runs in Delete when the user confirms.
        /// </summary>
        private void ConfirmDelete()
        {
            confirmationMessage = "Do you confirm to delete this item?";
            confirmationTitle = "Delete " + MainSbe.Name;
            confirmationOkMessage = "Delete";
            confirmationType = ConfirmationType.Delete;
            showConfirmation = true;

        }

        /// <summary>
        /// The delete is called without commit and without reload. The parent gets the entity
        /// identifier and decides what follows. The parent is notified only when the delete
        /// succeeded.
        /// </summary>
        private async Task Delete()
        {
            // The synchronous DeleteSbe result is wrapped and awaited. commit and reloadSbe are
            // both false, so neither a commit nor a reload is requested from the controller here.
            var result = await Task.FromResult(controllerService.DeleteSbe(MainSbe.Data, commit: false, reloadSbe: false));
            if (result.Result == SilverActionResult.SilverActionsResults.Success)
                await OnSbeDelete.InvokeAsync(MainSbe.Data.EntityIdentifier);
        }

        /// <summary>
        /// Shared cancel button for all three confirmation kinds. It closes the dialog and sets
        /// SbeChanged to true, so a later ConfirmDiscard asks again.
        /// </summary>
        private void Cancel()
        {
            SbeChanged = true;
            showConfirmation = false;
        }
        /// <summary>
        /// Returns to the main view by clearing the selected linked-list name, then re-renders.
        /// </summary>
        private void MainViewClicked()
        {
            SelectedView = "";
            StateHasChanged();
        }

        /// <summary>
        /// Looks up the linked list by configuration name to get its Index, then binds that list.
        /// When no list has that name, FirstOrDefault returns null and reading Index throws a
        /// NullReferenceException.
        /// </summary>
        private void LinkedListItemClicked(string linkedItemName)
        {
            SelectedView = linkedItemName;
            var i = MainSbe.LinkedLists.Where(x => x.Configuration.Name == linkedItemName).FirstOrDefault<SilverBusinessEntityList>().Index;
            // Same two-step bind as DatabindLinkedList: a selective bind for the main record's
            // key, then the bind of the list at the given index.
            SilverBc.DataBindSelective(MainSbe.Data.KeyProperty.ValueToString, MainSbe.Name);
            SilverBc.DataBindLinkedList(MainSbe.Data.KeyProperty.ValueToString, MainSbe.Name, i);
            StateHasChanged();
        }

        /// <summary>
        /// Called after a copy action has created a record. It re-fetches the controller by name,
        /// reloads the main entity by its key and puts the result in both the controller and
        /// MainSbe, so the cascaded entity and the linked lists pick up the new row.
        /// </summary>
        private void RefreshMainSbe()
        {
            SilverBc = controllerService.GetController(SilverBc.Name);

            SilverBc.MainBusinessEntity = controllerService.GetSbe(SilverBc, MainSbe.Data.KeyProperty.ValueToString);
            MainSbe = SilverBc.MainBusinessEntity;

            // Same rule as in OnParametersSet: in the compact layout, every list of a reloaded
            // existing record is rebound.
            if(appState.CompactView && MainSbe.Data.EditMode != EditModes.Add)
            {
                DatabindAllLinkedListTables();
            }

            // The re-render is queued through InvokeAsync on the component's dispatcher and is not
            // awaited.
            InvokeAsync(() => StateHasChanged());
        }

        /// <summary>
        /// Tab 0 is the main form, and tab n shows linked list n-1. For example, selecting index 2
        /// binds LinkedLists[1]. In the tab layout, lists are bound only when their tab is
        /// selected.
        /// </summary>
        private void TabSelected(SelectEventArgs arg)
        {
            if(arg.SelectedIndex > 0)
            {
                DatabindLinkedList(arg.SelectedIndex - 1);
            }

        }

        /// <summary>
        /// The loop count comes from the controller's main entity. DatabindLinkedList indexes into
        /// that same collection.
        /// </summary>
        private void DatabindAllLinkedListTables()
        {
            for (int i = 0; i < SilverBc.MainBusinessEntity.LinkedLists.Count; i++)
            {
                DatabindLinkedList(i);
            }
        }

        /// <summary>
        /// Each bind first runs DataBindSelective on the main record's key and name, then
        /// DataBindLinkedList for the list at the index.
        /// </summary>
        private void DatabindLinkedList(int index)
        {
            SilverBc.DataBindSelective(MainSbe.Data.KeyProperty.ValueToString, MainSbe.Name);
            SilverBc.DataBindLinkedList(MainSbe.Data.KeyProperty.ValueToString, MainSbe.Name, index);
        }

        /// <summary>
        /// Captured from the SfTab in the tab layout. It is used to select a tab programmatically.
        /// </summary>
        SfTab tabsObj;
        /// <summary>
        /// Handles the tab control's Created event. When the query holds SelectedTab, every linked
        /// list whose configuration name matches exactly is selected at i + 1 to skip the main tab.
        /// For example, "?SelectedTab=Lines" with Lines at index 0 selects tab 1.
        /// </summary>
        private async Task SelectDefaultTab()
        {
            var tabName = "SelectedTab";
            var uri = navigationManager.Uri;
            var uriObj = new Uri(uri);
            var query = uriObj.Query;

            var queryParsed = QueryHelpers.ParseQuery(query);

            if (queryParsed.ContainsKey(tabName))
            {
                for (int i = 0; i < SilverBc.MainBusinessEntity.LinkedLists.Count; i++)
                {
                    if (SilverBc.MainBusinessEntity.LinkedLists[i].Configuration.Name == queryParsed[tabName])
                    {
                        await tabsObj.Select(i + 1);
                    }
                }
            }
        }

       

        /// <summary>
        /// Prepares a new entity for the copy target's controller and fills it from this record.
        /// Setting SelectedCopyActionSbe makes the next render open a nested BEView for it. That
        /// view's save is routed to OnCopyActionFormSubmit.
        /// </summary>
        private void RunCopyAction(SilverCopyAction silverCopyAction)
        {
            SelectedCopyActionBC = controllerService.GetController(silverCopyAction.TargetBusinessControllerName);
            SelectedCopyActionSbe = SelectedCopyActionBC.InstantiateSilverBusinessEntity(SelectedCopyActionBC.MainBusinessEntity.Configuration);
            SelectedCopyActionSbe.Data = SelectedCopyActionBC.InstantiateBusinessEntity(SelectedCopyActionBC.MainBusinessEntity.Data.Configuration, true);
            foreach(var widget in silverCopyAction.Transformations)
            {
                // A transformation missing its source or target name raises an error notification
                // and is skipped. The remaining transformations still run, and the dialog still
                // opens.
                if(widget.PropertyName == null || widget.PropertyName == "" || widget.TargetProperty == null || widget.TargetProperty == "")
                {
                    userService.SetNotification(new Notification()
                    {
                        Title = "Copy Action failed!",
                        Message = $"Transformation is not configured properly. please check the configuration",
                        TypeOfNotification = INotification.NotificationType.Error
                    });
                    continue;
                }

                // Copies both the raw value and the lookup value from the named source property to
                // the target property.
                var lpt = SelectedCopyActionSbe.Data.Property(widget.TargetProperty);
                lpt.Value = MainSbe.Data.Property(widget.PropertyName).Value;
                lpt.LookUpValue = MainSbe.Data.Property(widget.PropertyName).LookUpValue;

                // UserInput shapes the target field. "optional" shows it; "required" shows it and
                // marks it required; "suppress" hides it; "prohibited" makes it read-only. Any
                // other value leaves the field as instantiated. Each setting is written to both
                // the property and its Mapping.
                switch (widget.UserInput)
                {
                    case "optional":
                        lpt.HideFromUI = lpt.Mapping.HideFromUI = false;
                        break;
                    case "required":
                        lpt.Mapping.Input.Required = lpt.Required = true;
                        lpt.HideFromUI = lpt.Mapping.HideFromUI = false;
                        break;
                    case "suppress":
                        lpt.HideFromUI = lpt.Mapping.HideFromUI = true;
                        break;
                    case "prohibited":
                        lpt.Mapping.Input.ReadOnly = lpt.ReadOnly = true;
                        break;
                }

            }
           

        }



        /// <summary>
        /// Only entities in Add mode are handled, and others are ignored. The copy dialog is
        /// removed before errors are checked, so it closes on failure as well as success.
        /// </summary>
        private void OnCopyActionFormSubmit(SilverBusinessEntity updatedCopyActionSbe)
        {
            if(updatedCopyActionSbe.Data.EditMode == EditModes.Add)
            {
                SelectedCopyActionBC.Create(updatedCopyActionSbe.Data);
                SelectedCopyActionSbe = null;
                if(SelectedCopyActionBC.Errors.Count > 0)
                {
                    // Only the first controller error is shown, inside a warning. The main record
                    // is then left without a reload.
                    this.userService.SetNotification(new Core.Notification {
                        Title = "Operation Failed",
                        Message = updatedCopyActionSbe.Name + " creation for " + MainSbe.Name + " failed! " + SelectedCopyActionBC.Errors[0].Message,
                        TypeOfNotification = INotification.NotificationType.Warning
                    });

                    return;
                }

                userService.SetNotification(new Core.Notification
                {
                    Title = "Operation succeded",
                    Message = updatedCopyActionSbe.Name + " is created Successfully!",
                    TypeOfNotification = INotification.NotificationType.Success
                });

                // On success, the main record is reloaded so the new linked row appears in its
                // lists.
                RefreshMainSbe();
            }

            
        }

        /// <summary>
        /// Wired to the form's OnSbeChange. The re-render pushes the new SbeChanged value down
        /// through its cascading value.
        /// </summary>
        private void SetSbeChange()
        {
            SbeChanged = true;
            StateHasChanged();
        }

        /// <summary>
        /// Target of the nested row view's OnSave. The edited row is upserted with commit and
        /// reload both false, then the row dialog is closed.
        /// </summary>
        private async Task SaveSubSbe(SilverBusinessEntity sbe)
        {
            await controllerService.UpsertSbeAsync(sbe, commit: false, reloadSbe: false);
            SelectedSbe = null;
        }

        /// <summary>
        /// Field for a dashboard layout reference, checked for null in RefreshDashboard.
        /// </summary>
        SfDashboardLayout dashboardLayout;
        /// <summary>
        /// Renders nothing until MainSbe is set. Otherwise, five named cascading values wrap the
        /// content: controller, changed flag, entity, form id and priority. Each sequence number is
        /// a constant tied to its call site so the renderer's diff can match frames between
        /// renders, so any added call needs its own fixed number.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (MainSbe == null)
                return;

            builder.OpenComponent<CascadingValue<SilverBusinessController>>(0);
            builder.AddAttribute(1, "Value", SilverBc);
            builder.AddAttribute(2, "Name", "SilverBc");
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(bcContent =>
            {
                bcContent.OpenComponent<CascadingValue<bool>>(4);
                bcContent.AddAttribute(5, "Value", SbeChanged);
                bcContent.AddAttribute(6, "Name", "SbeChanged");
                bcContent.AddAttribute(7, "ChildContent", (RenderFragment)(changedContent =>
                {
                    changedContent.OpenComponent<CascadingValue<SilverBusinessEntity>>(8);
                    changedContent.AddAttribute(9, "Value", MainSbe);
                    changedContent.AddAttribute(10, "Name", "MainSbe");
                    changedContent.AddAttribute(11, "ChildContent", (RenderFragment)(sbeContent =>
                    {
                        sbeContent.OpenComponent<CascadingValue<string>>(12);
                        sbeContent.AddAttribute(13, "Value", formId);
                        sbeContent.AddAttribute(14, "Name", "FormId");
                        sbeContent.AddAttribute(15, "ChildContent", (RenderFragment)(formContent =>
                        {
                            // The priority is recomputed on every render from the captured range,
                            // so it is 1 on the first render.
                            formContent.OpenComponent<CascadingValue<int>>(16);
                            formContent.AddAttribute(17, "Value", GetPriority());
                            formContent.AddAttribute(18, "Name", "Periority");
                            formContent.AddAttribute(19, "ChildContent", (RenderFragment)(content =>
                            {
                                // appState.CompactView picks between the split layout and the tab
                                // layout. The row, copy and confirmation dialogs and the toast
                                // follow in both cases.
                                if (appState.CompactView)
                                {
                                    content.OpenElement(20, "div");
                                    content.AddAttribute(21, "class", "sbe-container");
                                    content.OpenElement(22, "div");
                                    content.AddAttribute(23, "class", "container-fluid beview-container");
                                    content.OpenElement(24, "div");
                                    content.AddAttribute(25, "class", "beview-header d-flex align-items-center");
                                    // The priority range re-renders this component when its value
                                    // changes, so the priority and the RequiredOnly flag are
                                    // recomputed.
                                    content.OpenComponent<BeViewPriorityRange>(26);
                                    content.AddAttribute(27, "OnValueChange", EventCallback.Factory.Create(this, StateHasChanged));
                                    content.AddComponentReferenceCapture(28, reference => PeriorityRange = (BeViewPriorityRange)reference);
                                    content.CloseComponent();
                                    content.CloseElement();
                                    content.AddMarkupContent(29, "\r\n\r\n                                    <hr>\r\n                                    ");
                                    content.OpenElement(30, "div");
                                    content.AddAttribute(31, "class", "beview-form mt-2 beview-height");
                                    content.OpenComponent<SfSplitter>(32);
                                    content.AddAttribute(33, "Height", "100%");
                                    content.AddAttribute(34, "Width", "100%");
                                    content.AddAttribute(35, "CssClass", "border-0");
                                    content.AddAttribute(36, "ChildContent", (RenderFragment)(splitter =>
                                    {
                                        splitter.OpenComponent<SplitterPanes>(37);
                                        splitter.AddAttribute(38, "ChildContent", (RenderFragment)(panes =>
                                        {
                                            panes.OpenComponent<SplitterPane>(39);
                                            panes.AddAttribute(40, "Size", "50%");
                                            panes.AddAttribute(41, "ContentTemplate", (RenderFragment)(formPane =>
                                            {
                                                formPane.OpenComponent<BeViewForm>(42);
                                                formPane.AddAttribute(43, "OnFormValidate", EventCallback.Factory.Create<IBusinessEntity>(this, ConfirmFormSubmit));
                                                formPane.AddAttribute(44, "EditMode", EditMode);
                                                // False until the priority range reference has been
                                                // captured.
                                                formPane.AddAttribute(45, "RequiredOnly", PeriorityRange != null && PeriorityRange.MandatoryOnly);
                                                formPane.AddAttribute(46, "OnSbeChange", EventCallback.Factory.Create(this, SetSbeChange));
                                                formPane.CloseComponent();
                                            }));
                                            panes.CloseComponent();
                                            // The right-hand pane of linked lists is added only
                                            // for an existing record that has at least one linked
                                            // list.
                                            if (SilverBc.MainBusinessEntity.LinkedLists.Count > 0 && MainSbe.Data.EditMode != EditModes.Add)
                                            {
                                                panes.OpenComponent<SplitterPane>(47);
                                                panes.AddAttribute(48, "ContentTemplate", (RenderFragment)(listsPane =>
                                                {
                                                    listsPane.OpenComponent<SfSplitter>(49);
                                                    listsPane.AddAttribute(50, "Width", "100%");
                                                    listsPane.AddAttribute(51, "Height", "100%");
                                                    listsPane.AddAttribute(52, "CssClass", "border-0");
                                                    listsPane.AddAttribute(53, "Orientation", Syncfusion.Blazor.Layouts.Orientation.Vertical);
                                                    listsPane.AddAttribute(54, "ChildContent", (RenderFragment)(listsSplitter =>
                                                    {
                                                        listsSplitter.OpenComponent<SplitterPanes>(55);
                                                        listsSplitter.AddAttribute(56, "ChildContent", (RenderFragment)(listPanes =>
                                                        {
                                                            // One vertical pane per linked list. Empty lists get
                                                            // no pane unless showEmptyTables is true.
                                                            foreach (var linkedList in SilverBc.MainBusinessEntity.LinkedLists)
                                                            {
                                                                if (linkedList.Count > 0 || showEmptyTables)
                                                                {
                                                                    listPanes.OpenComponent<SplitterPane>(57);
                                                                    listPanes.AddAttribute(58, "CssClass", "p-2");
                                                                    listPanes.AddAttribute(59, "ChildContent", (RenderFragment)(listPane =>
                                                                    {
                                                                        listPane.OpenElement(60, "h5");
                                                                        listPane.AddAttribute(61, "class", "col-12 py-3 bg-verylightgray border-lightgray border-bottom border-top d-block");
                                                                        listPane.AddContent(62, appState.Translate(linkedList.Configuration.UiName));
                                                                        listPane.CloseElement();
                                                                        // Inside a pane, a list with rows gets a table, and
                                                                        // an empty list shown only because of
                                                                        // showEmptyTables gets an info alert instead.
                                                                        if (linkedList.Count > 0)
                                                                        {
                                                                            listPane.OpenComponent<SbelTable>(63);
                                                                            listPane.AddAttribute(64, "SbelIsGiven", true);
                                                                            listPane.AddAttribute(65, "Sbel", linkedList);
                                                                            listPane.AddAttribute(66, "OnItemSelection", EventCallback.Factory.Create<SilverBusinessEntity>(this, OnItemSelection));
                                                                            // Keying by the list instance makes the renderer
                                                                            // keep each table component tied to its own list.
                                                                            listPane.SetKey(linkedList);
                                                                            listPane.CloseComponent();
                                                                        }
                                                                        else
                                                                        {
                                                                            listPane.OpenElement(67, "div");
                                                                            listPane.AddAttribute(68, "class", "alert alert-info m-5");
                                                                            listPane.AddAttribute(69, "role", "alert");
                                                                            listPane.AddContent(70, string.Format(appState.Translate("No {0} records for this item..."), linkedList.Configuration.UiName));
                                                                            listPane.CloseElement();
                                                                        }
                                                                    }));
                                                                    listPanes.CloseComponent();
                                                                }
                                                            }
                                                        }));
                                                        listsSplitter.CloseComponent();
                                                    }));
                                                    listsPane.CloseComponent();
                                                }));
                                                panes.CloseComponent();
                                            }
                                        }));
                                        splitter.CloseComponent();
                                    }));
                                    content.CloseComponent();
                                    content.CloseElement();
                                    content.AddMarkupContent(71, "\r\n\r\n                                    ");
                                    content.OpenElement(72, "div");
                                    content.AddAttribute(73, "class", "beview-footer border-right mr-3 pr-3");
                                    // The action buttons trigger copy actions, ask for delete
                                    // confirmation and toggle edit mode.
                                    content.OpenComponent<BeViewActionButtons>(74);
                                    content.AddAttribute(75, "OnCopyActionClick", EventCallback.Factory.Create<SilverCopyAction>(this, RunCopyAction));
                                    content.AddAttribute(76, "OnDeleteClick", EventCallback.Factory.Create(this, ConfirmDelete));
                                    // The lambda only sets EditMode. Because the callback targets
                                    // this component, invoking it also re-renders it, so the form
                                    // receives the new value.
                                    content.AddAttribute(77, "OnEditModeChange", EventCallback.Factory.Create<bool>(this, (bool value) => EditMode = value));
                                    content.CloseComponent();
                                    content.CloseElement();
                                    content.CloseElement();
                                    content.CloseElement();
                                }
                                else
                                {
                                    // Tab layout. Selecting a tab binds its list, and creating the
                                    // control may preselect a tab from the query string.
                                    content.OpenComponent<SfTab>(78);
                                    content.AddAttribute(79, "ChildContent", (RenderFragment)(tab =>
                                    {
                                        tab.OpenComponent<TabEvents>(80);
                                        tab.AddAttribute(81, "Selected", EventCallback.Factory.Create<Syncfusion.Blazor.Navigations.SelectEventArgs>(this, TabSelected));
                                        tab.AddAttribute(82, "Created", EventCallback.Factory.Create<object>(this, SelectDefaultTab));
                                        tab.CloseComponent();
                                        tab.AddMarkupContent(83, "\r\n                                ");
                                        tab.OpenComponent<TabAnimationSettings>(84);
                                        tab.AddAttribute(85, "ChildContent", (RenderFragment)(animation =>
                                        {
                                            animation.OpenComponent<TabAnimationPrevious>(86);
                                            animation.AddAttribute(87, "Effect", Syncfusion.Blazor.AnimationEffect.FadeIn);
                                            animation.CloseComponent();
                                            animation.AddMarkupContent(88, "\r\n\r\n                                    ");
                                            animation.OpenComponent<TabAnimationNext>(89);
                                            animation.AddAttribute(90, "Effect", Syncfusion.Blazor.AnimationEffect.FadeIn);
                                            animation.CloseComponent();
                                        }));
                                        tab.CloseComponent();
                                        tab.AddMarkupContent(91, "\r\n                                ");
                                        tab.OpenComponent<TabItems>(92);
                                        tab.AddAttribute(93, "ChildContent", (RenderFragment)(items =>
                                        {
                                            // The first tab always holds the main form, headed by
                                            // the entity's name, which is why list tab indexes are
                                            // offset by one.
                                            items.OpenComponent<TabItem>(94);
                                            items.AddAttribute(95, "ChildContent", (RenderFragment)(header =>
                                            {
                                                header.OpenComponent<TabHeader>(96);
                                                header.AddAttribute(97, "Text", MainSbe.Name);
                                                header.CloseComponent();
                                            }));
                                            items.AddAttribute(98, "ContentTemplate", (RenderFragment)(mainTab =>
                                            {
                                                mainTab.OpenElement(99, "div");
                                                mainTab.AddAttribute(100, "class", "sbe-container");
                                                mainTab.OpenElement(101, "div");
                                                mainTab.AddAttribute(102, "class", "container-fluid beview-container");
                                                mainTab.OpenElement(103, "div");
                                                mainTab.AddAttribute(104, "class", "beview-header d-flex align-items-center");
                                                mainTab.OpenComponent<BeViewPriorityRange>(105);
                                                mainTab.AddAttribute(106, "OnValueChange", EventCallback.Factory.Create(this, StateHasChanged));
                                                mainTab.AddComponentReferenceCapture(107, reference => PeriorityRange = (BeViewPriorityRange)reference);
                                                mainTab.CloseComponent();
                                                mainTab.CloseElement();
                                                mainTab.AddMarkupContent(108, "\r\n\r\n                                                    <hr>\r\n                                                    ");
                                                mainTab.OpenElement(109, "div");
                                                mainTab.AddAttribute(110, "class", "beview-form mt-2");
                                                mainTab.OpenComponent<BeViewForm>(111);
                                                mainTab.AddAttribute(112, "OnFormValidate", EventCallback.Factory.Create<IBusinessEntity>(this, ConfirmFormSubmit));
                                                mainTab.AddAttribute(113, "EditMode", EditMode);
                                                mainTab.AddAttribute(114, "RequiredOnly", PeriorityRange != null && PeriorityRange.MandatoryOnly);
                                                mainTab.AddAttribute(115, "OnSbeChange", EventCallback.Factory.Create(this, SetSbeChange));
                                                mainTab.CloseComponent();
                                                mainTab.CloseElement();
                                                mainTab.AddMarkupContent(116, "\r\n                                                    ");
                                                mainTab.OpenElement(117, "div");
                                                mainTab.AddAttribute(118, "class", "beview-footer border-right mr-3 pr-3");
                                                mainTab.OpenComponent<BeViewActionButtons>(119);
                                                mainTab.AddAttribute(120, "OnCopyActionClick", EventCallback.Factory.Create<SilverCopyAction>(this, RunCopyAction));
                                                mainTab.AddAttribute(121, "OnDeleteClick", EventCallback.Factory.Create(this, ConfirmDelete));
                                                mainTab.AddAttribute(122, "OnEditModeChange", EventCallback.Factory.Create<bool>(this, (bool value) => EditMode = value));
                                                mainTab.CloseComponent();
                                                mainTab.CloseElement();
                                                mainTab.CloseElement();
                                                mainTab.CloseElement();
                                            }));
                                            items.SetKey(MainSbe.Name);
                                            items.CloseComponent();
                                            // List tabs are added only for a record that already
                                            // exists, in the same order as LinkedLists, which
                                            // TabSelected relies on.
                                            if (MainSbe.Data.EditMode != EditModes.Add)
                                            {
                                                foreach (var linkedList in SilverBc.MainBusinessEntity.LinkedLists)
                                                {
                                                    items.OpenComponent<TabItem>(123);
                                                    items.AddAttribute(124, "ChildContent", (RenderFragment)(header =>
                                                    {
                                                        header.OpenComponent<TabHeader>(125);
                                                        header.AddAttribute(126, "Text", linkedList.Configuration.UiName);
                                                        header.CloseComponent();
                                                    }));
                                                    items.AddAttribute(127, "ContentTemplate", (RenderFragment)(listTab =>
                                                    {
                                                        // A list with rows gets a table; otherwise a
                                                        // translated info alert is shown.
                                                        if (linkedList.Count > 0)
                                                        {
                                                            listTab.OpenComponent<SbelTable>(128);
                                                            listTab.AddAttribute(129, "SbelIsGiven", true);
                                                            listTab.AddAttribute(130, "Sbel", linkedList);
                                                            listTab.AddAttribute(131, "OnItemSelection", EventCallback.Factory.Create<SilverBusinessEntity>(this, OnItemSelection));
                                                            listTab.SetKey(linkedList);
                                                            listTab.CloseComponent();
                                                        }
                                                        else
                                                        {
                                                            listTab.OpenElement(132, "div");
                                                            listTab.AddAttribute(133, "class", "alert alert-info");
                                                            listTab.AddAttribute(134, "role", "alert");
                                                            listTab.AddContent(135, string.Format(appState.Translate("No {0} records for this item..."), appState.Translate(linkedList.Configuration.UiName)));
                                                            listTab.CloseElement();
                                                        }
                                                    }));
                                                    // Keyed by configuration name so each tab item keeps
                                                    // its identity when the list collection changes.
                                                    items.SetKey(linkedList.Configuration.Name);
                                                    items.CloseComponent();
                                                }
                                            }
                                        }));
                                        tab.CloseComponent();
                                    }));
                                    // Captures the tab control so SelectDefaultTab can call Select
                                    // on it.
                                    content.AddComponentReferenceCapture(136, reference => tabsObj = (SfTab)reference);
                                    content.CloseComponent();
                                }

                                // The row dialog exists only while a row is selected, so Visible
                                // is true whenever it is rendered. Closing it goes through
                                // OnDeselection, which removes it.
                                if (SelectedSbe != null)
                                {
                                    content.OpenComponent<SfDialog>(137);
                                    content.AddAttribute(138, "IsModal", true);
                                    content.AddAttribute(139, "ShowCloseIcon", true);
                                    content.AddAttribute(140, "CssClass", "max-vw-95 max-vh-95");
                                    content.AddAttribute(141, "CloseOnEscape", true);
                                    content.AddAttribute(142, "Visible", SelectedSbe != null);
                                    content.AddAttribute(143, "ChildContent", (RenderFragment)(dialog =>
                                    {
                                        dialog.OpenComponent<DialogEvents>(144);
                                        dialog.AddAttribute(145, "Closed", EventCallback.Factory.Create<Syncfusion.Blazor.Popups.CloseEventArgs>(this, OnDeselection));
                                        dialog.CloseComponent();
                                        dialog.AddMarkupContent(146, "\r\n                                ");
                                        dialog.OpenComponent<DialogAnimationSettings>(147);
                                        dialog.AddAttribute(148, "Duration", 200d);
                                        dialog.CloseComponent();
                                        dialog.AddMarkupContent(149, "\r\n\r\n                                ");
                                        dialog.OpenComponent<DialogTemplates>(150);
                                        dialog.AddAttribute(151, "Header", (RenderFragment)(header =>
                                        {
                                            header.OpenElement(152, "label");
                                            header.OpenElement(153, "span");
                                            header.AddContent(154, SelectedSbe.Configuration.UiName);
                                            header.CloseElement();
                                            header.AddContent(155, " - ");
                                            header.OpenElement(156, "span");
                                            header.AddContent(157, MainSbe.Configuration.UiName);
                                            header.CloseElement();
                                            header.CloseElement();
                                        }));
                                        dialog.AddAttribute(158, "Content", (RenderFragment)(body =>
                                        {
                                            // The nested view shows the selected row as its own
                                            // MainSbe. Its save goes to SaveSubSbe, and its cancel
                                            // and delete both only clear the selection.
                                            body.OpenComponent<BEView>(159);
                                            body.AddAttribute(160, "OnCancel", EventCallback.Factory.Create(this, OnDeselection));
                                            body.AddAttribute(161, "OnSave", EventCallback.Factory.Create<SilverBusinessEntity>(this, SaveSubSbe));
                                            body.AddAttribute(162, "MainSbe", SelectedSbe);
                                            body.AddAttribute(163, "OnSbeDelete", EventCallback.Factory.Create<string>(this, OnItemDelete));
                                            body.AddComponentReferenceCapture(164, reference => SelectedSbeBeView = (BEView)reference);
                                            body.CloseComponent();
                                        }));
                                        dialog.CloseComponent();
                                    }));
                                    content.CloseComponent();
                                }

                                // Copy dialog, present while a copy target exists. Its nested view
                                // wires only OnSave, so the unset OnCancel and OnSbeDelete
                                // callbacks do nothing when invoked.
                                if (SelectedCopyActionSbe != null)
                                {
                                    content.OpenComponent<SfDialog>(165);
                                    content.AddAttribute(166, "IsModal", true);
                                    content.AddAttribute(167, "ShowCloseIcon", true);
                                    content.AddAttribute(168, "CssClass", "max-vw-95 max-vh-95 vh-95");
                                    content.AddAttribute(169, "CloseOnEscape", true);
                                    content.AddAttribute(170, "Visible", SelectedCopyActionSbe != null);
                                    content.AddAttribute(171, "ChildContent", (RenderFragment)(dialog =>
                                    {
                                        dialog.OpenComponent<DialogEvents>(172);
                                        // Closing the dialog clears the target and rewrites the
                                        // URL for this record.
                                        dialog.AddAttribute(173, "Closed", EventCallback.Factory.Create<Syncfusion.Blazor.Popups.CloseEventArgs>(this, OnCopyActionDialogClosed));
                                        dialog.CloseComponent();
                                        dialog.AddMarkupContent(174, "\r\n                                ");
                                        dialog.OpenComponent<DialogAnimationSettings>(175);
                                        dialog.AddAttribute(176, "Duration", 200d);
                                        dialog.CloseComponent();
                                        dialog.AddMarkupContent(177, "\r\n\r\n\r\n                                ");
                                        dialog.OpenComponent<DialogTemplates>(178);
                                        dialog.AddAttribute(179, "Header", (RenderFragment)(header =>
                                        {
                                            header.OpenElement(180, "label");
                                            header.OpenElement(181, "span");
                                            header.AddContent(182, SelectedCopyActionSbe.Configuration.UiName);
                                            header.CloseElement();
                                            header.AddContent(183, " - ");
                                            header.OpenElement(184, "span");
                                            header.AddContent(185, MainSbe.Configuration.UiName);
                                            header.CloseElement();
                                            header.CloseElement();
                                        }));
                                        dialog.AddAttribute(186, "Content", (RenderFragment)(body =>
                                        {
                                            body.OpenComponent<BEView>(187);
                                            body.AddAttribute(188, "MainSbe", SelectedCopyActionSbe);
                                            body.AddAttribute(189, "OnSave", EventCallback.Factory.Create<SilverBusinessEntity>(this, OnCopyActionFormSubmit));
                                            body.AddComponentReferenceCapture(190, reference => SelectedCopyActionSbeBeView = (BEView)reference);
                                            body.CloseComponent();
                                        }));
                                        dialog.CloseComponent();
                                    }));
                                    content.CloseComponent();
                                }

                                // The confirmation dialog stays in the tree at all times and is
                                // shown or hidden through showConfirmation. Its header and body
                                // text come from the fields set by the Confirm methods.
                                content.OpenComponent<SfDialog>(191);
                                content.AddAttribute(192, "IsModal", true);
                                content.AddAttribute(193, "Width", "250px");
                                content.AddAttribute(194, "CssClass", "max-vw-95 max-vh-95");
                                content.AddAttribute(195, "Header", confirmationTitle);
                                content.AddAttribute(196, "Content", confirmationMessage);
                                content.AddAttribute(197, "CloseOnEscape", true);
                                content.AddAttribute(198, "Visible", showConfirmation);
                                content.AddAttribute(199, "ChildContent", (RenderFragment)(dialog =>
                                {
                                    dialog.OpenComponent<DialogAnimationSettings>(200);
                                    dialog.AddAttribute(201, "Duration", 200d);
                                    dialog.CloseComponent();
                                    dialog.AddMarkupContent(202, "\r\n\r\n                            ");
                                    dialog.OpenComponent<DialogButtons>(203);
                                    dialog.AddAttribute(204, "ChildContent", (RenderFragment)(buttons =>
                                    {
                                        // Exactly one primary button is rendered, chosen by
                                        // confirmationType. Keying it by type makes a change of
                                        // type replace the button rather than reuse it.
                                        switch (confirmationType)
                                        {
                                            case ConfirmationType.Save:
                                                buttons.OpenComponent<DialogButton>(205);
                                                buttons.AddAttribute(206, "Content", confirmationOkMessage);
                                                buttons.AddAttribute(207, "IsPrimary", true);
                                                buttons.AddAttribute(208, "OnClick", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, Save));
                                                buttons.SetKey(ConfirmationType.Save);
                                                buttons.CloseComponent();
                                                break;
                                            case ConfirmationType.Discard:
                                                buttons.OpenComponent<DialogButton>(209);
                                                buttons.AddAttribute(210, "Content", confirmationOkMessage);
                                                buttons.AddAttribute(211, "IsPrimary", true);
                                                buttons.AddAttribute(212, "OnClick", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, Discard));
                                                buttons.SetKey(ConfirmationType.Discard);
                                                buttons.CloseComponent();
                                                break;
                                            case ConfirmationType.Delete:
                                                buttons.OpenComponent<DialogButton>(213);
                                                buttons.AddAttribute(214, "Content", confirmationOkMessage);
                                                buttons.AddAttribute(215, "IsPrimary", true);
                                                buttons.AddAttribute(216, "OnClick", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, Delete));
                                                buttons.SetKey(ConfirmationType.Delete);
                                                buttons.CloseComponent();
                                                break;
                                        }
                                        // The cancel button is added for every confirmation kind
                                        // and runs Cancel.
                                        buttons.OpenComponent<DialogButton>(217);
                                        buttons.AddAttribute(218, "Content", confirmationCancelMessage);
                                        buttons.AddAttribute(219, "OnClick", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, Cancel));
                                        buttons.CloseComponent();
                                    }));
                                    dialog.CloseComponent();
                                }));
                                content.CloseComponent();
                                content.AddMarkupContent(220, "\r\n                        ");
                                // The toast reference is captured into SilverToastObj.
                                content.OpenComponent<SilverToast>(221);
                                content.AddComponentReferenceCapture(222, reference => SilverToastObj = (SilverToast)reference);
                                content.CloseComponent();
                            }));
                            formContent.CloseComponent();
                        }));
                        sbeContent.CloseComponent();
                    }));
                    changedContent.CloseComponent();
                }));
                bcContent.CloseComponent();
            }));
            builder.CloseComponent();
        }
    }
}
