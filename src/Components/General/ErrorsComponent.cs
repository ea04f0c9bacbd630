/*
 * Lists each error's message in its own small red-text block inside one wrapper div, and renders
 * nothing at all when the list is null or empty.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Silver.Core;

namespace Silver.Blazor.Components.General
{
    public class ErrorsComponent : SilverSolutionComponentBase
    {
        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            if (Errors != null && Errors.Count > 0)
            {
                __builder.OpenElement(0, "div");
                // The sequence numbers stay the same on every loop pass, as Blazor expects for
                // content repeated from the same code.
                foreach (var item in Errors)
                {
                    __builder.OpenElement(1, "div");
                    __builder.OpenElement(2, "small");
                    __builder.AddAttribute(3, "class", "text-danger");
                    __builder.AddContent(4, item.Message);
                    __builder.CloseElement();
                    __builder.CloseElement();
                }
                __builder.CloseElement();
            }
        }
        [Parameter] public List<Error> Errors { get; set; }
    }
}
