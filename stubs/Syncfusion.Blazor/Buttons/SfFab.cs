// Stand-in for the Syncfusion package, written from the project's calls: a floating action button.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace Syncfusion.Blazor.Buttons;

/// <summary>A round button fixed to the bottom right corner, showing the IconCss icon.</summary>
public class SfFab : ComponentBase
{
    [Parameter] public FabPosition Position { get; set; }
    [Parameter] public string IconCss { get; set; }
    [Parameter] public EventCallback<MouseEventArgs> OnClick { get; set; }
    [Parameter] public bool Visible { get; set; } = true;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (!Visible)
            return;
        builder.OpenElement(0, "button");
        builder.AddAttribute(1, "type", "button");
        builder.AddAttribute(2, "class", "btn btn-primary rounded-circle");
        builder.AddAttribute(3, "style", "position:fixed;right:1rem;bottom:1rem;z-index:1000");
        builder.AddAttribute(4, "onclick", OnClick);
        builder.OpenElement(5, "span");
        builder.AddAttribute(6, "class", IconCss);
        builder.CloseElement();
        builder.CloseElement();
    }
}
