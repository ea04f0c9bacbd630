/*
 * Renders the solution logo as an image that links to the solution service's default page, inside
 * a container whose width can be capped.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Http;
using Silver.Blazor.ExtendedServices;
using Silver.Blazor.Interfaces;
using Silver.Blazor.Services;
using Silver.Services;

namespace Silver.Blazor.Components
{
    public class SilverAppLogo : ComponentBase
    {
        [Parameter] public string MaxWidth { get; set; }

        [Inject] private ISolutionService solutionService { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "logo-container");
            // MaxWidth is inserted verbatim as a CSS length: "200px" gives max-width:200px;, and
            // with no MaxWidth the style is empty.
            builder.AddAttribute(2, "style", MaxWidth != null ? "max-width:" + MaxWidth + ";" : "");

            builder.OpenElement(3, "a");
            builder.AddAttribute(4, "href", solutionService.DefaultPage);

            builder.OpenElement(5, "img");
            builder.AddAttribute(6, "class", "img-fluid");
            builder.AddAttribute(7, "src", solutionService.GetLogo());
            // The alt text is the DefaultLogo value, while the image source comes from GetLogo().
            builder.AddAttribute(8, "alt", solutionService.DefaultLogo);
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
        }
    }
}
