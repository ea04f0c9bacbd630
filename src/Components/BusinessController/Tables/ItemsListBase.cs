/*
 * Holds the parameters and behaviour behind the table, header menu and row components. BaseTable
 * recomputes VisibleColumns on every parameter set. It takes the list configuration's property
 * mappings or, if there are none, the main entity's properties flagged as list columns, and keeps
 * those whose optional column method is inactive or evaluates true. Header clicks build a fresh
 * sort model and hand it upward, while the header menu edits the cascading SortField and GroupBy
 * objects in place. Row clicks toggle selection, report the item, or navigate to it.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Silver.Blazor.ExtendedServices;
using Silver.Blazor.Infra;
using Silver.Blazor.Models;
using Silver.BusinessControllers;
using Silver.BusinessEntities;
using Silver.Configuration;
using Silver.Models;
using Silver.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Silver.Blazor.Components.BusinessController.Tables
{
    public partial class BaseTable : SilverSolutionComponentBase
    {
        [Parameter] public SilverBusinessEntityList? SelectedItems { get; set; }
        [Parameter] public EventCallback<SilverBusinessEntityList?> SelectedItemsChanged { get; set; }
        [CascadingParameter(Name = "SilverBC")]
        public SilverBusinessController SilverBC { get; set; }
        private List<string> VisibleColumns { get; set; } = new List<string>();

        protected override async Task OnParametersSetAsync()
        {
            // VisibleColumns is replaced rather than appended to, so columns from earlier
            // parameters never accumulate. Mappings are evaluated one at a time, and rendering
            // later orders them by OrdinalPosition.
            VisibleColumns = new List<string>();

            var leadingSbe = Sbel.FirstOrDefault();

            // Mappings configured on the list take precedence. Only when there are none does the
            // main entity's ListColumnField flag pick the candidates.
            if (Sbel.Configuration.Base.ListPropertyMappings.Count > 0)
            {
                foreach (var property in Sbel.Configuration.Base.ListPropertyMappings)
                {
                    await EvaluateProperty(property);
                }
            }
            else
            {
                foreach (var property in (from x in SilverBC.MainBusinessEntity.Data.Properties where x.Mapping.List.ListColumnField select x))
                {
                    await EvaluateProperty(property.Mapping);
                }
            }
        }
        /// <summary>
        /// A mapping with no column method, or with an inactive one, is always listed. Otherwise
        /// the awaited boolean from running that method against a list context built from Sbel
        /// decides. The stored FullBasePropertyName is later matched against BaseMappingFullName
        /// during rendering.
        /// </summary>
        private async Task EvaluateProperty(BusinessEntityPropertyMapping propertyMapping)
        {
            if (propertyMapping.List.ListColumnFieldMethod == null || !propertyMapping.List.ListColumnFieldMethod.IsActive)
            {
                VisibleColumns.Add(propertyMapping.Base.FullBasePropertyName);
                
            }
            else
            {
                bool isListed = await methodEvaluator.RunMethodCaller<bool>(new BusinessEntityListContext(Sbel), propertyMapping.List.ListColumnFieldMethod, "ListColumnFieldMethod");
                if (isListed)
                {
                    VisibleColumns.Add(propertyMapping.Base.FullBasePropertyName);
                }
            }
        }


        /// <summary>
        /// Updates SelectedItems and notifies the parent only when a different list instance
        /// arrives. Comparison is by reference, so passing the same list again raises nothing.
        /// </summary>
        private async Task OnSelectedItemsChange(SilverBusinessEntityList? updatedList)
        {
            if (updatedList != SelectedItems)
            {
                SelectedItems = updatedList;
                await SelectedItemsChanged.InvokeAsync(SelectedItems);
            }
        }
        [Parameter]
        public SilverBusinessEntityList Sbel { get; set; }

        [Parameter]
        public TableSelectionMode SelectionMode { get; set; } = TableSelectionMode.Inline;

        [Parameter] public EventCallback<SilverBusinessEntity> OnSelection { get; set; }
        [Parameter] public EventCallback OnGroupChange { get; set; }
        [Parameter] public EventCallback<SortFieldsModel> OnSortFieldChanged { get; set; }

        [CascadingParameter(Name = "SortField")] public SortFieldsModel? SortField { get; set; }
        [CascadingParameter(Name = "GroupBy")] public SortFieldsModel? GroupBy { get; set; }


        [Parameter]
        public SilverBusinessEntity Sbe { get; set; }

        [Inject] private IMethodEvaluator methodEvaluator { get; set; } = null!;

        /// <summary>
        /// Set to true by rendering once any row is written, and read after the body to decide on
        /// the fallback message row.
        /// </summary>
        bool hasItems = false;
        /// <summary>
        /// Cycles a column through three states. An unsorted column, or one other than the sorted
        /// column, becomes ascending; ascending becomes descending; any other direction clears the
        /// sort by setting Name to an empty string. Clicking one header three times thus gives
        /// ascending, descending, then no sort. The result is a new model copied from the cascading
        /// SortField, which stays untouched, and the parent applies it through OnSortFieldChanged.
        /// </summary>
        private void Sort(BusinessEntityProperty sbep)
        {

            SortFieldsModel newSortField = new() { Name = SortField?.Name, Direction = SortField?.Direction };
            if (newSortField.Name == sbep.MappingPropertyName)
            {
                if (newSortField.Direction == "ascending")
                {
                    newSortField.Direction = "descending";
                }
                else
                {
                    newSortField.Name = "";
                }
            }
            else
            {
                newSortField.Name = sbep.MappingPropertyName;
                newSortField.Direction = "ascending";
            }
            OnSortFieldChanged.InvokeAsync(newSortField);
        }
    }


    public partial class HeaderContextMenu : SilverSolutionComponentBase
    {
        [CascadingParameter(Name = "SortField")] public SortFieldsModel? SortField { get; set; }
        [CascadingParameter(Name = "GroupBy")] public SortFieldsModel? GroupBy { get; set; }

        /// <summary>
        /// The CSS id selector of the header cell this menu attaches to, matching the id BaseTable
        /// gives that column header.
        /// </summary>
        public string TargetId { get; set; }

        [Parameter]
        public BusinessEntityProperty Property { get; set; }
        [Parameter]
        public EventCallback OnGroupChange { get; set; }
        [CascadingParameter(Name = "SilverBC")]
        public SilverBusinessController SilverBC { get; set; }

        [Inject] private IControllerService controllerService { get; set; } = null!;
        public List<Syncfusion.Blazor.Navigations.MenuItem> MenuItems { get; set; } = new List<Syncfusion.Blazor.Navigations.MenuItem>();

        /// <summary>
        /// Rebuilds MenuItems from scratch on each parameter set. Because the work runs inside
        /// Task.Run, it then requests a re-render through InvokeAsync.
        /// </summary>
        protected override async Task OnParametersSetAsync()
        {
            await Task.Run(() =>
            {
                TargetId = "#HeaderMenu" + Property.MappingPropertyName;
                MenuItems = new List<Syncfusion.Blazor.Navigations.MenuItem>();

                // Group items appear only when a GroupBy value cascades and the property is one of
                // the main entity's GroupByFields.
                var hasGroup = GroupBy != null && SilverBC.MainBusinessEntity.Data.GroupByFields.Any(x => x.MappingPropertyName == Property.MappingPropertyName);

                if (hasGroup)
                {
                    // Only where a "GroupBy" value cascades (not in the bulk-action table).
                    if (GroupBy.Name == Property.MappingPropertyName)
                    {
                        MenuItems.Add(new() { Id = "ungroup", Text = "Remove Group", IconCss = "far fa-object-ungroup" });
                    }
                    else
                    {
                        MenuItems.Add(new() { Id = "groupBy", Text = "Group", IconCss = "fas fa-object-group" });
                    }
                }
                if (SortField != null)
                {
                    // For the sorted column, only the opposite direction's item is offered, along
                    // with a Remove Sort item.
                    if (SortField.Name == Property.MappingPropertyName)
                    {
                        // Item is currently sorted.
                        if (SortField.Direction == "ascending")
                        {
                            MenuItems.Add(new() { Id = "sortDesc", Text = "Sort Desc", IconCss = "fas fa-sort-alpha-up" });
                        }
                        else
                        {
                            MenuItems.Add(new() { Id = "sortAsc", Text = "Sort Asc", IconCss = "fas fa-sort-alpha-down-alt" });
                        }
                        MenuItems.Add(new() { Id = "sortNone", Text = "Remove Sort" });
                    }
                    else
                    {
                        MenuItems.Add(new() { Id = "sortAsc", Text = "Sort Asc", IconCss = "fas fa-sort-alpha-down-alt" });
                        MenuItems.Add(new() { Id = "sortDesc", Text = "Sort Desc", IconCss = "fas fa-sort-alpha-up" });
                    }
                }
                InvokeAsync(StateHasChanged);
            });

        }

        /// <summary>
        /// Sort items mutate the shared cascading SortField in place and call its PropertyChange,
        /// unlike header clicks, which send a new model upward. Group items set GroupBy.Name or
        /// null it and raise OnGroupChange. A null name sends BaseTable back to flat rows.
        /// </summary>
        public async Task HandleMenuItemSelection(Syncfusion.Blazor.Navigations.MenuEventArgs<Syncfusion.Blazor.Navigations.MenuItem> args)
        {
            if (args.Item.Id.StartsWith("sort"))
            {
                if (args.Item.Id == "sortAsc")
                {
                    SortField.Name = Property.MappingPropertyName;
                    SortField.Direction = "ascending";
                }

                else if (args.Item.Id == "sortDesc")
                {
                    SortField.Name = Property.MappingPropertyName;
                    SortField.Direction = "descending";
                }
                else if (args.Item.Id == "sortNone")
                {
                    // An empty name matches no column, which removes the sort arrow and returns
                    // every header to the plain Sort Asc and Sort Desc items.
                    SortField.Name = "";
                }
                SortField.PropertyChange();
            }
            else if (args.Item.Id == "groupBy")
            {
                GroupBy.Name = Property.MappingPropertyName;
                OnGroupChange.InvokeAsync();
            }
            else if (args.Item.Id == "ungroup")
            {
                GroupBy.Name = null;
                OnGroupChange.InvokeAsync();
            }
        }
    }

    public partial class SbelRow : SilverSolutionComponentBase
    {
        [Parameter] public SilverBusinessEntity SilverBusinessEntity { get; set; }
        [Parameter] public List<string> VisibleColumns { get; set; } = new List<string>();

        [Parameter] public TableSelectionMode TableSelectionMode { get; set; }

        [Inject] private NavigationManager navManager { get; set; } = null!;

        /// <summary>
        /// When true, a click on a single-select row reports the item instead of navigating.
        /// </summary>
        [CascadingParameter(Name = "SelectInPage")]
        public bool SelectInPage { get; set; }
        /// <summary>A row of a child list opens in the page (SubControllerPage's dialog).</summary>
        [CascadingParameter(Name = "IsSubController")]
        public bool IsSubController { get; set; }
        [Parameter] public EventCallback<SilverBusinessEntity> OnSelection { get; set; }

        /// <summary>
        /// Multiple mode toggles the row entity's IsSelected flag, which the next render shows as
        /// the check mark and the 'selected' class. In other modes the item goes to OnSelection
        /// when SelectInPage or IsSubController is set or the mode is not Inline. Only an Inline
        /// row outside those contexts navigates.
        /// </summary>
        private async Task SelectItem(SilverBusinessEntity sbe)
        {
            if (TableSelectionMode == TableSelectionMode.Multiple)
            {
                SilverBusinessEntity.IsSelected = !SilverBusinessEntity.IsSelected;
            }
            else
            {
                if (SelectInPage || IsSubController || TableSelectionMode != TableSelectionMode.Inline)
                {
                    await OnSelection.InvokeAsync(sbe);
                }
                else
                {
                    // Navigates within the app without a full reload and without replacing the
                    // history entry. The returnurl is '/' plus the controller name, e.g. '/Orders'
                    // for a controller named Orders.
                    navManager.NavigateTo(sbe.GetSbeURl() + "?returnurl=/" + sbe.Configuration.BusinessControllerName, false, false);
                }
            }
        }
    }
}
