/*
 * Renders two logout controls. A button always appears in a form that posts to the user logout
 * endpoint. A second button, in a form that posts to the partner logout endpoint, appears only for
 * users in a partner role. Both buttons take their label from the app state's translation.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Silver.Api.Controllers;
using Silver.Blazor.ExtendedServices;

namespace Silver.Blazor.Components.User {
    
    public class LogoutButton : SilverSolutionComponentBase {

        /// <summary>
        /// Its Translate method supplies the label for both buttons.
        /// </summary>
        [Inject] IAppState appState { set; get; } = null!;

        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            __builder.OpenElement(0, "form");
            __builder.AddAttribute(1, "method", "post");
            // This is a plain browser form post, not a Blazor event, so the browser leaves the
            // page and the endpoint's response decides what happens next.
            __builder.AddAttribute(2, "action", "/api/User/Logout");
            __builder.OpenElement(3, "button");
            __builder.AddAttribute(4, "class", "btn btn-info btn-sm mx-1");
            __builder.AddMarkupContent(5, "<i class=\"fas fa-sign-out-alt\"></i> ");
            __builder.AddContent(6, appState.Translate("Logout") );
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(7, "\n");
            __builder.OpenComponent<Microsoft.AspNetCore.Components.Authorization.AuthorizeView>(8);
            // AuthorizeView reads Roles as a comma-separated list. The second form renders if the
            // user is in either role, and all other users see only the first form.
            __builder.AddComponentParameter(9, "Roles", "Partner, PartnerOnly");
            __builder.AddAttribute(10, "Authorized", (Microsoft.AspNetCore.Components.RenderFragment<Microsoft.AspNetCore.Components.Authorization.AuthenticationState>)((context) => (__builder2) => {
                __builder2.OpenElement(11, "form");
                __builder2.AddAttribute(12, "method", "post");
                __builder2.AddAttribute(13, "action", "/api/User/LogoutPartner");
                __builder2.OpenElement(14, "button");
                __builder2.AddAttribute(15, "class", "btn btn-outline-info btn-sm mx-1");
                __builder2.AddMarkupContent(16, "<i class=\"fas fa-sign\"></i> ");
                __builder2.AddContent(17, appState.Translate("Logout"));
                __builder2.CloseElement();
                __builder2.CloseElement();
            }));
            __builder.CloseComponent();

        }
    }
}
