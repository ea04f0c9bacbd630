// Stand-in for the Syncfusion.Blazor package, written from the project's calls.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Syncfusion.Blazor.Popups;

/// <summary>Shows its content as the browser tooltip (title) of the wrapped content.</summary>
public class SfTooltip : ComponentBase
{
    [Parameter] public string Content { get; set; }
    [Parameter] public bool MouseTrail { get; set; }
    [Parameter] public RenderFragment ChildContent { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "span");
        builder.AddAttribute(1, "class", "e-tooltip");
        builder.AddAttribute(2, "title", Content);
        builder.AddContent(3, ChildContent);
        builder.CloseElement();
    }
}
