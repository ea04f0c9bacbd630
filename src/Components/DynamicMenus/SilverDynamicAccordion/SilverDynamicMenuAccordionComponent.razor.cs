/*
 * Renders the outer container of a dynamic menu, with width and style class taken from the menu,
 * and hands the menu to SDMAccordion when it has items. ChangeState rebuilds everything under the
 * container by rendering nothing for one pass and then rendering again.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Silver.Models.EditModel.BusinessEntity;
using Silver.Models.SilverMenus;
using System.Text.Json;
using Silver.Blazor.ExtendedServices;

namespace Silver.Blazor.Components.DynamicMenus.SilverDynamicAccordion;

public class SilverDynamicMenuAccordionComponent : SilverSolutionComponentBase
{
    [Parameter]
    public Silver.Models.SilverMenus.SilverDynamicMenu Menu { get; set; }

    [Inject] private ISilverJsHandler jsHandler { get; set; } = null!;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // While loading, nothing is rendered, so the child accordion is removed from the tree.
        if (Menu is null || isLoading)
        {
            return;
        }

        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "accordion-conrainer " + Menu.StyleClass);
        builder.AddAttribute(2, "style", "width:" + Menu.Width + ";");
        if (Menu.Items != null && Menu.Items.Count > 0)
        {
            builder.OpenComponent<SDMAccordion>(3);
            builder.AddAttribute(4, "ItemsContainer", Menu);
            builder.CloseComponent();
        }
        builder.CloseElement();
    }

    /// <summary>
    /// InvokeAsync lets this be called from outside the renderer's context. The short delay lets
    /// the empty render land first, so the next render creates the child components anew rather
    /// than updating the old ones.
    /// </summary>
    public async Task ChangeState()
    {
        isLoading = true;
        await InvokeAsync(StateHasChanged);
        await Task.Delay(5);
        isLoading = false;
        await InvokeAsync(StateHasChanged);
    }

    private bool isLoading;
}
