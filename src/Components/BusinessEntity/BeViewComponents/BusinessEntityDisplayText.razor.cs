/*
 * Renders the entity's DisplayText as an h3 heading inside a title container; Sbe must be set,
 * since Sbe.Data is read on every render.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Silver.Blazor.ExtendedServices;
using Silver.BusinessEntities;



namespace Silver.Blazor.Components.BusinessEntity.BeViewComponents;

public class BusinessEntityDisplayText : SilverSolutionComponentBase
{
    [Parameter]
    public SilverBusinessEntity Sbe { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "title-container");
        builder.OpenElement(2, "h3");
        // AddContent inserts the text as text, not markup.
        builder.AddContent(3, Sbe.Data.DisplayText);
        builder.CloseElement();
        builder.CloseElement();
    }
}
