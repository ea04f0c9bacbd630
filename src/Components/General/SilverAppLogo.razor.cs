/*
 * Renders the solution's logo image inside a link to the solution's default page, and uses the
 * current solution when none is supplied.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Silver.Extensions;

namespace Silver.Blazor.Components.General
{
    public class SilverAppLogo : SilverSolutionComponentBase
    {
        [Parameter] public string MaxWidth { get; set; }
        [Parameter] public string CssStyle { get; set; }
        [Inject] Silver.Services.ISolutionService solutionService { get; set; } = null;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            // A null CssStyle leaves just " logo-container" as the class, and a null MaxWidth
            // writes an empty style.
            builder.AddAttribute(1, "class", CssStyle + " logo-container");
            builder.AddAttribute(2, "style", MaxWidth != null ? $"max-width:{MaxWidth};" : "");
            builder.OpenElement(3, "a");
            builder.AddAttribute(4, "href", solutionService.GetDefaultPage(Solution));
            builder.OpenElement(5, "img");
            builder.AddAttribute(6, "class", "img-fluid");
            builder.AddAttribute(7, "src", Solution.GetLogo());
            builder.AddAttribute(8, "alt", "Image not found");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Runs after parameters arrive and before rendering, so Solution is filled from the
        /// solution service before BuildRenderTree uses it for the link and the image.
        /// </summary>
        protected override void OnParametersSet()
        {
            if (Solution == null)
            {
                Solution = solutionService.GetCurrentSolution();
            }
        }
    }
}
