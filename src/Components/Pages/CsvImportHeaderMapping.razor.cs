/*
 * Renders one source CSV column for header mapping, showing either the target it is already mapped
 * to with a clear button, or a combo box of the available columns to choose from. Nothing is
 * stored here: clearing sends the column name through OnCleared, and picking a value sends a
 * (column, value) pair through OnChange. The parent owns MappedColumns and AvailableColumns, so
 * the view only switches between the two states after the parent updates MappedColumns and this
 * component renders again.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Silver.Blazor.ExtendedServices;
using Silver.Blazor.Navigation.AppNavigation;
using Silver.BusinessControllers.BusinessEntityControllers;
using Silver.BusinessEntities;
using Silver.Core;
using Silver.Core.SilverCoreProviderManager;
using Silver.Services;
using System.Collections.Generic;
using System.Security.Claims;
using Syncfusion.Blazor;
using Syncfusion.Blazor.DropDowns;
using Syncfusion.Blazor.Grids;
using Syncfusion.Blazor.Popups;
using Syncfusion.Blazor.RichTextEditor;

namespace Silver.Blazor.Components.Pages;
public class CsvImportHeaderMapping : SilverSolutionComponentBase
{

    [Parameter] public string Column { get; set; }
    [Parameter] public List<string> AvailableColumns { get; set; }
    [Parameter] public Dictionary<string, string> MappedColumns { get; set; }
    [Parameter] public EventCallback<string> OnCleared { get; set; }
    [Parameter] public EventCallback<KeyValuePair<string, string>> OnChange { get; set; }

    [Inject]
    private IAppState appState { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        // Clicks and key presses inside the button or combo box stop here, so they do not reach
        // handlers on enclosing elements.
        builder.AddEventStopPropagationAttribute(1, "onclick", true);
        builder.AddEventStopPropagationAttribute(2, "onkeydown", true);
        builder.OpenElement(3, "div");
        builder.AddContent(4, Column);
        builder.CloseElement();
        // MappedColumns and Column must both be set, since Dictionary.ContainsKey throws on a null
        // key.
        if (MappedColumns.ContainsKey(Column))
        {
            builder.OpenElement(5, "div");
            builder.OpenElement(6, "span");
            builder.AddContent(7, MappedColumns[Column]);
            builder.CloseElement();
            builder.AddMarkupContent(8, "\n            ");
            builder.OpenElement(9, "button");
            builder.AddAttribute(10, "class", "btn btn-default");
            // Only the column name is passed up. The entry is not removed here, so the combo box
            // reappears only once the parent drops the key from MappedColumns.
            builder.AddAttribute(11, "onclick", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => OnCleared.InvokeAsync(Column)));
            builder.AddAttribute(12, "title", appState.Translate("Clear"));
            builder.AddMarkupContent(13, "<i class=\"fas fa-times\"></i>");
            builder.CloseElement();
            builder.CloseElement();
        }
        else
        {
            builder.OpenComponent<SfComboBox<string, string>>(14);
            builder.AddComponentParameter(15, "DataSource", (IEnumerable<string>)AvailableColumns);
            builder.AddAttribute(16, "ChildContent", (RenderFragment)(childBuilder =>
            {
                childBuilder.OpenComponent<ComboBoxEvents<string, string>>(17);
                childBuilder.AddComponentParameter(18, "ValueChange", EventCallback.Factory.Create<ChangeEventArgs<string, string>>(this, ColumnMappingChanged));
                childBuilder.CloseComponent();
            }));
            // Keying the combo box by Column means Blazor builds a new instance when the column
            // changes, instead of reusing one that still holds an earlier selection.
            builder.SetKey(Column);
            builder.CloseComponent();
        }
        builder.CloseElement();
    }

    /// <summary>
    /// Pairs this row's Column with whatever value the combo box reports and hands the pair to the
    /// parent. The value is not checked against AvailableColumns.
    /// </summary>
    private void ColumnMappingChanged(ChangeEventArgs<string, string> args)
    {
        var kpv = KeyValuePair.Create(Column, args.Value);
        this.OnChange.InvokeAsync(kpv);
    }
}
