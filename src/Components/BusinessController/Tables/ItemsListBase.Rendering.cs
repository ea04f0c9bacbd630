/*
 * Renders the item list table and its two child pieces. The table wraps everything in a cascading
 * bool named DisableNavigationWrapper. It builds a header row from the main business entity's
 * visible columns, then emits one SbelRow per item, either flat or under group header rows keyed
 * by the GroupBy column's string value. Each header cell carries an id that HeaderContextMenu
 * targets, so the sort and group menu attaches to it, while a plain click cycles sorting through
 * Sort. Each row renders its cells with the same column query as the header, so cells line up
 * under headings, and adds its own context menu.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Silver.Blazor.Models;
using Silver.BusinessEntities;
using System;
using System.Linq;

namespace Silver.Blazor.Components.BusinessController.Tables
{
    public partial class BaseTable : global::Silver.Blazor.Infra.SilverSolutionComponentBase
    {
        protected override void BuildRenderTree(global::Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            // Nothing at all is rendered while Sbel is null.
            if (Sbel != null)
            {
                __builder.OpenComponent<CascadingValue<bool>>(0);
                // The cascaded value is true for every mode except Inline: Multiple cascades true
                // and Inline cascades false. Descendants that ask for DisableNavigationWrapper by
                // name receive it.
                __builder.AddComponentParameter(1, "Value", !(SelectionMode == TableSelectionMode.Inline));
                __builder.AddComponentParameter(2, "Name", "DisableNavigationWrapper");
                __builder.AddComponentParameter(3, "ChildContent", (RenderFragment)((__builder2) => {
                    __builder2.OpenElement(4, "table");
                    __builder2.AddAttribute(5, "class", "table table-hover table-sm");
                    // With zero items neither thead nor tbody is written, so only an empty table
                    // element is produced and the fallback message row below is never reached.
                    if (Sbel.Count > 0)
                    {
                        __builder2.OpenElement(6, "thead");
                        __builder2.OpenElement(7, "tr");
                        // Blank header cell above the extra first cell rows add in Multiple mode;
                        // it appears only in Multiple, matching the rows.
                        if (SelectionMode == TableSelectionMode.Multiple)
                        {
                            __builder2.AddMarkupContent(8, "<th></th>");
                        }
                        // Columns are main entity properties whose BaseMappingFullName was put in
                        // VisibleColumns by OnParametersSetAsync, sorted by mapping
                        // OrdinalPosition. SbelRow runs the same filter and ordering on each row's
                        // own properties, which is what keeps header and cells aligned.
                        foreach (var field in (from x in SilverBC.MainBusinessEntity.Data.Properties where VisibleColumns.Contains(x.BaseMappingFullName) orderby x.Mapping.OrdinalPosition select x))
                        {
                            __builder2.OpenElement(9, "th");
                            // Each click hands this column to Sort, which computes the next sort
                            // state and raises OnSortFieldChanged. The loop variable is captured
                            // per iteration, so each header sorts its own column.
                            __builder2.AddAttribute(10, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Action(() => Sort(field))));
                            // HeaderContextMenu builds its target as '#HeaderMenu' plus the same
                            // property name, so changing one format without the other detaches the
                            // menu from its header.
                            __builder2.AddAttribute(11, "id", "HeaderMenu" + field.MappingPropertyName);
                            __builder2.AddAttribute(12, "class", "cursor-pointer pl-2");
                            // A blank or whitespace ColumnWidth leaves only nowrap. Any other
                            // value is inserted verbatim, e.g. '20%' gives 'width:20%;
                            // white-space: nowrap;'.
                            __builder2.AddAttribute(13, "style", string.IsNullOrWhiteSpace(field.Mapping.List.ColumnWidth) ? "white-space: nowrap;" : "width:" + field.Mapping.List.ColumnWidth + "; white-space: nowrap;");
                            __builder2.OpenComponent<global::Silver.Blazor.Components.BusinessEntity.Property.SbepLabelViewer>(14);
                            __builder2.AddComponentParameter(15, "Sbep", field);
                            __builder2.CloseComponent();
                            // The arrow shows only on the column named by the cascading SortField:
                            // fa-arrow-down for 'ascending' and fa-arrow-up for any other
                            // direction.
                            if (SortField != null && SortField.Name == field.MappingPropertyName)
                            {
                                __builder2.OpenElement(16, "i");
                                __builder2.AddAttribute(17, "class", "ml-2 fas " + (SortField.Direction == "ascending" ? "fa-arrow-down" : "fa-arrow-up"));
                                __builder2.CloseElement();
                            }
                            // Marks the column currently used for grouping, matched by mapping
                            // property name against the cascading GroupBy.
                            if (GroupBy != null && GroupBy.Name == field.MappingPropertyName)
                            {
                                __builder2.AddMarkupContent(18, "<i class=\"ml-2 fas fa-object-group\"></i>");
                            }
                            __builder2.OpenComponent<global::Silver.Blazor.Components.BusinessController.Tables.HeaderContextMenu>(19);
                            __builder2.AddComponentParameter(20, "Property", field);
                            // Group changes chosen in the header menu are passed up through this
                            // table's own OnGroupChange callback.
                            __builder2.AddComponentParameter(21, "OnGroupChange", EventCallback.Factory.Create(this, () => OnGroupChange.InvokeAsync()));
                            __builder2.CloseComponent();
                            __builder2.CloseElement();
                        }
                        __builder2.CloseElement();
                        __builder2.CloseElement();
                        __builder2.OpenElement(27, "tbody");
                        // Grouping is off both when no GroupBy cascades and when its Name is null,
                        // which is what the header menu's ungroup item sets.
                        if (GroupBy == null || GroupBy.Name == null)
                        {
                            foreach (var sbe in Sbel)
                            {
                                // hasItems is a component field flipped to true by the first row
                                // rendered. It decides whether the fallback message row is written
                                // after the body.
                                if (!hasItems)
                                {
                                    hasItems = true;
                                }
                                __builder2.OpenComponent<global::Silver.Blazor.Components.BusinessController.Tables.SbelRow>(28);
                                __builder2.AddComponentParameter(29, "VisibleColumns", VisibleColumns);
                                __builder2.AddComponentParameter(30, "TableSelectionMode", SelectionMode);
                                __builder2.AddComponentParameter(31, "SilverBusinessEntity", sbe);
                                // Selection raised by a row is forwarded unchanged to the parent
                                // through this table's OnSelection.
                                __builder2.AddComponentParameter(32, "OnSelection", EventCallback.Factory.Create<SilverBusinessEntity>(this, async sbe => await OnSelection.InvokeAsync(sbe)));
                                __builder2.CloseComponent();
                            }
                        }
                        else
                        {
                            // Items are grouped by the grouping property's string value. LINQ
                            // GroupBy keeps groups in order of first appearance and items in list
                            // order, so values A, B, A yield group A with the first and third
                            // items, then group B with the second.
                            var itemGroups = Sbel.GroupBy(x => x.Data.Property(GroupBy.Name).ValueToString);
                            foreach (var sbeGroup in itemGroups)
                            {
                                foreach (SilverBusinessEntity item in sbeGroup)
                                {
                                    // The header row goes out once per group, just before the item
                                    // that compares equal to the group's first element.
                                    if (item == sbeGroup.First())// Adding a group header row
                                    {
                                        var groupProperty = item.Data.Property(GroupBy.Name);
                                        // The header cell spans as many columns as this item has
                                        // properties with ListColumnField set, counted on the item
                                        // itself and not taken from VisibleColumns.
                                        var columnSpan = item.Data.Properties.Where(x => x.ListColumnField).Count();
                                        __builder2.OpenElement(33, "tr");
                                        __builder2.AddAttribute(34, "class", "group-row");
                                        __builder2.OpenElement(35, "th");
                                        __builder2.AddAttribute(36, "class", "group-row-th");
                                        __builder2.AddAttribute(37, "colspan", columnSpan);
                                        __builder2.OpenElement(38, "div");
                                        __builder2.AddAttribute(39, "class", "group-wrapper");
                                        // The group heading shows the grouping property's value
                                        // through the same value viewer ordinary cells use.
                                        __builder2.OpenComponent<global::Silver.Blazor.Components.BusinessEntity.Property.SbepValueViewer>(40);
                                        __builder2.AddComponentParameter(41, "Sbep", groupProperty);
                                        __builder2.AddComponentParameter(42, "BusinessEntity", item.Data);
                                        __builder2.CloseComponent();
                                        __builder2.CloseElement();
                                        __builder2.CloseElement();
                                        __builder2.CloseElement();
                                    }
                                    if (!hasItems)
                                    {
                                        hasItems = true;
                                    }
                                    __builder2.OpenComponent<global::Silver.Blazor.Components.BusinessController.Tables.SbelRow>(43);
                                    __builder2.AddComponentParameter(44, "VisibleColumns", VisibleColumns);
                                    __builder2.AddComponentParameter(45, "TableSelectionMode", SelectionMode);
                                    __builder2.AddComponentParameter(46, "SilverBusinessEntity", item);
                                    __builder2.AddComponentParameter(47, "OnSelection", EventCallback.Factory.Create<SilverBusinessEntity>(this, async sbe => await OnSelection.InvokeAsync(sbe)));
                                    __builder2.CloseComponent();
                                }
                            }
                        }
                        // The fallback row is written only while hasItems is still false, that is,
                        // when no SbelRow was rendered by the loops above.
                        if (!hasItems)
                        {
                            __builder2.AddMarkupContent(48, "<tr><td>\n                                No column is configured to be visible as list\n                            </td></tr>");
                        }
                        __builder2.CloseElement();
                    }
                    __builder2.CloseElement();
                }));
                __builder.CloseComponent();
            }
        }
    }
}
namespace Silver.Blazor.Components.BusinessController.Tables
{
    public partial class HeaderContextMenu : global::Silver.Blazor.Infra.SilverSolutionComponentBase
    {
        protected override void BuildRenderTree(global::Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            // The context menu is bound by CSS selector to the matching header cell and shows the
            // MenuItems list built in OnParametersSetAsync. Item clicks reach
            // HandleMenuItemSelection through MenuEvents.
            __builder.OpenComponent<global::Syncfusion.Blazor.Navigations.SfContextMenu<global::Syncfusion.Blazor.Navigations.MenuItem>>(0);
            __builder.AddComponentParameter(1, "Target", (TargetId));
            __builder.AddComponentParameter(2, "Items", (MenuItems));
            __builder.AddAttribute(3, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
                __builder2.OpenComponent<global::Syncfusion.Blazor.Navigations.MenuEvents<global::Syncfusion.Blazor.Navigations.MenuItem>>(4);
                __builder2.AddComponentParameter(5, "ItemSelected", EventCallback.Factory.Create<Syncfusion.Blazor.Navigations.MenuEventArgs<Syncfusion.Blazor.Navigations.MenuItem>>(this, HandleMenuItemSelection));
                __builder2.CloseComponent();
            }
            ));
            // Keying on the property makes the renderer replace the menu instance, instead of
            // reusing it, when a position shows a different property, so each menu stays tied to
            // one target.
            __builder.SetKey(Property);
            __builder.CloseComponent();
        }
    }
}
namespace Silver.Blazor.Components.BusinessController.Tables
{
    public partial class SbelRow : global::Silver.Blazor.Infra.SilverSolutionComponentBase
    {
        protected override void BuildRenderTree(global::Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            __builder.OpenElement(0, "tr");
            // Classes combine pointer styling with mode and selection flags, e.g. a selected row
            // in Multiple mode gets 'cursor-pointer multi-select  selected'.
            __builder.AddAttribute(1, "class", "cursor-pointer " + (TableSelectionMode == TableSelectionMode.Multiple ? "multi-select" : "") + "  " + (SilverBusinessEntity.IsSelected ? "selected" : ""));
            // Any click on the row runs SelectItem. In Multiple mode it toggles selection;
            // otherwise it reports or opens the item.
            __builder.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, async () => await SelectItem(SilverBusinessEntity)));
            // The row id is the entity's key value as a string, so each row is addressable by its
            // record key.
            __builder.AddAttribute(3, "id", SilverBusinessEntity.Data.KeyProperty.ValueToString);
            // This cell matches the blank header cell that exists only in Multiple mode, and it
            // shows a check mark while the entity is selected.
            if (TableSelectionMode == TableSelectionMode.Multiple)
            {
                __builder.OpenElement(4, "td");
                __builder.AddAttribute(5, "width", "10px");
                __builder.AddAttribute(6, "style", "vertical-align:middle; text-align:center;");
                if (SilverBusinessEntity.IsSelected)
                {
                    __builder.AddMarkupContent(7, "<i class=\"fas fa-check fa-lg text-success\"></i>");
                }
                __builder.CloseElement();
            }
            // This is the header's column query, run on this row's own entity, so its property
            // values appear in header order.
            foreach (var field in (from x in SilverBusinessEntity.Data.Properties where VisibleColumns.Contains(x.BaseMappingFullName) orderby x.Mapping.OrdinalPosition select x))
            {
                __builder.OpenElement(8, "td");
                __builder.AddAttribute(9, "class", "align-middle pl-2");
                // A non-null ColumnWidth gets 'px' appended, e.g. '120' becomes 'width:120px'. A
                // null width leaves the style empty.
                __builder.AddAttribute(10, "style", field.Mapping.List.ColumnWidth != null ?"width:" + field.Mapping.List.ColumnWidth+"px" : "");
                __builder.OpenComponent<global::Silver.Blazor.Components.BusinessEntity.Property.SbepValueViewer>(11);
                __builder.AddComponentParameter(12, "Sbep", field);
                __builder.AddComponentParameter(13, "BusinessEntity", SilverBusinessEntity.Data);
                __builder.CloseComponent();
                __builder.CloseElement();
            }
            __builder.CloseElement();
            __builder.AddMarkupContent(14, "\n\n");
            // Each row carries its own context menu for its entity, placed after the tr.
            __builder.OpenComponent<global::Silver.Blazor.Components.BusinessController.Tables.SilverContextMenu>(15);
            __builder.AddComponentParameter(16, "Sbe", (SilverBusinessEntity));
            // The menu's Edit opens the record as a click on the row does.
            __builder.AddComponentParameter(17, "OnItemSelection", (Action<string>)(key => SelectItem(SilverBusinessEntity)));
            // Keyed by the entity, so the menu instance follows its record when rows are reordered
            // or regrouped.
            __builder.SetKey(SilverBusinessEntity);
            __builder.CloseComponent();
        }
    }
}
