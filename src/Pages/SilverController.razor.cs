/*
 * Serves a list-and-edit page for one business controller chosen by the address.
 * OnParametersSetAsync reads the route and query string and loads SilverBC. It then either opens a
 * new entity, rebuilds search filters from the query, or opens the entity named by id.
 * BuildRenderTree draws a toolbar with search, refresh, bulk-action and add buttons, the
 * NewSbelTable list, and modal dialogs for searching, editing SelectedSbe and running bulk
 * actions. Row selection, saves, searches and chip removal change the shared fields SelectedSbe,
 * SearchFields and BulkActionSbel, and they rewrite the address so that reopening it rebuilds the
 * same state.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Extensions.Primitives;
using Silver.Blazor.Components;
using Silver.Blazor.Components.BeViewComponents;
using Silver.Blazor.ExtendedServices;
using Silver.BusinessControllers;
using Silver.BusinessEntities;
using Silver.Models;
using Silver.Services;
using Syncfusion.Blazor.Buttons;
using Syncfusion.Blazor.Popups;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Toolbelt.Blazor.HotKeys;

namespace Silver.Blazor.Pages
{
    /// <summary>
    /// Three templates reach this page. A bare controller name opens its list. An operation
    /// segment, given alone or after a SilverController prefix, selects the "new" or "search"
    /// branch in OnParametersSetAsync; any other operation text only loads the list with no
    /// filters.
    /// </summary>
    [Route("/{controllerName}")]
    [Route("/{operation}/{controllerName}")]
    [Route("/SilverController/{operation}/{controllerName}")]
    public class SilverController:ComponentBase,IDisposable
    {
      
        /// <summary>
        /// Injected services: controllerService resolves controllers and entities, searchService
        /// supplies default filters, silverJsHandler rewrites the address, userService gates the
        /// page on a logged-in user, and HotKeys registers the single-key shortcuts.
        /// </summary>
        [Inject] NavigationManager navigationManager { get; set; }
        [Inject] IAppState appState { get; set; }
        [Inject] ISearchService searchService { get; set; }
        [Inject] IControllerService controllerService { get; set; }
        [Inject] ISilverJsHandler silverJsHandler   { get; set; }
        [Inject] IUserService userService { get; set; }
        [Inject] HotKeys HotKeys { get; set; }
   
        /// <summary>
        /// Drives the Visible attribute of the bulk action dialog, which is always rendered; the
        /// Bulk Actions button or the B hotkey sets it, and VisibleChanged or an overlay click
        /// clears it.
        /// </summary>
        private bool showBulkActionDialog = false;
        /// <summary>
        /// While true, the search dialog is part of the render tree; the search button toggles it,
        /// and Search, Cancel and each parameter pass with a logged-in user set it back to false.
        /// </summary>
        private bool showSearchFields = false;
        /// <summary>
        /// Captured from the rendered BulkActionDialog so the dialog's OnClose handler can call
        /// CleanParameters on it.
        /// </summary>
        private BulkActionDialog BulkActionDialog;
        /// <summary>
        /// Captured editor inside the entity dialog; DialogCloseConfirm reads its SbeChanged flag
        /// to decide whether a close may go ahead.
        /// </summary>
        private BEView SelectedSbeView; 
        /// <summary>
        /// Query string of the current address, parsed anew on every parameter pass; AddNewSbe
        /// copies it onto a new entity and the search branch builds filters from it.
        /// </summary>
        Dictionary<string, StringValues> queryValues;
        Dictionary<string, string> userParameters;
        private string selectedMethod;
        /// <summary>
        /// N hotkey opens an empty new entity without copying query values, then redraws explicitly
        /// because this call does not arrive through an EventCallback.
        /// </summary>
        private async Task OnNewSbeHotKey()
        {            
            await AddNewSbe();
            StateHasChanged();
        }
        private void OnSearchHotKey()
        { 
            showSearchFields=true; 
            StateHasChanged();
        }
        /// <summary>
        /// B hotkey opens the dialog only when the table has reported a non-empty list, the same
        /// condition that shows the Bulk Actions button.
        /// </summary>
        private void OnBulkActionHotKey()
        {
            if (BulkActionSbel != null && BulkActionSbel.Count > 0)
            { 
                showBulkActionDialog = true; 
                StateHasChanged();
            }
        }
        /// <summary>
        /// R hotkey; does nothing until the table reference has been captured.
        /// </summary>
        private void OnRefreshHotKey()
        { 
            sbelTable?.CallRefresh();
        }

        /// <summary>
        /// List last reported by the table through OnSbelLoad; null before the first report and
        /// again after a bulk method runs.
        /// </summary>
        SilverBusinessEntityList BulkActionSbel { get; set; }
        /// <summary>
        /// Entity shown in the edit dialog; that dialog exists only while this is non-null, so
        /// setting it opens the editor and clearing it closes it.
        /// </summary>
        public SilverBusinessEntity SelectedSbe { get; set; }
        [Parameter]
        public string ControllerName { get; set; }
        [Parameter]
        public string Operation { get; set; }
        /// <summary>
        /// Controller resolved from ControllerName; BuildRenderTree draws nothing while it is null.
        /// </summary>
        public SilverBusinessController SilverBC { get; set; }
        /// <summary>
        /// Set by a component reference capture after the table renders, so it is null before then
        /// and on the "new" route, where the table is left out; most callers use ?. for that
        /// reason.
        /// </summary>
        NewSbelTable sbelTable { get; set; }  
        /// <summary>
        /// Active filters: passed to the table and the search dialog, shown as chips, and written
        /// into the address by UpdateSearchFieldQueries.
        /// </summary>
        public List<SearchFieldModel> SearchFields { get; set; }
        /// <summary>
        /// The integer passed with each builder call marks that position in the tree so Blazor can
        /// diff one render against the next; the whole body is skipped while SilverBC is null.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            try
            { 
            if (SilverBC != null)
            {
                // Tooltips find their buttons by the element ids newBtn, searchBtn and refreshBtn;
                // the newBtn button exists only when create permission is granted.
                __builder.OpenComponent<SfTooltip>(0);
                __builder.AddAttribute(1, "Target", "#newBtn");
                __builder.AddAttribute(2, "Content", "Hotkey:N");
                __builder.CloseComponent();
                __builder.OpenComponent<SfTooltip>(4);
                __builder.AddAttribute(5, "Target", "#searchBtn");
                __builder.AddAttribute(6, "Content", "Hotkey:S");
                __builder.CloseComponent();
                __builder.OpenComponent<SfTooltip>(8);
                __builder.AddAttribute(9, "Target", "#refreshBtn");
                __builder.AddAttribute(10, "Content", "Hotkey:R");
                __builder.CloseComponent();

                __builder.OpenElement(11, "div");
                __builder.AddAttribute(12, "class", "controller position-relative");
                __builder.OpenElement(13, "div");
                __builder.AddAttribute(14, "class", "actionToolbar");

                __builder.OpenElement(15, "div");
                __builder.AddAttribute(16, "class", "search-container mr-1");
                __builder.OpenElement(17, "button");
                // Toggles the search dialog and switches the icon below between a search glass and
                // a close cross.
                __builder.AddAttribute(18, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => showSearchFields = !showSearchFields));
                __builder.AddAttribute(19, "id", "searchBtn");
                __builder.AddAttribute(20, "class", "btn btn-primary mr-2 search-btn");
                __builder.OpenElement(21, "i");
                __builder.AddAttribute(22, "class", "fas " + (!showSearchFields ? "fa-search" : "fa-times"));
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.CloseElement();

                __builder.OpenElement(24, "div");
                __builder.AddAttribute(25, "class", "search-container mr-5");
                __builder.OpenElement(26, "button");
                // Asks the captured table to reload; before the table exists the click does
                // nothing.
                __builder.AddAttribute(27, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => sbelTable?.CallRefresh()));
                __builder.AddAttribute(28, "class", "btn btn-primary mr-2");
                __builder.AddAttribute(29, "id", "refreshBtn");
                __builder.AddAttribute(30, "title", "Refresh");
                __builder.AddMarkupContent(31, "<i class=\"fas fa-sync-alt\"></i>");
                __builder.CloseElement();
                __builder.CloseElement();

                // Chips appear only for a non-empty filter list; deleting a chip calls
                // RemoveSearchField with the chip's Value, which is the filter's PropertyName.
                if (SearchFields != null && SearchFields.Count > 0)
                {
                    __builder.OpenComponent<SfChip>(32);
                    __builder.AddAttribute(33, "EnableDelete", true);
                    __builder.AddAttribute(34, "ChildContent", (RenderFragment)(chipBuilder =>
                    {
                        chipBuilder.OpenComponent<ChipEvents>(35);
                        chipBuilder.AddAttribute(36, "OnDelete", EventCallback.Factory.Create<ChipEventArgs>(this, RemoveSearchField));
                        chipBuilder.CloseComponent();
                        chipBuilder.OpenComponent<ChipItems>(38);
                        chipBuilder.AddAttribute(39, "ChildContent", (RenderFragment)(itemsBuilder =>
                        {
                            foreach (var searchField in SearchFields)
                            {
                                // Range operators, compared without case, show both bounds, e.g.
                                // "Age between 10 and 20"; other operators quote a single value,
                                // e.g. Name equals "Bob".
                                if (searchField.Operator.ToLower() == "between" || searchField.Operator.ToLower() == "notbetween")
                                {
                                    itemsBuilder.OpenComponent<ChipItem>(40);
                                    itemsBuilder.AddAttribute(41, "Value", searchField.PropertyName);
                                    itemsBuilder.AddAttribute(42, "Text", $"{searchField.PropertyName} {searchField.Operator} {searchField.Value} and {searchField.ValueEnd}");
                                    itemsBuilder.CloseComponent();
                                }
                                else
                                {
                                    itemsBuilder.OpenComponent<ChipItem>(43);
                                    itemsBuilder.AddAttribute(44, "Value", searchField.PropertyName);
                                    itemsBuilder.AddAttribute(45, "Text", $"{searchField.PropertyName} {searchField.Operator} \"{searchField.Value}\"");
                                    itemsBuilder.CloseComponent();
                                }
                            }
                        }));
                        chipBuilder.CloseComponent();
                    }));
                    __builder.CloseComponent();
                }

                __builder.AddMarkupContent(46, "<div class=\"flex-grow-1\"></div>");
                __builder.OpenElement(47, "h3");
                __builder.AddAttribute(48, "class", "m-0 mr-2");
                // The heading is the configured list name passed through appState.Translate.
                __builder.AddContent(49, appState.Translate(SilverBC.Configuration.MainListConfiguration.UiName));
                __builder.CloseElement();

                // Bulk Actions appears only once the table has reported a non-empty list; its
                // tooltip wraps the button here because the bulkActionBtn id exists only in this
                // branch.
                if (BulkActionSbel != null && BulkActionSbel.Count > 0)
                {
                    __builder.OpenComponent<SfTooltip>(50);
                    __builder.AddAttribute(51, "Target", "#bulkActionBtn");
                    __builder.AddAttribute(52, "Content", "Hotkey:B");
                    __builder.AddAttribute(53, "ChildContent", (RenderFragment)(tooltipBuilder =>
                    {
                        tooltipBuilder.OpenElement(54, "button");
                        tooltipBuilder.AddAttribute(55, "id", "bulkActionBtn");
                        tooltipBuilder.AddAttribute(56, "class", "btn btn-primary m-1");
                        tooltipBuilder.AddAttribute(57, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => showBulkActionDialog = true));
                        tooltipBuilder.AddMarkupContent(58, "<i class=\"fab fa-artstation\"></i>Bulk Actions");
                        tooltipBuilder.CloseElement();
                    }));
                    __builder.CloseComponent();
                }
                // Add New is offered only when CreatePermission on the controller's main entity
                // data allows it.
                if (SilverBC.MainBusinessEntity.Data.CreatePermission())
                {
                    __builder.OpenElement(59, "button");
                    __builder.AddAttribute(60, "id", "newBtn");
                    __builder.AddAttribute(61, "class", "btn btn-primary m-1");
                    __builder.AddAttribute(62, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => AddNewSbe()));
                    __builder.AddMarkupContent(63, "<i class=\"fas fa-plus\"></i>Add New");
                    __builder.CloseElement();
                }
                __builder.CloseElement();

                // The list is left out on the "new" route, so sbelTable stays null there, and
                // OnDeselection has to navigate rather than only rewrite the address to bring the
                // list back.
                if (Operation?.ToLower() != "new")
                {
                    __builder.OpenComponent<NewSbelTable>(64);
                    __builder.AddAttribute(65, "ControllerName", SilverBC.Name);
                    // The table reports row clicks to OnItemSelection and each loaded list to
                    // OnSbelLoad, and it filters by the current SearchFields.
                    __builder.AddAttribute(66, "OnItemSelection", EventCallback.Factory.Create<SilverBusinessEntity>(this, OnItemSelection));
                    __builder.AddAttribute(67, "OnSbelLoaded", (Action<SilverBusinessEntityList>)OnSbelLoad);
                    __builder.AddAttribute(68, "SearchFields", SearchFields);
                    __builder.AddComponentReferenceCapture(69, table => sbelTable = (NewSbelTable)table);
                    __builder.CloseComponent();
                }

                // Search dialog: SearchView hands back new filters through Search or clears them
                // through Cancel.
                if (showSearchFields)
                {
                    __builder.OpenComponent<SfDialog>(70);
                    __builder.AddAttribute(71, "IsModal", true);
                    __builder.AddAttribute(72, "ShowCloseIcon", true);
                    __builder.AddAttribute(73, "AllowDragging", true);
                    __builder.AddAttribute(74, "Width", "auto");
                    __builder.AddAttribute(75, "CssClass", "max-vh-95");
                    __builder.AddAttribute(76, "CloseOnEscape", true);
                    __builder.AddAttribute(77, "Visible", showSearchFields);
                    __builder.AddAttribute(78, "ChildContent", (RenderFragment)(dialogBuilder =>
                    {
                        dialogBuilder.OpenComponent<DialogEvents>(79);
                        dialogBuilder.CloseComponent();
                        dialogBuilder.OpenComponent<DialogAnimationSettings>(81);
                        dialogBuilder.AddAttribute(82, "Duration", 200d);
                        dialogBuilder.CloseComponent();
                        dialogBuilder.OpenComponent<DialogTemplates>(84);
                        dialogBuilder.AddAttribute(85, "Header", (RenderFragment)(headerBuilder =>
                        {
                            headerBuilder.AddMarkupContent(86, "<label>Search</label>");
                        }));
                        dialogBuilder.AddAttribute(87, "Content", (RenderFragment)(contentBuilder =>
                        {
                            contentBuilder.OpenElement(88, "div");
                            contentBuilder.AddAttribute(89, "class", "container px-3");
                            contentBuilder.OpenComponent<SearchView>(90);
                            contentBuilder.AddAttribute(91, "ControllerName", SilverBC.Name);
                            contentBuilder.AddAttribute(92, "OnSearch", EventCallback.Factory.Create<List<SearchFieldModel>>(this, Search));
                            contentBuilder.AddAttribute(93, "OnCancel", EventCallback.Factory.Create(this, Cancel));
                            contentBuilder.AddAttribute(94, "SearchFields", SearchFields);
                            contentBuilder.CloseComponent();
                            contentBuilder.CloseElement();
                        }));
                        dialogBuilder.CloseComponent();
                    }));
                    __builder.CloseComponent();
                }

                // Edit dialog for SelectedSbe; BEView reports cancel, delete and save back to this
                // page, and each of those ends in OnDeselection.
                if (SelectedSbe != null)
                {
                    __builder.OpenComponent<SfDialog>(95);
                    __builder.AddAttribute(96, "IsModal", true);
                    __builder.AddAttribute(97, "ShowCloseIcon", true);
                    __builder.AddAttribute(98, "CssClass", "max-vw-95 max-vh-95 vh-95");
                    __builder.AddAttribute(99, "CloseOnEscape", true);
                    __builder.AddAttribute(100, "Visible", SelectedSbe != null);
                    __builder.AddAttribute(101, "ChildContent", (RenderFragment)(dialogBuilder =>
                    {
                        dialogBuilder.OpenComponent<DialogEvents>(102);
                        // Escape or the close icon first asks through DialogCloseConfirm while there
                        // are unsaved changes; once closed, the selection is cleared and the list
                        // address restored.
                        dialogBuilder.AddAttribute(103, "Closed", EventCallback.Factory.Create<CloseEventArgs>(this, OnDeselection));
                        dialogBuilder.AddAttribute(104, "OnClose", EventCallback.Factory.Create<BeforeCloseEventArgs>(this, DialogCloseConfirm));
                        dialogBuilder.CloseComponent();
                        dialogBuilder.OpenComponent<DialogAnimationSettings>(105);
                        dialogBuilder.AddAttribute(106, "Duration", 200d);
                        dialogBuilder.CloseComponent();
                        dialogBuilder.OpenComponent<DialogTemplates>(108);
                        dialogBuilder.AddAttribute(109, "Header", (RenderFragment)(headerBuilder =>
                        {
                            headerBuilder.OpenElement(110, "label");
                            headerBuilder.OpenElement(111, "span");
                            headerBuilder.AddContent(112, SilverBC.Name);
                            headerBuilder.CloseElement();
                            headerBuilder.CloseElement();
                        }));
                        dialogBuilder.AddAttribute(113, "Content", (RenderFragment)(contentBuilder =>
                        {
                            contentBuilder.OpenComponent<BEView>(114);
                            // BEView receives the entity reloaded by controllerService in
                            // OnItemSelection, not the table's row instance.
                            contentBuilder.AddAttribute(115, "MainSbe", SelectedSbe);
                            contentBuilder.AddAttribute(116, "OnCancel", EventCallback.Factory.Create(this, OnDeselection));
                            contentBuilder.AddAttribute(117, "OnSbeDelete", EventCallback.Factory.Create<string>(this, OnItemDelete));
                            contentBuilder.AddAttribute(118, "OnSave", EventCallback.Factory.Create<SilverBusinessEntity>(this, SaveSbe));
                            contentBuilder.AddComponentReferenceCapture(119, view => SelectedSbeView = (BEView)view);
                            contentBuilder.CloseComponent();
                        }));
                        dialogBuilder.CloseComponent();
                    }));
                    __builder.CloseComponent();
                }

                // The bulk action dialog is always in the tree and shown through Visible, so its
                // captured reference stays available for OnClose; VisibleChanged keeps the flag in
                // step when the dialog closes itself.
                __builder.OpenComponent<SfDialog>(120);
                __builder.AddAttribute(121, "IsModal", true);
                __builder.AddAttribute(122, "AllowDragging", true);
                __builder.AddAttribute(123, "ShowCloseIcon", true);
                __builder.AddAttribute(124, "CloseOnEscape", true);
                __builder.AddAttribute(125, "Width", "60%");
                __builder.AddAttribute(126, "Visible", showBulkActionDialog);
                __builder.AddAttribute(127, "VisibleChanged", EventCallback.Factory.Create<bool>(this, b => showBulkActionDialog = b));
                __builder.AddAttribute(128, "ChildContent", (RenderFragment)(dialogBuilder =>
                {
                    dialogBuilder.OpenComponent<DialogEvents>(129);
                    // An overlay click hides the dialog by clearing the flag; the lambda returns
                    // the value of that assignment, false.
                    dialogBuilder.AddAttribute(130, "OnOverlayClick", (Func<bool>)(() => showBulkActionDialog = false));
                    // Every close clears the values entered in the dialog through the captured
                    // reference.
                    dialogBuilder.AddAttribute(131, "OnClose", EventCallback.Factory.Create<BeforeCloseEventArgs>(this, () => BulkActionDialog.CleanParameters()));
                    dialogBuilder.CloseComponent();
                    dialogBuilder.OpenComponent<BulkActionDialog>(133);
                    // Works on the list the table last reported and on the current controller.
                    dialogBuilder.AddAttribute(134, "Sbel", BulkActionSbel);
                    dialogBuilder.AddAttribute(135, "SilverBC", SilverBC);
                    dialogBuilder.AddAttribute(136, "MethodExecuted", EventCallback.Factory.Create(this, BulkActionMethodExecuted));
                    dialogBuilder.AddComponentReferenceCapture(137, dialog => BulkActionDialog = (BulkActionDialog)dialog);
                    dialogBuilder.CloseComponent();
                }));
                __builder.CloseComponent();

                __builder.CloseElement();
            }
            }
            catch (Exception ex)
            {
                // Any exception while building is written to the console; whatever was already
                // added before it stays in the frame.
                Console.WriteLine(ex);
            }
        }
         
        private void RunMethod(string methodName)
        {
            selectedMethod = methodName;
        }
        private void MethodSelection(string methodName)
        {
            selectedMethod = methodName;
            StateHasChanged();
        }
        /// <summary>
        /// Setting arg.Cancel stops this close when there are unsaved changes; whether the entity
        /// is then discarded and the dialog shut is left to ConfirmDiscard in BEView.
        /// </summary>
        private async void DialogCloseConfirm(BeforeCloseEventArgs arg)
        {
            if (SelectedSbeView.SbeChanged)
            {
                arg.Cancel = true;
                await SelectedSbeView.ConfirmDiscard();
            }
        }
        /// <summary>
        /// After BEView deletes an entity the dialog just closes; the key string that BEView passes
        /// with the event is not used here.
        /// </summary>
        private async Task OnItemDelete()
        {
            await OnDeselection();
        }
        /// <summary>
        /// Clearing SelectedSbe removes the edit dialog. On the "new" route a real navigation to
        /// e.g. "/Items" is needed so Operation resets and the list renders again; otherwise the
        /// address is only rewritten through silverJsHandler and the list stays as it is.
        /// </summary>
        private async Task OnDeselection()
        {
            SelectedSbe = null;
            var url = "/" + ControllerName;
            if (Operation != null && Operation.ToLower() == "new")
            {
                navigationManager.NavigateTo(url, false);
            }
            else { 
            await UpdateUrl(url);
            }
        }
        /// <summary>
        /// Address changes made by this page go through silverJsHandler, except where
        /// NavigationManager is called directly.
        /// </summary>
        private async Task UpdateUrl(string url)
        {
            await silverJsHandler.UpdateUrl(url);

        }
        /// <summary>
        /// Reloads the clicked entity by its key through controllerService and writes that key as
        /// the id query: key 42 gives "/Items?id=42", which the parameter pass reads back to reopen
        /// the same entity. A null row is ignored.
        /// </summary>
        private async Task OnItemSelection(SilverBusinessEntity sbe)
        {
            if (sbe != null)
            {
                SelectedSbe = controllerService.GetSbe(SilverBC, sbe.Data.KeyProperty.ValueToString);
                await UpdateUrl("/" + ControllerName + "?id=" + sbe.Data.KeyProperty.ValueToString);
            }
        }   
        /// <summary>
        /// Order matters: the entity is upserted first, then the dialog closes, then the list
        /// reloads so it shows the saved values.
        /// </summary>
        private async Task SaveSbe(SilverBusinessEntity updatedSbe)
        {

            await controllerService.UpsertSbeAsync(updatedSbe, false);
            await OnDeselection();
            sbelTable?.CallRefresh();
        }
        /// <summary>
        /// Setting SelectedSbe opens the edit dialog with a fresh entity from GetNewSbe. With
        /// applyQueryValues, each query key is taken as a property name, so
        /// "/new/Items?Status=Open" sets Status from the value Open. A key that names no property,
        /// or a value the property refuses, throws and is skipped while the other keys are still
        /// applied. The address is then reset to "/new/Items" without the query.
        /// </summary>
        private async Task AddNewSbe(bool applyQueryValues = false)
        {
            SelectedSbe = controllerService.GetNewSbe(SilverBC);
            userParameters=new();
            if (applyQueryValues)
            {
                foreach(var item in queryValues)
                {
                    try
                    {
                        SelectedSbe.Data.Property(item.Key).Value = item.Value;
                    }catch(Exception)
                    {

                    }
                }
            }
            await UpdateUrl("/new/" + ControllerName);
          
        }
        /// <summary>
        /// Receives the filters chosen in SearchView, closes that dialog, records the filters in
        /// the address and reloads the table.
        /// </summary>
        private async Task Search(List<SearchFieldModel> searchFields)
        {
            SearchFields = searchFields;
            showSearchFields = false;
            await UpdateSearchFieldQueries();
            sbelTable?.CallRefresh();
            StateHasChanged();
        }
        /// <summary>
        /// Clears all filters and removes the search query from the address; the table receives
        /// null SearchFields on the next render.
        /// </summary>
        private async Task Cancel()
        {
            SearchFields = null;
            showSearchFields = false;
            await UpdateUrl("/" + ControllerName);
        }
        /// <summary>
        /// Empty chip values are ignored. Removing the last chip force-reloads the plain list
        /// route, which rebuilds the page with default filters. Otherwise the first filter with
        /// that PropertyName is dropped and the address rewritten; in both cases the table then
        /// refreshes.
        /// </summary>
        private async Task RemoveSearchField(ChipEventArgs arg)
        {
            if (arg.Value != null && arg.Value != "")
            {
                if (SearchFields.Count == 1)
                {
                    navigationManager.NavigateTo("/" + ControllerName, true);
                }
                else
                {
                    var deletedSearchField = SearchFields.Where(x => x.PropertyName == arg.Value).FirstOrDefault();
                    SearchFields.Remove(deletedSearchField);
                    await UpdateSearchFieldQueries();
                }
                sbelTable?.CallRefresh();
                StateHasChanged();
            }
        }

        /// <summary>
        /// Writes the filters so that the search branch of OnParametersSetAsync can rebuild them.
        /// Name=Bob with the default operator gives "Name=Bob", and Age between 10 and 20 adds
        /// "Age=10&amp;operatorAge=between&amp;AgeEndValue=20", giving
        /// "/search/Items?Name=Bob&amp;Age=10&amp;operatorAge=between&amp;AgeEndValue=20". An end
        /// value is written only with a non-default operator.
        /// </summary>
        private async Task UpdateSearchFieldQueries()
        {
            List<string> items = new List<string>();
            foreach(var item in SearchFields)
            {
                items.Add($"{item.PropertyName}={item.Value}");
                if (!item.DefaultOperator)
                {
                    items.Add($"operator{item.PropertyName}={item.Operator}");
                    if (item.ValueEnd != null)
                    {
                        items.Add($"{item.PropertyName}EndValue={item.ValueEnd}");
                    }
                }
            }
            await UpdateUrl($"/search/{ControllerName}?{string.Join('&', items)}");
        }
        /// <summary>
        /// Called by the table with each loaded list; InvokeAsync runs StateHasChanged on the
        /// renderer's dispatcher so the bulk button can appear, and the returned task is not
        /// awaited.
        /// </summary>
        private void OnSbelLoad(SilverBusinessEntityList sbel)
        {
            BulkActionSbel = sbel;
            _ = InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Clearing the list hides the bulk button until the refreshed table reports again through
        /// OnSbelLoad.
        /// </summary>
        private void BulkActionMethodExecuted()
        {
            BulkActionSbel = null;
            sbelTable.CallRefresh();
        }

    

        /// <summary>
        /// Each parameter change replaces the hotkey context, disposing the old one first so N, S,
        /// B and R are not registered twice; none of them takes a modifier key.
        /// </summary>
        protected override void OnParametersSet()
        {
            HotKeysContext?.Dispose();
            HotKeysContext = HotKeys.CreateContext()
                .Add(Toolbelt.Blazor.HotKeys.ModKeys.None, Toolbelt.Blazor.HotKeys.Keys.N, OnNewSbeHotKey)
                .Add(Toolbelt.Blazor.HotKeys.ModKeys.None, Toolbelt.Blazor.HotKeys.Keys.S, OnSearchHotKey)
                .Add(Toolbelt.Blazor.HotKeys.ModKeys.None, Toolbelt.Blazor.HotKeys.Keys.B, OnBulkActionHotKey)
                .Add(Toolbelt.Blazor.HotKeys.ModKeys.None, Toolbelt.Blazor.HotKeys.Keys.R, OnRefreshHotKey);
        }
        /// <summary>
        /// Owned by this page: replaced on every parameter pass and disposed in Dispose.
        /// </summary>
        HotKeysContext HotKeysContext;
        /// <summary>
        /// Rebuilds page state from the route and query on every parameter change, but only for a
        /// logged-in user; otherwise SilverBC keeps its previous value, which is null on the first
        /// pass, so nothing renders.
        /// </summary>
        protected override async Task OnParametersSetAsync()
        {
            selectedMethod = null;
            // Only the query part of the address is parsed; keys keep their original case, so
            // every later match lower-cases both sides.
            var url = new Uri(navigationManager.Uri).Query;
            queryValues = QueryHelpers.ParseQuery(url);
            var loggedInUser = userService.GetLoggedInUser();
            if (loggedInUser != null)
            {
                SearchFields = new List<SearchFieldModel>();
                showSearchFields = false;
                SilverBC = controllerService.GetController(ControllerName);
                if (SilverBC != null)
                {
                    if (Operation != null)
                    {
                        switch (Operation.ToLower())
                        {
                            case "new":
                                await AddNewSbe(true);
                                break;
                            case "search":                             
                                // Splits the query by key into three groups: names ending in
                                // endvalue hold range ends, names starting with operator hold
                                // operators, and the rest are candidate values.
                                var legalParams = queryValues.Where(x => x.Key.ToLower().EndsWith("endvalue")).AsQueryable();
                                var opParams = queryValues.Where(x => x.Key.ToLower().StartsWith("operator")).AsQueryable();
                                var legalSearchFields = queryValues.Where(x => !x.Key.ToLower().StartsWith("operator") && !x.Key.ToLower().EndsWith("endvalue")).AsQueryable();
                                // Only properties configured as search fields are read, so other
                                // query keys are ignored. For
                                // "/search/Items?age=10&OperatorAge=between&ageendvalue=20" the
                                // Age field gets Value 10, Operator between and ValueEnd 20.
                                foreach (var legalSearchField in SilverBC.MainBusinessEntity.Data.SearchFields)
                                {
                                    var legalParam = legalSearchFields.Where(x => x.Key.ToLower() == legalSearchField.MappingPropertyName.ToLower()).FirstOrDefault();
                                    // A KeyValuePair returned by FirstOrDefault has a null Key
                                    // when nothing matched, which marks a missing parameter.
                                    if (legalParam.Key != null)
                                    {
                                        var newSearchField = new SearchFieldModel(legalSearchField.Base) { Value = legalParam.Value.ToString() };
                                        // If two configured fields map to the same PropertyName,
                                        // the later one replaces the earlier.
                                        var oldSearchField = SearchFields.Where(x => x.PropertyName == newSearchField.PropertyName).FirstOrDefault();
                                        if (oldSearchField != null)
                                        {
                                            SearchFields.Remove(oldSearchField);
                                        }
                                        // Without an operator parameter the field keeps whatever
                                        // operator its SearchFieldModel constructor set.
                                        var opParam = opParams.Where(x => x.Key.ToLower() == string.Format("operator{0}", legalParam.Key.ToLower())).FirstOrDefault();
                                        if (opParam.Key != null)
                                        {
                                            newSearchField.Operator = opParam.Value.ToString();
                                            // The end value is read only for between and
                                            // notbetween, in any letter case.
                                            if (opParam.Value.ToString().ToLower() == "between" || opParam.Value.ToString().ToLower() == "notbetween")
                                            {
                                                var endValueParam = legalParams.Where(x => x.Key.ToLower() == string.Format("{0}endvalue", legalParam.Key.ToLower())).FirstOrDefault();
                                                if (endValueParam.Key != null)
                                                {
                                                    newSearchField.ValueEnd = endValueParam.Value.ToString();
                                                }
                                            }
                                        }
                                        SearchFields.Add(newSearchField);
                                    }
                                }
                                // If no query key matched a search field, the controller's default
                                // filters are used instead.
                                if (SearchFields.Count == 0)
                                {
                                    SearchFields = searchService.GetControllerDefaultSearchFields(SilverBC);
                                }
                                break;
                            default:
                                break;
                        }
                    }
                    else
                    {
                        // On the plain list route, an id query opens that entity in the edit
                        // dialog on load, which reverses what OnItemSelection writes.
                        if (queryValues.ContainsKey("id"))
                        {
                            if (queryValues.TryGetValue("id", out StringValues idValue))
                            {
                                SelectedSbe = controllerService.GetSbe(SilverBC, idValue.ToString());
                            }
                        }
                        SearchFields = searchService.GetControllerDefaultSearchFields(SilverBC);
                    }
                   
                }
                else
                {
                    // An unknown controller name sends the user to the solution's internal start
                    // page with invalidpage=true.
                    var legalSolution = controllerService.GetCurrentSolution();
                    navigationManager.NavigateTo(legalSolution.BuildingConfiguration.Reception.InternalStartpage + "?invalidpage=true");
                }
            }
        }
        /// <summary>
        /// Releases the hotkey registrations when the page is removed.
        /// </summary>
        public void Dispose()
        {
            HotKeysContext.Dispose();
        }
    }
}
