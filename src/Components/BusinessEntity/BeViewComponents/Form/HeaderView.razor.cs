/*
 * Renders the Header text inside two nested divs with the beview-form-header and Header classes;
 * BeViewForm uses it to label each property group whose header is not empty.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Silver.Blazor.ExtendedServices;

namespace Silver.Blazor.Components.BusinessEntity.BeViewComponents.Form
{
    public class HeaderView: SilverSolutionComponentBase
    {
        [Inject]
        private IAppState appState { get; set; }

        [Parameter]
        public string Header { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "beview-form-header");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "Header");
            builder.AddContent(4, Header);
            builder.CloseElement();
            builder.CloseElement();
        }
    }
}
