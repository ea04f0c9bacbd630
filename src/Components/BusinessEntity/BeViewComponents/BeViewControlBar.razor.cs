using Microsoft.AspNetCore.Components.Rendering;

namespace Silver.Blazor.Components.BusinessEntity.BeViewComponents;

/// <summary>
/// The bar above an entity's form with the form-view controls: required fields only, field priority and form type.
/// </summary>
public class BeViewControlBar : SilverSolutionComponentBase
{
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "beview-control-bar d-flex flex-row align-items-center gap-3");
        builder.OpenComponent<BeViewRequiredFieldVisibilitySwitch>(2);
        builder.CloseComponent();
        builder.OpenComponent<BeViewFieldsVisibilitySlider>(3);
        builder.CloseComponent();
        builder.OpenComponent<CompactViewSwitcher>(4);
        builder.CloseComponent();
        builder.CloseElement();
    }
}
