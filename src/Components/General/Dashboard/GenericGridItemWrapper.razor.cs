/*
 * Wraps a dashboard item's content in a div that is placed on the CSS grid by the item's row and
 * column start and end values. A title bar is added when the item's title evaluates to non-empty
 * text. The title and CSS class are evaluated on each parameter set against the data of the
 * cascading SbeEditState business entity.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Silver.BusinessControllers;
using Silver.BusinessEntities;
using Silver.Models.Dashboard.Grid;
using Silver.Services;

namespace Silver.Blazor.Components.General.Dashboard;

public class GenericGridItemWrapper : SilverSolutionComponentBase
{
    [Inject] private IValueEvaluatorService valEvaluator { get; set; } = null!;
    [CascadingParameter(Name = "SbeEditState")] public ExtendedServices.SbeEditState SbeEditState { get; set; }
    [Parameter] public GridBaseItem BaseItem { get; set; } = null!;
    private string? title;
    private string? css;

    protected override async Task OnParametersSetAsync()
    {
        title = GetParameterValue(BaseItem.Title)!;
        css = GetParameterValue(BaseItem.Style.Class)!;
    }

    /// <summary>
    /// Evaluates the raw string as a Text parameter against SbeEditState.Sbe.Data, so a cascading
    /// SbeEditState with Sbe set must be present before parameters are set.
    /// </summary>
    private string GetParameterValue(string value)
    {
        var result = valEvaluator.GetParameterValue(new Silver.Models.SilverModels.SilverParameter { Value = value, ParameterType = Silver.Models.SilverModels.SilverParameterType.Text }, SbeEditState.Sbe.Data);
        return result;
    }
    [Parameter] public RenderFragment ChildContent { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", $"grid-layout-item {css} position-relative");
        builder.AddAttribute(2, "style",
            $"\n grid-row-start:{BaseItem.RowStart};\n grid-row-end : {BaseItem.RowEnd};\n grid-column-start:{BaseItem.ColumnStart};\n grid-column-end:{BaseItem.ColumnEnd};");
        // With a title, the child content moves into a child-content div below a fixed 50px title.
        // Without one, it sits directly in the item div.
        if (!string.IsNullOrEmpty(title))
        {
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "title");
            builder.AddAttribute(5, "style", "height:50px;");
            builder.AddContent(6, title);
            builder.CloseElement();
            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "child-content");
            builder.AddContent(10, ChildContent);
            builder.CloseElement();
        }
        else
        {
            builder.AddContent(11, ChildContent);
        }
        builder.CloseElement();
    }
}
