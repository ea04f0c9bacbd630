/*
 * Renders a single-selection button group with Form, Table and Compact Table buttons. Each
 * button's selected state is read from appState.FormView on every render, and a click calls
 * appState.SetCompactView with that button's mode. BuildButtons supplies the group's child
 * content, and BuildViewButton builds each button inside its own region.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Silver.Blazor.ExtendedServices;
using Syncfusion.Blazor.Popups;
using Syncfusion.Blazor.SplitButtons;
namespace Silver.Blazor.Components.BusinessEntity.BeViewComponents;

public class CompactViewSwitcher : SilverSolutionComponentBase
{
    [Inject] private IAppState appState { get; set; } = null;
    
    
    /// <summary>
    /// Maps a view mode to a dictionary holding a title attribute; any other mode yields an empty
    /// dictionary.
    /// </summary>
    private Dictionary<string, object> GetAttributes(FormViewMode viewMode)
    {
        var result = new Dictionary<string, object>();
        switch (viewMode)
        {
            case FormViewMode.Table: result.Add("title", "Table View"); break;
            case FormViewMode.CompactTable: result.Add("title", "Compact Table View"); break;
            case FormViewMode.Form: result.Add("title", "Form View"); break;
        }

        return result;
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "view-modes-container");
        builder.OpenComponent<SfButtonGroup>(2);
        builder.AddComponentParameter(3, "Mode", SelectionMode.Single);
        builder.AddAttribute(4, "ChildContent", (RenderFragment)BuildButtons);
        builder.CloseComponent();
        builder.CloseElement();
    }

    private void BuildButtons(RenderTreeBuilder builder)
    {
        BuildViewButton(builder, 0, FormViewMode.Form, SelectFormView, "Form view", "fas fa-th");
        BuildViewButton(builder, 1, FormViewMode.Table, SelectTableView, "Table view", "fas fa-table");
        BuildViewButton(builder, 2, FormViewMode.CompactTable, SelectCompactTableView, "Compact Table view", "far fa-table");
    }

    private void BuildViewButton(RenderTreeBuilder builder, int region, FormViewMode viewMode, Func<Task> onClick, string tooltip, string iconClass)
    {
        // The region gives each button its own sequence-number space, so all three calls can reuse
        // numbers 0 to 7.
        builder.OpenRegion(region);
        builder.OpenComponent<ButtonGroupButton>(0);
        // Selection comes from app state, not from the button group, so it matches FormView after
        // every render.
        builder.AddComponentParameter(1, "Selected", appState.FormView == viewMode);
        // Because the callback targets this component, it re-renders once SetCompactView
        // completes, and the new FormView is shown as selected.
        builder.AddComponentParameter(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, onClick));
        builder.AddAttribute(3, "ChildContent", (RenderFragment)(content =>
        {
            content.OpenComponent<SfTooltip>(4);
            content.AddComponentParameter(5, "Content", tooltip);
            content.AddAttribute(6, "ChildContent", (RenderFragment)(icon =>
            {
                // The icon class is placed into raw markup unchanged; callers pass the fixed Font
                // Awesome classes.
                icon.AddMarkupContent(7, $"<i class=\"{iconClass}\"></i>");
            }));
            content.CloseComponent();
        }));
        builder.CloseComponent();
        builder.CloseRegion();
    }
    
    
    
    private async Task SelectFormView() => await appState.SetCompactView(FormViewMode.Form);
    private async Task SelectTableView() => await appState.SetCompactView(FormViewMode.Table);

    private async Task SelectCompactTableView() => await appState.SetCompactView(FormViewMode.CompactTable);
}
