/*
 * Shows the list of related entities that a BusinessSubController configuration points to, next to
 * the edit state of a parent entity, with search chips, refresh, bulk actions and a dialog for
 * editing one row. OnInitializedAsync decides visibility from the parent's edit mode and the
 * configured visibility rule. It then resolves the sub controller through IControllerService and
 * loads the list with LoadSbel; the parent state's OnRefresh event reloads it later, and Dispose
 * detaches that handler. The render methods read the shared fields Sbel, BulkActionSbel,
 * SearchFields, showBulkActionDialog and EditSubSbe. The event handlers change those fields and
 * usually finish by calling LoadSbel and re-rendering.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Primitives;
using Microsoft.JSInterop;
using Silver.Blazor.ExtendedServices;
using Silver.BusinessControllers;
using Silver.BusinessEntities;
using Silver.Configuration;
using Silver.Core;
using Silver.Services;
using Silver.Security;
using Syncfusion.Blazor.DropDowns;
using Syncfusion.Blazor.Grids;

using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.WebUtilities;
using Syncfusion.Blazor.Navigations;
using System.Diagnostics.CodeAnalysis;
using Silver.BusinessEntities.BeFilters;
using Silver.Api.Results;
using Silver.Api.Authorization;
using System.Web;
using Silver.Blazor.Components.BusinessEntity.BeViewComponents;
using Microsoft.Extensions.Configuration;
using Silver.Blazor.Constants;
using Silver.Blazor.Utils;
using Silver.Blazor.UIModels;
using Blazored.Modal;
using System.Net.Http;
using Blazored.Modal.Services;
using Silver.Blazor.Components.BusinessController.Actions;
using Silver.Blazor.Components.General;
using Silver.Blazor.Components.BusinessController.Tables;
using Silver.Models;
using Silver.Blazor.Components.BusinessController.Search;
using Silver.Blazor.Models;
using Silver.Blazor.Pages;
using Syncfusion.Blazor.Buttons;
using Syncfusion.Blazor.Popups;

namespace Silver.Blazor.Components.BusinessController
{
    /// <summary>
    /// A component for controlling business entities, including displaying, editing, and managing sub-controllers.
    /// </summary>
    [Authorize]
        public class SubControllerPage : SilverSolutionComponentBase, IDisposable
        {
            /// <summary>
            /// Gets or sets the visibility of the search button.
            /// </summary>
            [Parameter]
            public bool ShowSearchBtn { get; set; }

            /// <summary>
            /// Gets or sets the visibility of the title.
            /// </summary>
            [Parameter]
            public bool ShowTitle { get; set; }

            /// <summary>
            /// Gets or sets the title of the component.
            /// </summary>
            [Parameter]
            public string Title { get; set; }

            /// <summary>
            /// Gets or sets a flag indicating whether the component is in extended mode.
            /// </summary>
            [CascadingParameter(Name = "Extended")]
            public bool Extended { get; set; } = true;

            /// <summary>
            /// The cascaded parameter of the BusinessController.
            /// </summary>
            [CascadingParameter(Name = "SilverBc")]
            public SilverBusinessController SilverBc { get; set; }

            /// <summary>
            /// Edit state of the hosting parent entity. Its Sbe.Data gates visibility through its
            /// edit mode and is the parent passed to GetSubController. Its OnRefresh event triggers
            /// reloads, and ShowAsActionForm picks the table selection mode.
            /// </summary>
            [CascadingParameter(Name = "SbeEditState")]
            public SbeEditState SbeEditState { get; set; }

            /// <summary>
            /// The service provider for resolving dependencies.
            /// </summary>
            [Inject]
            private IServiceProvider serviceProvider { get; set; } = null;

            /// <summary>
            /// The service for handling value evaluation in silver framework.
            /// </summary>
            [Inject]
            IValueEvaluatorService valueEvaluatorService { get; set; } = null;

            /// <summary>
            /// The method evaluator interface injected into the component.
            /// </summary>
            [Inject]
            private IMethodEvaluator methodEvaluator { get; set; } = null;

            /// <summary>
            /// The silver js handler.
            /// </summary>
            [Inject]
            private ISilverJsHandler silverJsHandler { get; set; } = null;

            /// <summary>
            /// The service for controlling the editor.
            /// </summary>
            [Inject]
            private IControllerService controllerService { get; set; } = null;

            /// <summary>
            /// The service responsible for managing user-related operations.
            /// </summary>
            [Inject]
            private IUserService userService { get; set; } = null;

            /// <summary>
            /// Gets or sets the SilverBusinessController for the sub controller.
            /// </summary>
            public SilverBusinessController SubSilverBc { get; set; }

            /// <summary>
            /// BusinessSubController configure
            /// </summary>
            [Parameter]
            public BusinessSubController BusinessSubController { get; set; }

            /// <summary>
            /// Rows offered to the bulk-action dialog. LoadSbel sets it to the loaded list, the
            /// table's OnSbelLoaded callback may replace it, and BulkActionMethodExecuted clears it
            /// before reloading. The toolbar button and the hot key open the dialog only while it
            /// holds at least one row.
            /// </summary>
            private SilverBusinessEntityList BulkActionSbel { get; set; }

            /// <summary>
            /// Edit state of the row open in the edit dialog. The dialog is rendered only while
            /// this is non-null, and this component disposes it in CloseUpsertSbePopup before
            /// clearing it.
            /// </summary>
            private SbeEditState EditSubSbe { get; set; }

            /// <summary>
            /// Set by reference capture when the table renders; the table is not rendered while
            /// Sbel is null.
            /// </summary>
            private Components.BusinessController.Tables.SbelTable sbelTable {get; set;}
            /// <summary>
            /// Captured toolbar search button, rendered only when ShowSearchBtn is true; Search
            /// uses it to hide the button's field panel.
            /// </summary>
            private Search.SBCSearchButton searchBtn {get; set;}
            /// <summary>
            /// Active search filters, cascaded as "SearchFields" to the search button and the table
            /// and shown as chips. This is null until OnInitializedAsync creates an empty list for
            /// a logged-in user.
            /// </summary>
            public List<SearchFieldModel> SearchFields { get; set; }
            BulkActionDialog BulkActionDialog;
            /// <summary>
            /// Drives RenderBulkActionDialog. The Bulk Actions button or the hot key sets it, and
            /// the dialog's VisibleChanged, overlay click and close handlers clear it.
            /// </summary>
            private bool showBulkActionDialog = false;

            /// <summary>
            /// Shown by ErrorsComponent at the top of every visible render; it is replaced with a
            /// fresh instance each time initialization passes the visibility checks.
            /// </summary>
            private Errors errors = new Errors();
            private string selectedMethod;
            /// <summary>
            /// Current sub list from GetSubController; while it is null, the table area shows "No
            /// data".
            /// </summary>
            private SilverBusinessEntityList Sbel;

            /// <summary>
            /// Gets or sets the initial page size for displaying sub sbe.
            /// </summary>
            /// <value>The initial page size.</value>
            [Parameter]
            public int InitialPageSize { get; set; } = 15;

            /// <summary>
            /// Gets or sets a value indicating whether this instance is visible.
            /// </summary>
            /// <value><c>true</c> if this instance is visible; otherwise, <c>false</c>.</value>
            private bool isVisible { get; set; }


            Silver.Blazor.Components.BusinessEntity.BeViewComponents.BEView SelectedSbeView;

            /// <summary>
            /// Renders nothing while hidden. Otherwise the error list always appears, and the rest
            /// appears only once a sub controller is resolved. That part cascades SubSilverBc as
            /// "SilverBC" and this page's own edit state as "ParentSbeEditState", so nested
            /// components can reach both. RenderContent is reached only through this branch, so the
            /// toolbar reads SubSilverBc.Configuration without a null check.
            /// </summary>
            protected override void BuildRenderTree(RenderTreeBuilder __builder)
            {
                if (!isVisible)
                {
                    return;
                }
                try
                {
                    // Sequence numbers are literals that are unique across all render methods
                    // here, because Blazor's diff matches frames by them. Any new frame needs a
                    // number not used elsewhere and should not be computed at run time.
                    __builder.OpenComponent<ErrorsComponent>(0);
                    __builder.AddComponentParameter(1, "Errors", errors);
                    __builder.CloseComponent();
                    if (SubSilverBc != null)
                    {
                        __builder.OpenComponent<CascadingValue<SilverBusinessController>>(2);
                        __builder.AddComponentParameter(3, "Name", "SilverBC");
                        __builder.AddComponentParameter(4, "Value", SubSilverBc);
                        __builder.AddAttribute(5, "ChildContent", (RenderFragment)(controllerBuilder =>
                        {
                            controllerBuilder.OpenComponent<CascadingValue<SbeEditState>>(6);
                            controllerBuilder.AddComponentParameter(7, "Value", SbeEditState);
                            controllerBuilder.AddComponentParameter(8, "Name", "ParentSbeEditState");
                            controllerBuilder.AddAttribute(9, "ChildContent", (RenderFragment)RenderContent);
                            controllerBuilder.CloseComponent();
                        }));
                        __builder.CloseComponent();
                    }
                }
                catch (Exception m)
                {
                    // An exception thrown while building the tree is written to the console and
                    // swallowed, so it does not reach the renderer.
                    Console.WriteLine(m);
                }
            }

            /// <summary>
            /// Lays out the controller area: an optional toolbar, the table wrapped in cascades of
            /// the search fields and IsSubController set to true, then the two dialogs. The
            /// bulk-action dialog appears only while its flag is set and the edit dialog only while
            /// EditSubSbe is non-null, so each closes by clearing that field and re-rendering.
            /// </summary>
            private void RenderContent(RenderTreeBuilder builder)
            {
                builder.OpenElement(10, "div");
                builder.AddAttribute(11, "class", "business-controller");
                if (ShowSearchBtn || ShowTitle)
                {
                    RenderToolbar(builder);
                }

                builder.OpenComponent<CascadingValue<List<SearchFieldModel>>>(66);
                builder.AddComponentParameter(67, "Name", "SearchFields");
                builder.AddComponentParameter(68, "Value", SearchFields);
                builder.AddAttribute(69, "ChildContent", (RenderFragment)(searchBuilder =>
                {
                    searchBuilder.OpenComponent<CascadingValue<bool>>(70);
                    searchBuilder.AddComponentParameter(71, "Name", "IsSubController");
                    searchBuilder.AddComponentParameter(72, "Value", true);
                    searchBuilder.AddAttribute(73, "ChildContent", (RenderFragment)RenderTable);
                    searchBuilder.CloseComponent();
                }));
                builder.CloseComponent();

                if (showBulkActionDialog)
                {
                    RenderBulkActionDialog(builder);
                }
                if (EditSubSbe != null)
                {
                    RenderEditDialog(builder);
                }
                builder.CloseElement();
            }

            private void RenderToolbar(RenderTreeBuilder builder)
            {
                builder.OpenElement(12, "div");
                builder.AddAttribute(13, "class", "actionToolbar");
                // The search and refresh buttons appear together; refresh calls LoadSbel directly
                // and leaves SearchFields as they are.
                if (ShowSearchBtn)
                {
                    builder.OpenElement(14, "div");
                    builder.AddAttribute(15, "class", "search-container mr-1");
                    builder.OpenComponent<CascadingValue<List<SearchFieldModel>>>(16);
                    builder.AddComponentParameter(17, "Name", "SearchFields");
                    builder.AddComponentParameter(18, "Value", SearchFields);
                    builder.AddAttribute(19, "ChildContent", (RenderFragment)(buttonBuilder =>
                    {
                        buttonBuilder.OpenComponent<Search.SBCSearchButton>(20);
                        buttonBuilder.AddComponentParameter(21, "OnSearch", EventCallback.Factory.Create<List<SearchFieldModel>>(this, Search));
                        buttonBuilder.AddComponentReferenceCapture(22, value => searchBtn = (Search.SBCSearchButton)value);
                        buttonBuilder.CloseComponent();
                    }));
                    builder.CloseComponent();
                    builder.CloseElement();
                    builder.AddMarkupContent(23, "\n");
                    builder.OpenElement(24, "div");
                    builder.AddAttribute(25, "class", "search-container mr-5");
                    builder.OpenElement(26, "button");
                    builder.AddAttribute(27, "onclick", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, LoadSbel));
                    builder.AddAttribute(28, "class", "btn btn-primary mr-2");
                    builder.AddAttribute(29, "type", "button");
                    builder.AddAttribute(30, "id", "refreshBtn");
                    builder.AddAttribute(31, "title", "Refresh");
                    builder.AddMarkupContent(32, "<i class=\"fas fa-sync-alt\"></i>");
                    builder.CloseElement();
                    builder.CloseElement();
                }
                if (ShowTitle)
                {
                    builder.OpenElement(33, "div");
                    builder.AddAttribute(34, "class", "title-container");
                    builder.OpenElement(35, "a");
                    builder.AddAttribute(36, "class", "control-title");
                    // The title links to the sub controller's configured name, or carries an empty
                    // href when the name is null.
                    builder.AddAttribute(37, "href", SubSilverBc.Configuration.Name ?? "");
                    if (SubSilverBc.Configuration.Icon != null)
                    {
                        builder.OpenElement(38, "i");
                        builder.AddAttribute(39, "class", SubSilverBc.Configuration.Icon + " control-icon");
                        builder.CloseElement();
                    }
                    builder.OpenElement(40, "h5");
                    builder.AddContent(41, Title);
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.AddMarkupContent(42, "\n");
                    builder.OpenComponent<EditButton>(43);
                    builder.AddComponentParameter(44, "Title", "Edit " + Title + " BusinessEntity");
                    // The edit link uses the solution ID and the main business entity name of the
                    // cascaded parent SilverBc, not SubSilverBc. For example, solution ID 7 and
                    // entity name Order give /Editor/7/BusinessEntities/Order.
                    builder.AddComponentParameter(45, "Link", "/Editor/" + Solution.Configuration.ID + "/BusinessEntities/" + SilverBc.MainBusinessEntity.Configuration.Name);
                    builder.CloseComponent();
                    builder.CloseElement();
                }
                // Chips appear only for a non-empty filter list. Deleting a chip passes its Value
                // to RemoveSearchField, and RenderSearchChips sets that Value to the property
                // name.
                if (SearchFields != null && SearchFields.Count > 0)
                {
                    builder.OpenComponent<SfChip>(46);
                    builder.AddComponentParameter(47, "EnableDelete", true);
                    builder.AddAttribute(48, "ChildContent", (RenderFragment)(chipBuilder =>
                    {
                        chipBuilder.OpenComponent<ChipEvents>(49);
                        chipBuilder.AddComponentParameter(50, "OnDelete", EventCallback.Factory.Create<ChipEventArgs>(this, RemoveSearchField));
                        chipBuilder.CloseComponent();
                        chipBuilder.AddMarkupContent(51, "\n");
                        chipBuilder.OpenComponent<ChipItems>(52);
                        chipBuilder.AddAttribute(53, "ChildContent", (RenderFragment)RenderSearchChips);
                        chipBuilder.CloseComponent();
                    }));
                    builder.CloseComponent();
                }
                builder.AddMarkupContent(60, "<div class=\"flex-grow-1\"></div>");
                // Clicking only sets the flag; the EventCallback's automatic re-render then adds
                // the dialog in RenderContent.
                if (BulkActionSbel != null && BulkActionSbel.Count > 0)
                {
                    builder.OpenElement(61, "button");
                    builder.AddAttribute(62, "id", "bulkActionBtn");
                    builder.AddAttribute(63, "class", "btn btn-primary m-1");
                    builder.AddAttribute(64, "onclick", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => { showBulkActionDialog = true; }));
                    builder.AddMarkupContent(65, "<i class=\"fab fa-artstation\"></i>Bulk Actions");
                    builder.CloseElement();
                }
                builder.CloseElement();
            }

            /// <summary>
            /// Builds one chip per filter. Range operators, compared case-insensitively through
            /// ToLower, show both bounds, while other operators show one quoted value. For example,
            /// Amount with Between, 10 and 20 gives "Amount Between 10 and 20", and Amount with
            /// Equals and 5 gives Amount Equals "5".
            /// </summary>
            private void RenderSearchChips(RenderTreeBuilder builder)
            {
                foreach (SearchFieldModel e in SearchFields)
                {
                    if (e.Operator.ToLower() == "between" || e.Operator.ToLower() == "notbetween")
                    {
                        builder.OpenComponent<ChipItem>(54);
                        builder.AddComponentParameter(55, "Value", e.PropertyName);
                        builder.AddComponentParameter(56, "Text", $"{e.PropertyName} {e.Operator} {e.Value} and {e.ValueEnd}");
                        builder.CloseComponent();
                    }
                    else
                    {
                        builder.OpenComponent<ChipItem>(57);
                        builder.AddComponentParameter(58, "Value", e.PropertyName);
                        builder.AddComponentParameter(59, "Text", $"{e.PropertyName} {e.Operator} \"{e.Value}\"");
                        builder.CloseComponent();
                    }
                }
            }

            /// <summary>
            /// The table receives its list from here (SbelIsGiven) instead of loading one, and
            /// selecting a row opens the edit dialog through StartSubSbeEdit. OnSbelLoaded is a
            /// plain Action rather than an EventCallback, which is why OnSbelLoad schedules its own
            /// re-render.
            /// </summary>
            private void RenderTable(RenderTreeBuilder builder)
            {
                if (Sbel != null)
                {
                    builder.OpenComponent<Components.BusinessController.Tables.SbelTable>(74);
                    builder.AddComponentParameter(75, "TableSelectionMode", GetTableSelectionMode());
                    builder.AddComponentParameter(76, "PageSize", InitialPageSize);
                    builder.AddComponentParameter(77, "OnItemSelection", EventCallback.Factory.Create<SilverBusinessEntity>(this, StartSubSbeEdit));
                    builder.AddComponentParameter(78, "SbelIsGiven", true);
                    builder.AddComponentParameter(79, "Sbel", Sbel);
                    builder.AddComponentParameter(80, "OnSbelLoaded", new Action<SilverBusinessEntityList>(OnSbelLoad));
                    builder.AddComponentReferenceCapture(81, value => sbelTable = (Components.BusinessController.Tables.SbelTable)value);
                    builder.CloseComponent();
                }
                else
                {
                    builder.AddMarkupContent(82, "<div>No data</div>");
                }
            }

            /// <summary>
            /// Visible and VisibleChanged keep showBulkActionDialog in step with the dialog, so
            /// closing by icon or Escape also clears the flag. An overlay click clears the flag
            /// directly, and OnClose also resets the inner BulkActionDialog through
            /// CloseBulkAction.
            /// </summary>
            private void RenderBulkActionDialog(RenderTreeBuilder builder)
            {
                builder.OpenComponent<SfDialog>(83);
                builder.AddComponentParameter(84, "IsModal", true);
                builder.AddComponentParameter(85, "AllowDragging", true);
                builder.AddComponentParameter(86, "ShowCloseIcon", true);
                builder.AddComponentParameter(87, "CloseOnEscape", true);
                builder.AddComponentParameter(88, "Width", "60%");
                builder.AddComponentParameter(89, "Visible", showBulkActionDialog);
                builder.AddComponentParameter(90, "VisibleChanged", EventCallback.Factory.Create<bool>(this, value => { showBulkActionDialog = value; }));
                builder.AddAttribute(91, "ChildContent", (RenderFragment)(dialogBuilder =>
                {
                    dialogBuilder.OpenComponent<DialogEvents>(92);
                    dialogBuilder.AddComponentParameter(93, "OnOverlayModalClick", EventCallback.Factory.Create<Syncfusion.Blazor.Popups.OverlayModalClickEventArgs>(this, () => { showBulkActionDialog = false; }));
                    dialogBuilder.AddComponentParameter(94, "OnClose", EventCallback.Factory.Create<Syncfusion.Blazor.Popups.BeforeCloseEventArgs>(this, CloseBulkAction));
                    dialogBuilder.CloseComponent();
                    dialogBuilder.AddMarkupContent(95, "\n");
                    dialogBuilder.OpenComponent<BulkActionDialog>(96);
                    dialogBuilder.AddComponentParameter(97, "Sbel", BulkActionSbel);
                    dialogBuilder.AddComponentParameter(98, "SilverBC", SubSilverBc);
                    // After a bulk method runs, BulkActionMethodExecuted clears the bulk rows and
                    // reloads the list.
                    dialogBuilder.AddComponentParameter(99, "MethodExecuted", EventCallback.Factory.Create(this, BulkActionMethodExecuted));
                    // CloseBulkAction calls CleanParameters on this captured reference, so the
                    // reference is set only after the dialog has rendered once.
                    dialogBuilder.AddComponentReferenceCapture(100, value => BulkActionDialog = (BulkActionDialog)value);
                    dialogBuilder.CloseComponent();
                }));
                builder.CloseComponent();
            }

            private void RenderEditDialog(RenderTreeBuilder builder)
            {
                // Cascades the sub controller as "SilverBc" while the dialog edits one of its
                // rows, and EditSubSbe is cascaded as "SbeEditState".
                builder.OpenComponent<CascadingValue<SilverBusinessController>>(101);
                builder.AddComponentParameter(102, "Name", "SilverBc");
                builder.AddComponentParameter(103, "Value", SubSilverBc);
                builder.AddAttribute(104, "ChildContent", (RenderFragment)(controllerBuilder =>
                {
                    controllerBuilder.OpenComponent<CascadingValue<SbeEditState>>(105);
                    controllerBuilder.AddComponentParameter(106, "Name", "SbeEditState");
                    controllerBuilder.AddComponentParameter(107, "Value", EditSubSbe);
                    controllerBuilder.AddAttribute(108, "ChildContent", (RenderFragment)(stateBuilder =>
                    {
                        // This dialog has no Visible parameter and exists only while EditSubSbe is
                        // non-null, so every close path below goes through CloseUpsertSbePopup,
                        // which clears that field.
                        stateBuilder.OpenComponent<SfDialog>(109);
                        stateBuilder.AddComponentParameter(110, "IsModal", true);
                        stateBuilder.AddComponentParameter(111, "ShowCloseIcon", true);
                        stateBuilder.AddComponentParameter(112, "CloseOnEscape", true);
                        stateBuilder.AddComponentParameter(113, "Width", "70%");
                        stateBuilder.AddAttribute(114, "ChildContent", (RenderFragment)(dialogBuilder =>
                        {
                            dialogBuilder.OpenComponent<DialogEvents>(115);
                            dialogBuilder.AddComponentParameter(116, "OnOverlayModalClick", EventCallback.Factory.Create<Syncfusion.Blazor.Popups.OverlayModalClickEventArgs>(this, CloseUpsertSbePopup));
                            dialogBuilder.AddComponentParameter(117, "OnClose", EventCallback.Factory.Create<Syncfusion.Blazor.Popups.BeforeCloseEventArgs>(this, CloseUpsertSbePopup));
                            dialogBuilder.CloseComponent();
                            dialogBuilder.AddMarkupContent(118, "\n");
                            dialogBuilder.OpenComponent<BEView>(119);
                            dialogBuilder.AddComponentParameter(120, "OnCompelete", EventCallback.Factory.Create<string>(this, CloseUpsertSbePopup));
                            dialogBuilder.CloseComponent();
                        }));
                        stateBuilder.CloseComponent();
                    }));
                    controllerBuilder.CloseComponent();
                }));
                builder.CloseComponent();
            }

            /// <summary>
            /// Performs initialization logic for the component asynchronously.
            /// </summary>
            protected override async Task OnInitializedAsync()
            {
                // The list is shown only while the parent entity is edited or created; in any
                // other mode isVisible stays false and nothing is subscribed or loaded.
                if (SbeEditState.Sbe.Data.EditMode == EditModes.Edit || SbeEditState.Sbe.Data.EditMode == EditModes.Create)
                {
                    isVisible = true;
                    // A static Visibility of false hides the list outright. Otherwise an active
                    // VisibilityMethodAction, evaluated against the parent entity, decides, and
                    // without an active action the list stays visible.
                    if (!BusinessSubController.Visibility)
                    {
                        isVisible = false;
                    }
                    else if (BusinessSubController.VisibilityMethodAction != null && BusinessSubController.VisibilityMethodAction.IsActive == true)
                    {
                        isVisible = await methodEvaluator.RunMethodCaller<bool>(new BusinessEntityMethodEvaluatorContext(SbeEditState.Sbe.Data), BusinessSubController.VisibilityMethodAction, "SubController Visibility");
                    }

                    // Returning here skips the OnRefresh subscription, so a later refresh of the
                    // parent does not load or show a hidden list.
                    if (!isVisible)
                    {
                        return;
                    }

                    SbeEditState.OnRefresh += OnSbeRefresh;

                    this.selectedMethod = null;
                    this.errors = new Errors();
                    SilverUserSession loggedInUser = userService.GetLoggedInUser();
                    // Loading happens only for a logged-in user; without one, SearchFields and
                    // SubSilverBc stay null and no list is fetched.
                    if (loggedInUser != null)
                    {
                        SearchFields = new List<SearchFieldModel>();
                        SubSilverBc = controllerService.GetController(BusinessSubController.BusinessController, BusinessSubController.BusinessEntityListName);
                        // A missing controller is added to errors, but LoadSbel still runs with
                        // the null SubSilverBc.
                        if (SubSilverBc == null)
                        {
                            errors.Add(new Error(BusinessSubController.BusinessController + " doesnt exist anymore!"));
                        }
                        await LoadSbel();
                    }
                }
            }

            /// <summary>
            /// Handles the parent state's OnRefresh by resolving the sub controller again from the
            /// same configuration and then loading through InvokeAsync, so the load runs on the
            /// component's dispatcher. The returned task is not awaited, so the handler returns
            /// before loading finishes.
            /// </summary>
            private void OnSbeRefresh()
            {
                SubSilverBc = controllerService.GetController(BusinessSubController.BusinessController, BusinessSubController.BusinessEntityListName);
                InvokeAsync(LoadSbel);
            }

            /// <summary>
            /// Single selection when the parent is shown as an action form, Inline selection
            /// otherwise.
            /// </summary>
            private TableSelectionMode GetTableSelectionMode()
            {
                if(this.SbeEditState.ShowAsActionForm)
                {
                    return TableSelectionMode.Single;
                }
                return TableSelectionMode.Inline;
            }

           

            /// <summary>
            /// Fetches the sub list for the parent entity in SbeEditState, copies it to
            /// BulkActionSbel and re-renders. It sets isVisible to true regardless of the
            /// visibility rules, so it should run only after OnInitializedAsync has found the list
            /// visible.
            /// </summary>
            private async Task LoadSbel()
            {
                Sbel = await controllerService.GetSubController(SubSilverBc, SbeEditState.Sbe.Data, BusinessSubController);
                // A given list is never reported by SbelTable (OnSbelLoaded), so its rows are the bulk-action rows here.
                BulkActionSbel = Sbel;
                isVisible = true;
                // Going through InvokeAsync lets this run both from the OnRefresh handler and from
                // UI events.
                await InvokeAsync(StateHasChanged);
            }

            /// <summary>
            /// Records the chosen method without re-rendering, whereas MethodSelection re-renders
            /// at once; OnInitializedAsync resets the choice to null.
            /// </summary>
            private void RunMethod(string methodName)
            {
                this.selectedMethod = methodName;
            }

            private void MethodSelection(string methodName)
            {
                this.selectedMethod = methodName;
                this.StateHasChanged();
            }

            /// <summary>
            /// Starts the editing of a sub sbe (BusinessEntity) by initializing the SbeEditState object.
            /// </summary>
            /// <param name="sbe">The sbe to be edited.</param>
            private async Task StartSubSbeEdit(SilverBusinessEntity sbe)
            {
                // Setting EditSubSbe is enough to open the edit dialog, because the row-selection
                // EventCallback re-renders this component and RenderContent then adds the dialog.
                // The new state is built from the solution, the sub controller and the chosen row.
                EditSubSbe = new SbeEditState(this.Solution, this.SubSilverBc, sbe, null, this.serviceProvider);
            }


            /// <summary>
            /// Closes the UpsertSbePopup.
            /// </summary>
            private async Task CloseUpsertSbePopup()
            {
                // This component owns the state, so it disposes it before clearing the field. The
                // close, overlay and OnCompelete handlers all lead here; a second call finds
                // EditSubSbe null, skips disposal and only reloads again.
                EditSubSbe?.Dispose();
                EditSubSbe = null;
                await this.LoadSbel();
            }

            /// <summary>
            /// On the dispatcher, resets the inner dialog's parameters through the captured
            /// reference, then clears the flag so RenderContent drops the dialog.
            /// </summary>
            private async Task CloseBulkAction()
            {
                await InvokeAsync(() =>
                {
                    BulkActionDialog.CleanParameters();
                    this.showBulkActionDialog = false;
                });
            }
            
            /// <summary>
            /// Forwards to ISilverJsHandler.UpdateUrl with the second argument fixed to true.
            /// </summary>
            private async Task UpdateUrl(string url)
            {
                await silverJsHandler.UpdateUrl(url, true);
            }

            /// <summary>
            /// Takes the filters from the search button and hides the button's field panel through
            /// the captured reference, which exists only when ShowSearchBtn rendered it. It then
            /// reloads and re-renders so the new chips appear.
            /// </summary>
            private async Task Search(List<SearchFieldModel> searchFields)
            {
                this.SearchFields = searchFields;
                this.searchBtn.ShowSearchFields = false;
                await this.LoadSbel();
                this.StateHasChanged();
            }

            /// <summary>
            /// Empty or null chip values are ignored. Otherwise the matching filter is removed and
            /// the list is reloaded.
            /// </summary>
            private async Task RemoveSearchField(ChipEventArgs arg)
            {
                if (arg.Value != null && arg.Value!="")
                {
                    if(SearchFields.Count>0)
                    {
                        // Removes the first filter whose PropertyName equals the chip value. When
                        // none matches, FirstOrDefault yields null and no filter is removed, yet
                        // the list is still reloaded below.
                        var deletedSearchField = SearchFields.Where(x => x.PropertyName == arg.Value).FirstOrDefault();
                        this.SearchFields.Remove(deletedSearchField);
                    }
                    await this.LoadSbel();
                    this.StateHasChanged();
                }
            }

            /// <summary>
            /// Receives the list SbelTable loaded and uses it as the bulk-action rows. As a plain
            /// Action it triggers no render, so StateHasChanged is queued through InvokeAsync to
            /// show or hide the Bulk Actions button.
            /// </summary>
            private void OnSbelLoad(SilverBusinessEntityList sbel)
            {
                this.BulkActionSbel = sbel;
                InvokeAsync(StateHasChanged);
            }

            private async Task BulkActionMethodExecuted()
            {
                // Clearing this first hides the Bulk Actions button until LoadSbel assigns the
                // reloaded list.
                this.BulkActionSbel = null;
                await this.LoadSbel();
            }
            
            private void AddNewSbe()
            {
            }

            /// <summary>
            /// Keyboard counterpart of the Bulk Actions button with the same non-empty check, so
            /// the dialog does not open without rows.
            /// </summary>
            private void OnBulkActionHotKey()
            {
                if(this.BulkActionSbel != null && this.BulkActionSbel.Count > 0)
                { 
                    this.showBulkActionDialog = true;
                    this.StateHasChanged();
                }
            }

            /// <summary>
            /// Keyboard counterpart of the refresh button.
            /// </summary>
            private async Task OnRefreshHotKey()
            {
                await this.LoadSbel();
            }
            void IDisposable.Dispose()
            {
                // Detaches the OnRefresh handler so the parent state stops calling into this
                // component once it is removed. Detaching a handler that was never attached, as
                // for a hidden list, changes nothing.
                this.SbeEditState.OnRefresh -= OnSbeRefresh;
            }

        }
    }
