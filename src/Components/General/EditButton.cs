/*
 * Shows an edit icon link only to users in the Partner role, by passing the anchor as the
 * Authorized content of an AuthorizeView. The link's target, tooltip and extra CSS class come from
 * the parameters.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Silver.Blazor.Components.General
{
    public class EditButton : SilverSolutionComponentBase
    {
        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            __builder.OpenComponent<Microsoft.AspNetCore.Components.Authorization.AuthorizeView>(0);
            // No NotAuthorized content is supplied, so users outside this role see nothing in its
            // place.
            __builder.AddComponentParameter(1, "Roles", "Partner");
            __builder.AddAttribute(2, "Authorized", (Microsoft.AspNetCore.Components.RenderFragment<Microsoft.AspNetCore.Components.Authorization.AuthenticationState>)((context) => (__builder2) => {
                __builder2.OpenElement(3, "a");
                // BtnCss is appended after the fixed class; with the empty default the value is
                // "edit-btn " with a trailing space.
                __builder2.AddAttribute(4, "class", "edit-btn " + BtnCss);
                __builder2.AddAttribute(5, "style", "height: 25px; aspect-ratio: 1;");
                __builder2.AddAttribute(6, "href", Link);
                __builder2.AddAttribute(7, "title", Title);
                __builder2.AddMarkupContent(8, "<i class=\"fas fa-edit\"></i>");
                __builder2.CloseElement();
            }
            ));
            __builder.CloseComponent();
        }
        [Parameter] public string Link { get; set; }
        [Parameter] public string Title { get; set; }
        [Parameter] public string BtnCss { get; set; } = string.Empty;
    }
}
