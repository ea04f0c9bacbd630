/*
 * Renders a container whose toolbar button toggles it between its normal and full-screen class,
 * with the child content shown below the button. The hover and full-screen flags live only in this
 * instance. Each mouse handler flips one of them, and the component then re-renders with the new
 * classes.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Http;
using Silver.Models.Addons;

namespace Silver.Blazor.Components.General;
public class ScreenResizer : SilverSolutionComponentBase
{
    [Parameter] public RenderFragment ChildContent { get; set; }

    bool isFullScreen { get; set; }
    bool isHovered { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        // Both flags false give screen-container followed by two spaces; full screen while hovered
        // gives screen-container full hovered.
        builder.AddAttribute(1, "class", "screen-container " + (isFullScreen ? "full" : "") + " " + (isHovered ? "hovered" : ""));
        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "w-100 p-1 btn-container");
        builder.OpenElement(4, "button");
        builder.AddAttribute(5, "type", "button");
        builder.AddAttribute(6, "class", "btn btn-outline-secondary float-right btn-sm");
        builder.AddAttribute(7, "title", "fullscreen this window");
        builder.AddAttribute(8, "onmouseover", EventCallback.Factory.Create<MouseEventArgs>(this, () => { isHovered = true; }));
        builder.AddAttribute(9, "onmouseout", EventCallback.Factory.Create<MouseEventArgs>(this, () => { isHovered = false; }));
        // Passing this as the receiver makes the component re-render after the toggle, which also
        // swaps the icon below.
        builder.AddAttribute(10, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { isFullScreen = !isFullScreen; }));
        builder.OpenElement(11, "i");
        builder.AddAttribute(12, "class", "fas " + (isFullScreen ? "fa-times" : "fa-expand"));
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.AddContent(13, ChildContent);
        builder.CloseElement();
    }
}
