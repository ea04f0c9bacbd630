/*
 * Renders a business entity's details view as a CSS grid. The grid's columns, rows and gaps come
 * from SbeDetailsLayout on the cascaded SbeEditState, and nothing renders when that layout is
 * null. Each layout item is matched by its runtime type and turned into the component that shows
 * it, in most cases inside GenericGridItemWrapper, which receives the item as BaseItem. Parts of
 * SbeEditState, such as the entity in Sbe and the controller configuration in SilverBc, are read
 * here and passed down as parameters. Sub-controllers can appear as a list, a stack, an accordion
 * or a tab strip, and both tab strips send tab selection through DisableSwiping.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Silver.Blazor.ExtendedServices;
using Silver.BusinessEntities;
using Silver.Configuration;
using Silver.Models;
using Silver.Models.Addons;
using Silver.Models.Dashboard;
using Silver.Models.Dashboard.Grid;
using Silver.Models.Enums;
using Silver.Models.Template.CardButton;
using Silver.Services;
using Syncfusion.Blazor.Navigations;

namespace Silver.Blazor.Components.BusinessEntity.BeViewComponents {
    /// <summary>
    /// Layout host for the entity view, whose output is built with RenderTreeBuilder calls. Each
    /// Open, Add and Close call carries a literal sequence number that Blazor's diff uses to match
    /// frames between renders. When adding a branch, give it new numbers and keep the existing ones
    /// stable for their call sites, or siblings may be torn down and rebuilt instead of updated.
    /// </summary>
    public class BeViewLayout : SilverSolutionComponentBase {

        [Inject]
        private INavigationService navService { get; set; } = null!;
        [Inject]
        private NavigationManager navManager { get; set; } = null!;
        private string? mediaQuery;

        /// <summary>
        /// Runs on each render of this component and walks SbeDetailsLayout.LayoutItems from the
        /// start every time. A change to the layout, to an item's settings or to the edit state
        /// therefore shows up on the next re-render, for example after the action queue list calls
        /// back.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder __builder) {
            // When the edit state carries no details layout, the method emits nothing at all, not
            // even the container div. The view stays blank until a layout is set and the component
            // renders again.
            if (SbeEditState.SbeDetailsLayout is not null) {
                __builder.OpenElement(0, "div");
                __builder.AddAttribute(1, "class", "grid-layout-container");
                // Builds the inline grid style from the layout's own helpers. Example: if
                // GetColumnGridTemplate returns "1fr 2fr", GetRowGridTemplate returns "auto 1fr"
                // and both gap values render as "8px", the attribute reads
                // grid-template-columns:1fr 2fr; grid-template-rows:auto 1fr; row-gap:8px;
                // column-gap:8px; with a newline after each of the first three semicolons. The
                // pieces are concatenated exactly as returned, so their format is up to those
                // helpers.
                __builder.AddAttribute(2, "style", "grid-template-columns:" + SbeEditState.SbeDetailsLayout.GetColumnGridTemplate() + ";\ngrid-template-rows:" + SbeEditState.SbeDetailsLayout.GetRowGridTemplate() + ";\nrow-gap:" + SbeEditState.SbeDetailsLayout.RowGaps.GetStyleValueString() + ";\ncolumn-gap:" + SbeEditState.SbeDetailsLayout.ColumnsGap.GetStyleValueString() + ";");
                // Items render in list order. Cast throws InvalidCastException as soon as an
                // element is not a GridBaseItem. The switch tests its type patterns from top to
                // bottom, so if one item type derives from another listed earlier, the earlier
                // case takes it. An item whose type is not listed reaches default and adds nothing
                // to the grid.
                foreach (var item in SbeEditState.SbeDetailsLayout.LayoutItems.Cast<GridBaseItem>()) {
                    switch(item) {
                        // Embedded items are one of the two cases that skip the wrapper:
                        // GridEmbbededView gets the typed item directly and is not placed inside
                        // GenericGridItemWrapper.
                        case GridEmbeddedItem gridEmbeddedItem:
                            __builder.OpenComponent<Silver.Blazor.Components.General.Dashboard.GridEmbbededView>(3);
                            __builder.AddComponentParameter(4, "GridEmbbededItem", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Silver.Models.Dashboard.Grid.GridEmbeddedItem>(gridEmbeddedItem));
                            __builder.CloseComponent();
                            break;
                        // From here most cases share one shape. GenericGridItemWrapper gets the
                        // untyped item as BaseItem, and the actual content goes in as its
                        // ChildContent fragment. BeViewRequiredFieldVisibilitySwitch is given no
                        // parameters here.
                        case GridRequiredFieldVisibilityItem:
                            __builder.OpenComponent<Silver.Blazor.Components.General.Dashboard.GenericGridItemWrapper>(5);
                            __builder.AddComponentParameter(6, "BaseItem", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Silver.Models.Dashboard.Grid.GridBaseItem>(item));
#pragma warning disable ASP0006 
                            // The ChildContent lambda does not run now. It is a delegate that the
                            // wrapper invokes when it renders its own content, and it writes into
                            // the builder it is handed (__builder2), not into this method's
                            // builder.
                            __builder.AddAttribute(7, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
                                __builder2.OpenComponent<BeViewRequiredFieldVisibilitySwitch>(8);
                                __builder2.CloseComponent();
                            }));
#pragma warning restore ASP0006
                            __builder.CloseComponent();
                            break;
                        // Same wrapper shape for the fields visibility slider, which also receives
                        // no parameters from this component.
                        case GridVisibilitySliderItem:
                            __builder.OpenComponent<Silver.Blazor.Components.General.Dashboard.GenericGridItemWrapper>(9);
                            __builder.AddComponentParameter(10, "BaseItem", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Silver.Models.Dashboard.Grid.GridBaseItem>(item));
#pragma warning disable ASP0006 
                            __builder.AddAttribute(11, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
                                __builder2.OpenComponent<BeViewFieldsVisibilitySlider>(12);
                                __builder2.CloseComponent();
                            }));
#pragma warning restore ASP0006
                            __builder.CloseComponent();
                            break;
                        // Table-type switch item: CompactViewSwitcher goes inside the wrapper,
                        // with no parameters.
                        case GridTableTypeSwitchItem:
                            __builder.OpenComponent<Silver.Blazor.Components.General.Dashboard.GenericGridItemWrapper>(13);
                            __builder.AddComponentParameter(14, "BaseItem", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Silver.Models.Dashboard.Grid.GridBaseItem>(item));
#pragma warning disable ASP0006 
                            __builder.AddAttribute(15, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
                                __builder2.OpenComponent<CompactViewSwitcher>(16);
                                __builder2.CloseComponent();
                            }));
#pragma warning restore ASP0006
                            __builder.CloseComponent();
                            break;
                        // Action queue item: the list is opened with the BusinessEntity access
                        // level from its own ActionHandlerAccessLevel enum.
                        case GridUserActionQueueListItem:
                            __builder.OpenComponent<Silver.Blazor.Components.General.Dashboard.GenericGridItemWrapper>(17);
                            __builder.AddComponentParameter(18, "BaseItem", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Silver.Models.Dashboard.Grid.GridBaseItem>(item));
#pragma warning disable ASP0006 
                            __builder.AddAttribute(19, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
                                __builder2.OpenComponent<Silver.Blazor.Components.User.UserActionQueueList>(20);
                                __builder2.AddComponentParameter(21, "AccessType", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Silver.Blazor.Components.User.UserActionQueueList.ActionHandlerAccessLevel>(Silver.Blazor.Components.User.UserActionQueueList.ActionHandlerAccessLevel.BusinessEntity));
                                // OnActionsCompleted is bound to StateHasChanged with this
                                // component as the receiver. When the list reports that its
                                // actions have finished, this layout re-renders and runs every
                                // grid item through the switch again against the current
                                // SbeEditState.
                                __builder2.AddComponentParameter(22, "OnActionsCompleted", Microsoft.AspNetCore.Components.EventCallback.Factory.Create(this, StateHasChanged));
                                __builder2.CloseComponent();
                            }));
#pragma warning restore ASP0006
                            __builder.CloseComponent();
                            break;
                        // Controller title item: ControllerTitle goes inside the wrapper with no
                        // parameters.
                        case GridBusinessControllerTitleItem:
                            __builder.OpenComponent<Silver.Blazor.Components.General.Dashboard.GenericGridItemWrapper>(23);
                            __builder.AddComponentParameter(24, "BaseItem", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Silver.Models.Dashboard.Grid.GridBaseItem>(item));
#pragma warning disable ASP0006 
                            __builder.AddAttribute(25, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
                                __builder2.OpenComponent<Silver.Blazor.Components.BusinessController.ControllerTitle>(26);
                                __builder2.CloseComponent();
                            }));
#pragma warning restore ASP0006
                            __builder.CloseComponent();
                            break;
                        case GridBusinessEntityTitleItem:
                            __builder.OpenComponent<Silver.Blazor.Components.General.Dashboard.GenericGridItemWrapper>(27);
                            __builder.AddComponentParameter(28, "BaseItem", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Silver.Models.Dashboard.Grid.GridBaseItem>(item));
#pragma warning disable ASP0006 
                            __builder.AddAttribute(29, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
                                __builder2.OpenComponent<BusinessEntityDisplayText>(30);
                                // BusinessEntityDisplayText is handed whatever entity
                                // SbeEditState.Sbe holds at the moment the wrapper runs this
                                // fragment.
                                __builder2.AddComponentParameter(31, "Sbe", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Silver.BusinessEntities.SilverBusinessEntity>(SbeEditState.Sbe));
                                __builder2.CloseComponent();
                            }));
#pragma warning restore ASP0006
                            __builder.CloseComponent();
                            break;
                        // Header bar item: BeViewControlBar goes inside the wrapper with no
                        // parameters.
                        case GridHeaderBarItem:
                            __builder.OpenComponent<Silver.Blazor.Components.General.Dashboard.GenericGridItemWrapper>(32);
                            __builder.AddComponentParameter(33, "BaseItem", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Silver.Models.Dashboard.Grid.GridBaseItem>(item));
#pragma warning disable ASP0006 
                            __builder.AddAttribute(34, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
                                __builder2.OpenComponent<BeViewControlBar>(35);
                                __builder2.CloseComponent();
                            }));
#pragma warning restore ASP0006
                            __builder.CloseComponent();
                            break;
                        // An entity item becomes a tab strip only when all five checks hold: the
                        // item asks to include sub-controllers, SbeEditState has no Card, the item
                        // has no TemplateId, the entity's Data.EditMode is Full, and the
                        // controller configuration lists at least one sub-controller. Example: the
                        // same item with an EditMode other than Full, or with a TemplateId set,
                        // takes the else branch and shows the form alone.
                        case GridBusinessEntityItem
                        gridBusinessEntityItem:
                            if (gridBusinessEntityItem.IncludeSubControllers && SbeEditState.Card == null && gridBusinessEntityItem.TemplateId == null && SbeEditState.Sbe.Data.EditMode == EditModes.Full && SbeEditState.SilverBc.Configuration.SubControllers.Count > 0) {
                                // Tab branch: an SfTab whose first tab holds BeViewForm and whose
                                // remaining tabs each hold one SubControllerPage.
                                __builder.OpenComponent<Silver.Blazor.Components.General.Dashboard.GenericGridItemWrapper>(36);
                                __builder.AddComponentParameter(37, "BaseItem", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Silver.Models.Dashboard.Grid.GridBaseItem>(item));
#pragma warning disable ASP0006 
                                __builder.AddAttribute(38, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
                                    __builder2.OpenComponent<SfTab>(39);
                                    __builder2.AddAttribute(40, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                                        // Both directions use AnimationEffect.None with a 50 ms
                                        // duration, so switching tabs shows no visible animation.
                                        __builder3.OpenComponent<TabAnimationSettings>(41);
                                        __builder3.AddAttribute(42, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                                            __builder4.OpenComponent<TabAnimationPrevious>(43);
                                            __builder4.AddComponentParameter(44, "Effect", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Syncfusion.Blazor.AnimationEffect>(Syncfusion.Blazor.AnimationEffect.None));
                                            __builder4.AddComponentParameter(45, "Duration", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<int>(50));
                                            __builder4.CloseComponent();
                                            __builder4.AddMarkupContent(46, "\n                                    ");
                                            __builder4.OpenComponent<TabAnimationNext>(47);
                                            __builder4.AddComponentParameter(48, "Effect", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Syncfusion.Blazor.AnimationEffect>(Syncfusion.Blazor.AnimationEffect.None));
                                            __builder4.AddComponentParameter(49, "Duration", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<int>(50));
                                            __builder4.CloseComponent();
                                        }));
                                        __builder3.CloseComponent();
                                        __builder3.AddMarkupContent(50, "\n                                ");
                                        __builder3.OpenComponent<TabEvents>(51);
                                        // Selecting fires before a tab becomes active.
                                        // DisableSwiping cancels the change when it came from a
                                        // swipe, so only clicks and other non-swipe selection
                                        // switch tabs here.
                                        __builder3.AddComponentParameter(52, "Selecting", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Syncfusion.Blazor.Navigations.SelectingEventArgs>(this, DisableSwiping));
                                        __builder3.CloseComponent();
                                        __builder3.AddMarkupContent(53, "\n                                ");
                                        __builder3.OpenComponent<TabItems>(54);
                                        __builder3.AddAttribute(55, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                                            // The first tab is headed with the controller's UiName
                                            // and holds the entity form. Unlike the else branch,
                                            // it renders the form without the
                                            // GridBusinessEntityItem cascade.
                                            __builder4.OpenComponent<TabItem>(56);
                                            __builder4.AddAttribute(57, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder5) => {
                                                __builder5.OpenComponent<TabHeader>(58);
                                                __builder5.AddComponentParameter(59, "Text", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(SbeEditState.SilverBc.Configuration.UiName));
                                                __builder5.CloseComponent();
                                            }));
                                            __builder4.AddAttribute(60, "ContentTemplate", (Microsoft.AspNetCore.Components.RenderFragment)((__builder5) => {
                                                __builder5.OpenComponent<Silver.Blazor.Components.BusinessEntity.BeViewComponents.Form.BeViewForm>(61);
                                                __builder5.CloseComponent();
                                            }));
                                            __builder4.CloseComponent();
                                            // Adds one tab per configured sub-controller, in
                                            // configuration order. Each iteration of a C# foreach
                                            // has its own subController variable, so the header
                                            // and content lambdas, which run later when SfTab
                                            // renders them, each see their own sub-controller
                                            // rather than the last one.
                                            foreach (var subController in SbeEditState.SilverBc.Configuration.SubControllers) {
                                                __builder4.OpenComponent<TabItem>(62);
                                                __builder4.AddAttribute(63, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder5) => {
                                                    __builder5.OpenComponent<TabHeader>(64);
                                                    __builder5.AddComponentParameter(65, "Text", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(subController.UiName));
                                                    __builder5.CloseComponent();
                                                }));
                                                __builder4.AddAttribute(66, "ContentTemplate", (Microsoft.AspNetCore.Components.RenderFragment)((__builder5) => {
                                                    // Pages in these tabs get only
                                                    // BusinessSubController, so their title, page size
                                                    // and search button follow SubControllerPage's own
                                                    // defaults.
                                                    __builder5.OpenComponent<Silver.Blazor.Components.BusinessController.SubControllerPage>(67);
                                                    __builder5.AddComponentParameter(68, "BusinessSubController", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Silver.Configuration.BusinessSubController>(subController));
                                                    __builder5.CloseComponent();
                                                }));
                                                __builder4.CloseComponent();
                                            }
                                        }));
                                        __builder3.CloseComponent();
                                    }));
                                    __builder2.CloseComponent();
                                }));
#pragma warning restore ASP0006
                                __builder.CloseComponent();
                                break;
                            } else {
                                // Form-only branch: BeViewForm is wrapped in a CascadingValue
                                // named GridBusinessEntityItem. Descendants that declare a
                                // cascading parameter with exactly that name receive this item.
                                // Renaming the string here without updating those consumers leaves
                                // their parameter unset.
                                __builder.OpenComponent<Silver.Blazor.Components.General.Dashboard.GenericGridItemWrapper>(69);
                                __builder.AddComponentParameter(70, "BaseItem", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Silver.Models.Dashboard.Grid.GridBaseItem>(item));
#pragma warning disable ASP0006
                                __builder.AddAttribute(71, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
                                    __builder2.OpenComponent<Microsoft.AspNetCore.Components.CascadingValue<Silver.Models.Dashboard.Grid.GridBusinessEntityItem>>(72);
                                    __builder2.AddAttribute(73, "Value", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Silver.Models.Dashboard.Grid.GridBusinessEntityItem>(gridBusinessEntityItem));
                                    __builder2.AddAttribute(74, "Name", "GridBusinessEntityItem");
                                    __builder2.AddAttribute(75, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                                        __builder3.OpenComponent<Silver.Blazor.Components.BusinessEntity.BeViewComponents.Form.BeViewForm>(76);
                                        __builder3.CloseComponent();
                                    }));
                                    __builder2.CloseComponent();
                                }));
#pragma warning restore ASP0006
                                __builder.CloseComponent();
                                break;
                            }
                        // Sub-controller item: the view type picks one of four layouts inside the
                        // wrapper, and an unlisted value hits default and leaves the wrapper
                        // empty. All four layouts use the same selection rule. A null or empty
                        // SelectedSubControllers shows every configured sub-controller in
                        // configuration order. Otherwise the ids are looked up in their listed
                        // order, unknown ids are skipped, and a repeated id shows that
                        // sub-controller twice. Example: configuration [A, B, C] with selection
                        // [C, X, A] yields C, then A.
                        case GridSubControllerItem gridSubControllerItem:
 #pragma warning disable ASP0006
                            __builder.OpenComponent<Silver.Blazor.Components.General.Dashboard.GenericGridItemWrapper>(77);
                            __builder.AddComponentParameter(78, "BaseItem", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Silver.Models.Dashboard.Grid.GridBaseItem>(item));
                            __builder.AddAttribute(79, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
                                switch (gridSubControllerItem.SubControllersViewType) {
                                    case GridSubControllerViewType.List:
                                        __builder2.OpenElement(80, "div");
                                        // List view: a div classed sub-controllers-container and
                                        // stack, plus the lowercased orientation name. For
                                        // Orientation.Vertical this gives
                                        // "sub-controllers-container stack vertical", and the
                                        // stylesheet for those classes decides the actual
                                        // arrangement.
                                        __builder2.AddAttribute(81, "class", $"sub-controllers-container stack {gridSubControllerItem.Orientation.ToString().ToLower()}");
                                        if (gridSubControllerItem.SelectedSubControllers == null || gridSubControllerItem.SelectedSubControllers.Count == 0) {
                                            foreach (var subController in SbeEditState.SilverBc.Configuration.SubControllers) {
                                                __builder2.OpenComponent<Silver.Blazor.Components.BusinessController.SubControllerPage>(82);
                                                __builder2.AddComponentParameter(83, "Title", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(subController.UiName));
                                                // List pages show their title, start with 50 rows
                                                // per page and hide the search button.
                                                __builder2.AddComponentParameter(84, "InitialPageSize", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<int>(50));
                                                __builder2.AddComponentParameter(85, "ShowSearchBtn", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(false));
                                                __builder2.AddComponentParameter(86, "ShowTitle", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(true));
                                                __builder2.AddComponentParameter(87, "BusinessSubController", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Silver.Configuration.BusinessSubController>(subController));
                                                __builder2.CloseComponent();
                                            }
                                        }
                                        else {
                                            foreach (var scId in gridSubControllerItem.SelectedSubControllers) {
                                                // Each selected id is found by a linear search. If
                                                // two configured sub-controllers share an Id, the
                                                // first in configuration order wins. FirstOrDefault
                                                // yields null for an id with no match, and the check
                                                // below skips it.
                                                BusinessSubController? subController = SbeEditState.SilverBc.Configuration.SubControllers.Where(x => x.Id == scId).FirstOrDefault();

                                                if (subController != null) {
                                                    __builder2.OpenComponent<Silver.Blazor.Components.BusinessController.SubControllerPage>(88);
                                                    __builder2.AddComponentParameter(89, "Title", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(subController.UiName));
                                                    __builder2.AddComponentParameter(90, "InitialPageSize", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<int>(50));
                                                    __builder2.AddComponentParameter(91, "ShowSearchBtn", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(false));
                                                    __builder2.AddComponentParameter(92, "ShowTitle", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(true));
                                                    __builder2.AddComponentParameter(93, "BusinessSubController", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Silver.Configuration.BusinessSubController>(subController));
                                                    __builder2.CloseComponent();
                                                }
                                            }
                                        }
                                        __builder2.CloseElement();
                                        break;
                                    case GridSubControllerViewType.Stack:
                                        __builder2.OpenElement(94, "div");
                                        // Stack view: same selection rule as the list, but the
                                        // container carries the class extended instead of stack.
                                        // The pages get only the sub-controller, so their title,
                                        // page size and search button follow SubControllerPage's
                                        // defaults.
                                        __builder2.AddAttribute(95, "class", $"sub-controllers-container extended {gridSubControllerItem.Orientation.ToString().ToLower()}");
                                        if (gridSubControllerItem.SelectedSubControllers == null || gridSubControllerItem.SelectedSubControllers.Count == 0) {
                                            foreach (var subController in SbeEditState.SilverBc.Configuration.SubControllers) {
                                                __builder2.OpenComponent<Silver.Blazor.Components.BusinessController.SubControllerPage>(96);
                                                __builder2.AddComponentParameter(97, "BusinessSubController", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Silver.Configuration.BusinessSubController>(subController));
                                                __builder2.CloseComponent();
                                            }
                                        }
                                        else {
                                            foreach (var scId in gridSubControllerItem.SelectedSubControllers) {
                                                BusinessSubController? subController = SbeEditState.SilverBc.Configuration.SubControllers.Where(x => x.Id == scId).FirstOrDefault();

                                                if (subController != null) {
                                                    __builder2.OpenComponent<Silver.Blazor.Components.BusinessController.SubControllerPage>(98);
                                                    __builder2.AddComponentParameter(99, "BusinessSubController", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Silver.Configuration.BusinessSubController>(subController));
                                                    __builder2.CloseComponent();
                                                }
                                            }
                                        }
                                        __builder2.CloseElement();
                                        break;
                                    case GridSubControllerViewType.Collapsible:
                                        // Collapsible view: one SfAccordion item per shown
                                        // sub-controller, with a header div holding the UiName.
                                        // The page inside has its own title turned off because the
                                        // header already shows the name, starts at 50 rows and has
                                        // no search button.
                                        __builder2.OpenComponent<SfAccordion>(100);
                                        __builder2.AddAttribute(101, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                                            __builder3.OpenComponent<AccordionItems>(102);
                                            __builder3.AddAttribute(103, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                                                // The selection check sits inside the AccordionItems
                                                // fragment, so it is evaluated when the accordion
                                                // renders its items, not when this method runs.
                                                if (gridSubControllerItem.SelectedSubControllers == null || gridSubControllerItem.SelectedSubControllers.Count == 0) {
                                                    foreach (var subController in SbeEditState.SilverBc.Configuration.SubControllers) {
                                                        __builder4.OpenComponent<AccordionItem>(104);
                                                        __builder4.AddAttribute(105, "HeaderTemplate", (Microsoft.AspNetCore.Components.RenderFragment)((__builder5) => {
                                                            __builder5.OpenElement(106, "div");
                                                            __builder5.AddContent(107, subController.UiName);
                                                            __builder5.CloseElement();
                                                        }));
                                                        __builder4.AddAttribute(108, "ContentTemplate", (Microsoft.AspNetCore.Components.RenderFragment)((__builder5) => {
                                                            __builder5.OpenComponent<Silver.Blazor.Components.BusinessController.SubControllerPage>(109);
                                                            __builder5.AddComponentParameter(110, "InitialPageSize", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<int>(50));
                                                            __builder5.AddComponentParameter(111, "ShowSearchBtn", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(false));
                                                            __builder5.AddComponentParameter(112, "ShowTitle", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(false));
                                                            __builder5.AddComponentParameter(113, "BusinessSubController", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Silver.Configuration.BusinessSubController>(subController));
                                                            __builder5.CloseComponent();
                                                        }));
                                                        __builder4.CloseComponent();
                                                    }
                                                }
                                                else {
                                                    foreach (var scId in gridSubControllerItem.SelectedSubControllers) {
                                                        // Same lookup as the list view: the first match by
                                                        // Id is used and an unknown id adds no accordion
                                                        // item.
                                                        BusinessSubController? subController = SbeEditState.SilverBc.Configuration.SubControllers.Where(x => x.Id == scId).FirstOrDefault();

                                                        if (subController != null) {
                                                            __builder4.OpenComponent<AccordionItem>(114);
                                                            __builder4.AddAttribute(115, "HeaderTemplate", (Microsoft.AspNetCore.Components.RenderFragment)((__builder5) => {
                                                                __builder5.OpenElement(116, "div");
                                                                __builder5.AddContent(117, subController.UiName);
                                                                __builder5.CloseElement();
                                                            }));
                                                            __builder4.AddAttribute(118, "ContentTemplate", (Microsoft.AspNetCore.Components.RenderFragment)((__builder5) => {
                                                                __builder5.OpenComponent<Silver.Blazor.Components.BusinessController.SubControllerPage>(119);
                                                                __builder5.AddComponentParameter(120, "InitialPageSize", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<int>(50));
                                                                __builder5.AddComponentParameter(121, "ShowSearchBtn", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(false));
                                                                __builder5.AddComponentParameter(122, "ShowTitle", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(false));
                                                                __builder5.AddComponentParameter(123, "BusinessSubController", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Silver.Configuration.BusinessSubController>(subController));
                                                                __builder5.CloseComponent();
                                                            }));
                                                            __builder4.CloseComponent();
                                                        }
                                                    }
                                                }
                                            }));
                                            __builder3.CloseComponent();
                                        }));
                                        __builder2.CloseComponent();
                                        break;
                                    case GridSubControllerViewType.Tabs:
                                        __builder2.OpenComponent<SfTab>(124);
                                        // Tabs view: Orientation.Vertical puts the tab headers on
                                        // the left, and any other orientation places them on top.
                                        __builder2.AddComponentParameter(125, "HeaderPlacement", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Syncfusion.Blazor.Navigations.HeaderPosition>(gridSubControllerItem.Orientation == Silver.Models.Enums.Orientation.Vertical ? HeaderPosition.Left : HeaderPosition.Top));
                                        __builder2.AddAttribute(126, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                                            // Uses the same no-effect 50 ms animations as the
                                            // entity tab strip, and DisableSwiping below blocks
                                            // swipe selection here too.
                                            __builder3.OpenComponent<TabAnimationSettings>(127);
                                            __builder3.AddAttribute(128, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                                                __builder4.OpenComponent<TabAnimationPrevious>(129);
                                                __builder4.AddComponentParameter(130, "Effect", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Syncfusion.Blazor.AnimationEffect>(Syncfusion.Blazor.AnimationEffect.None));
                                                __builder4.AddComponentParameter(131, "Duration", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<int>(50));
                                                __builder4.CloseComponent();
                                                __builder4.AddMarkupContent(132, "\n                                        ");
                                                __builder4.OpenComponent<TabAnimationNext>(133);
                                                __builder4.AddComponentParameter(134, "Effect", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Syncfusion.Blazor.AnimationEffect>(Syncfusion.Blazor.AnimationEffect.None));
                                                __builder4.AddComponentParameter(135, "Duration", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<int>(50));
                                                __builder4.CloseComponent();
                                            }));
                                            __builder3.CloseComponent();
                                            __builder3.AddMarkupContent(136, "\n                                    ");
                                            __builder3.OpenComponent<TabEvents>(137);
                                            __builder3.AddComponentParameter(138, "Selecting", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Syncfusion.Blazor.Navigations.SelectingEventArgs>(this, DisableSwiping));
                                            __builder3.CloseComponent();
                                            __builder3.AddMarkupContent(139, "\n                                    ");
                                            __builder3.OpenComponent<TabItems>(140);
                                            __builder3.AddAttribute(141, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                                                if (gridSubControllerItem.SelectedSubControllers == null || gridSubControllerItem.SelectedSubControllers.Count == 0) {
                                                    foreach (var subController in SbeEditState.SilverBc.Configuration.SubControllers) {
                                                        // One tab per sub-controller, headed with its
                                                        // UiName. The page has its own title turned off
                                                        // because the tab header carries it, starts at 50
                                                        // rows and has no search button.
                                                        __builder4.OpenComponent<TabItem>(142);
                                                        __builder4.AddAttribute(143, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder5) => {
                                                            __builder5.OpenComponent<TabHeader>(144);
                                                            __builder5.AddComponentParameter(145, "Text", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(subController.UiName));
                                                            __builder5.CloseComponent();
                                                        }));
                                                        __builder4.AddAttribute(146, "ContentTemplate", (Microsoft.AspNetCore.Components.RenderFragment)((__builder5) => {
                                                            __builder5.OpenComponent<Silver.Blazor.Components.BusinessController.SubControllerPage>(147);
                                                            __builder5.AddComponentParameter(148, "InitialPageSize", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<int>(50));
                                                            __builder5.AddComponentParameter(149, "ShowSearchBtn", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(false));
                                                            __builder5.AddComponentParameter(150, "ShowTitle", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(false));
                                                            __builder5.AddComponentParameter(151, "BusinessSubController", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Silver.Configuration.BusinessSubController>(subController));
                                                            __builder5.CloseComponent();
                                                        }));
                                                        __builder4.CloseComponent();
                                                    }
                                                }
                                                else {
                                                    foreach (var scId in gridSubControllerItem.SelectedSubControllers) {
                                                        // Unknown ids are dropped here as in the other
                                                        // views. A selection made entirely of unknown ids
                                                        // therefore yields an SfTab with no tabs, not the
                                                        // full list, because the fallback to all
                                                        // sub-controllers applies only to a null or empty
                                                        // selection.
                                                        BusinessSubController? subController = SbeEditState.SilverBc.Configuration.SubControllers.Where(x => x.Id == scId).FirstOrDefault();
                                                        if (subController != null) {
                                                            __builder4.OpenComponent<TabItem>(152);
                                                            __builder4.AddAttribute(153, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder5) => {
                                                                __builder5.OpenComponent<TabHeader>(154);
                                                                __builder5.AddComponentParameter(155, "Text", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(subController.UiName));
                                                                __builder5.CloseComponent();
                                                            }));
                                                            __builder4.AddAttribute(156, "ContentTemplate", (Microsoft.AspNetCore.Components.RenderFragment)((__builder5) => {
                                                                __builder5.OpenComponent<Silver.Blazor.Components.BusinessController.SubControllerPage>(157);
                                                                __builder5.AddComponentParameter(158, "InitialPageSize", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<int>(50));
                                                                __builder5.AddComponentParameter(159, "ShowSearchBtn", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(false));
                                                                __builder5.AddComponentParameter(160, "ShowTitle", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(false));
                                                                __builder5.AddComponentParameter(161, "BusinessSubController", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Silver.Configuration.BusinessSubController>(subController));
                                                                __builder5.CloseComponent();
                                                            }));
                                                            __builder4.CloseComponent();
                                                        }
                                                    }
                                                }
                                            }));
                                            __builder3.CloseComponent();
                                        }));
                                        __builder2.CloseComponent();
                                        break;
                                    default:
                                        break;
                                }
                            }));
#pragma warning restore ASP0006
                            __builder.CloseComponent();
                            break;
                        case GridReplyItem:
 #pragma warning disable ASP0006
                            __builder.OpenComponent<Silver.Blazor.Components.General.Dashboard.GenericGridItemWrapper>(162);
                            __builder.AddComponentParameter(163, "BaseItem", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Silver.Models.Dashboard.Grid.GridBaseItem>(item));
                            __builder.AddAttribute(164, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
                                // Reply item: ReplyView goes inside the wrapper and is given no
                                // parameters here.
                                __builder2.OpenComponent<Silver.Blazor.Components.BusinessEntity.BeViewComponents.Form.Reply.ReplyView>(165);
                                __builder2.CloseComponent();
                            }));
#pragma warning restore ASP0006
                            __builder.CloseComponent();
                            break;
                        case GridManageButtonsItem
                        gridManageButtonsItem:
 #pragma warning disable ASP0006
                            __builder.OpenComponent<Silver.Blazor.Components.General.Dashboard.GenericGridItemWrapper>(166);
                            __builder.AddComponentParameter(167, "BaseItem", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Silver.Models.Dashboard.Grid.GridBaseItem>(item));
                            __builder.AddAttribute(168, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
                                __builder2.OpenElement(169, "div");
                                // Manage buttons item: a div classed dashboard-buttons-wrapper
                                // plus the lowercased orientation name, for example
                                // "dashboard-buttons-wrapper vertical". Inside it,
                                // BeViewActionButtons receives the item itself with edit buttons
                                // switched on.
                                __builder2.AddAttribute(170, "class", $"dashboard-buttons-wrapper " + gridManageButtonsItem.Orientation.ToString().ToLower());
                                __builder2.OpenComponent<Silver.Blazor.Components.BusinessEntity.BeViewComponents.ActionButtons.BeViewActionButtons>(171);
                                __builder2.AddComponentParameter(172, "GridManageButtons", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Silver.Models.Dashboard.Grid.GridManageButtonsItem>(gridManageButtonsItem));
                                __builder2.AddComponentParameter(173, "ShowEditButtons", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(true));
                                __builder2.CloseComponent();
                                __builder2.CloseElement();
                            }));
#pragma warning restore ASP0006
                            __builder.CloseComponent();
                            break;
                        case GridUserActionsItem gridUserActionsItem:
 #pragma warning disable ASP0006
                            __builder.OpenComponent<Silver.Blazor.Components.General.Dashboard.GenericGridItemWrapper>(174);
                            __builder.AddComponentParameter(175, "BaseItem", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Silver.Models.Dashboard.Grid.GridBaseItem>(item));
                            __builder.AddAttribute(176, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
                                __builder2.OpenElement(177, "div");
                                // User actions item: the same wrapper classes and button
                                // component, but with user-action buttons on. The item's
                                // SelectedUserActions list is passed as given, and its orientation
                                // is forwarded as a parameter as well as used in the class.
                                __builder2.AddAttribute(178, "class", $"dashboard-buttons-wrapper " + gridUserActionsItem.Orientation.ToString().ToLower());
                                __builder2.OpenComponent<Silver.Blazor.Components.BusinessEntity.BeViewComponents.ActionButtons.BeViewActionButtons>(179);
                                __builder2.AddComponentParameter(180, "ShowUserActionButtons", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(true));
                                __builder2.AddComponentParameter(181, "SelectedUserActions", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Collections.Generic.List<string>>(gridUserActionsItem.SelectedUserActions));
                                __builder2.AddComponentParameter(182, "Orientation", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Silver.Models.Enums.Orientation>(gridUserActionsItem.Orientation));
                                // The controller's method buttons (BeViewMethodButton) have no item of their own: they show with the actions.
                                __builder2.AddComponentParameter(185, "ShowMethodButtons", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(true));
                                __builder2.CloseComponent();
                                __builder2.CloseElement();
                            }));
#pragma warning restore ASP0006
                            __builder.CloseComponent();
                            break;
                        // Text items, like embedded items, skip GenericGridItemWrapper and go
                        // straight to GridTextView with the typed item.
                        case GridTextItem gridTextItem:
                            __builder.OpenComponent<Silver.Blazor.Components.General.Dashboard.GridTextView>(183);
                            __builder.AddComponentParameter(184, "GridTextItem", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Silver.Models.Dashboard.Grid.GridTextItem>(gridTextItem));
                            __builder.CloseComponent();
                            break;
                        // A GridBaseItem subtype with no case above renders nothing and raises no
                        // error, so a new item type needs its own case before it can appear in the
                        // grid.
                        default:
                            break;
                    }
                }
                // Closes the grid container opened before the loop. The Open and Close calls
                // inside each case pair up, which keeps the builder's frame tree balanced.
                __builder.CloseElement();
            }
        }
        /// <summary>
        /// Supplied by an ancestor that cascades a value under the name SbeEditState, and the name
        /// must match exactly. The null! initializer only silences nullability checks. If no
        /// ancestor provides the value, the property stays null and the first access in
        /// BuildRenderTree throws a NullReferenceException.
        /// </summary>
        [CascadingParameter(Name = "SbeEditState")]
        public SbeEditState SbeEditState { get; set; } = null!;
        protected override void OnParametersSet() {
            if (SbeEditState.SbeDetailsLayout is not null) {
                mediaQuery = $"max-width:{SbeEditState.SbeDetailsLayout.Columns}px";
            }
        }
        private void HandleButtonClick(BeViewButtonMode mode) {
            switch (mode) { 
                case BeViewButtonMode.Edit:
                    SbeEditState.EditMode = true;
                    SbeEditState.SetSbeChange(true);
                    break;
                case BeViewButtonMode.Cancel:
                    SbeEditState.ClickCancel();
                    break;
                case BeViewButtonMode.Delete:
                    SbeEditState.NotifyOnDelete();
                    break;
                case BeViewButtonMode.Save:
                case BeViewButtonMode.SaveAndOpen:
                    SbeEditState.NotifyOnSave();
                    break;
                case BeViewButtonMode.SaveAndCopy:
                case BeViewButtonMode.SaveAsCopy:
                    SbeEditState.NotifyOnSaveAndCopy();
                    break;
                case BeViewButtonMode.SaveAndNew:
                    SbeEditState.NotifyOnSaveAndNew();
                    break;
                case BeViewButtonMode.Service:
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Shared by both tab strips as their Selecting handler. A selection whose IsSwiped flag is
        /// set is cancelled, so the current tab stays active. Any other selection passes through
        /// unchanged.
        /// </summary>
        public void DisableSwiping(Syncfusion.Blazor.Navigations.SelectingEventArgs args) {
            if (args.IsSwiped) {
                args.Cancel = true;
            }
        }
    }
}
