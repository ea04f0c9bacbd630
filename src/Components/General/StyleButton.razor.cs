/*
 * Renders a button from a SilverButtonStyle, placing its icon before or after the text and
 * forwarding clicks to OnClick.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Silver.Models.SilverModels;

namespace Silver.Blazor.Components.General;
public class StyleButton : SilverSolutionComponentBase
{
    [Parameter] public SilverButtonStyle ButtonStyle { get; set; }
    [Parameter] public EventCallback OnClick { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // IconOnly blanks the visible text, but the title below still carries ButtonText as a
        // tooltip; ButtonStyle must be set before render.
        var buttonText = ButtonStyle.IconOnly ? "" : ButtonStyle.ButtonText;

        builder.OpenElement(0, "button");
        builder.AddAttribute(1, "type", "button");
        builder.AddAttribute(2, "class", "btn " + ButtonStyle.ButtonClass);
        builder.AddAttribute(3, "title", ButtonStyle.ButtonText);
        builder.AddAttribute(4, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnClick.InvokeAsync()));
        if (ButtonStyle.IconFirst)
        {
            builder.OpenElement(5, "i");
            builder.AddAttribute(6, "class", ButtonStyle.Icon);
            builder.CloseElement();
            builder.AddContent(7, buttonText);
        }
        else
        {
            builder.AddContent(8, buttonText);
            builder.OpenElement(9, "i");
            builder.AddAttribute(10, "class", ButtonStyle.Icon);
            builder.CloseElement();
        }
        builder.CloseElement();
    }
}
