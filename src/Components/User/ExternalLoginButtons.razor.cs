/*
 * Renders a row of external login buttons, one for each OAuth2 entry in the user-management
 * settings of every solution registered in SilverApplication.Instance. Each button's look comes
 * from its ButtonStyle. Clicking a button leaves the app through a full page load of the
 * external-login API endpoint, naming the provider and the owning solution.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Silver.Application;
using Silver.Configuration;

namespace Silver.Blazor.Components.User{
    public class ExternalLoginButtons : SilverSolutionComponentBase {
        [Inject] NavigationManager navManager { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder) {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "d-flex");
            foreach (var solution in SilverApplication.Instance.Solutions) {
                var externalAuthentications = solution.Configuration.SolutionUserManagement.ExternalAuthentications;
                // Solutions with no list, or an empty one, add no buttons.
                if (externalAuthentications == null || externalAuthentications.Count() == 0)
                    continue;

                foreach (var oauth in externalAuthentications) {
                    // A null or empty ButtonClass falls back to a small secondary button; the
                    // result is always appended after "btn btn-sm".
                    var buttonClass = string.IsNullOrEmpty(oauth.ButtonStyle.ButtonClass)
                        ? "btn btn-secondary btn-sm"
                        : oauth.ButtonStyle.ButtonClass;

                    builder.OpenElement(2, "button");
                    builder.AddAttribute(3, "type", "button");
                    builder.AddAttribute(4, "onclick",
                        EventCallback.Factory.Create<MouseEventArgs>(this, () => Authenticate(oauth, solution.Configuration.Name)));
                    builder.AddAttribute(5, "class", "btn btn-sm " + buttonClass);
                    // With IconFirst the icon comes before the text, and otherwise after it; an
                    // empty Icon renders no icon, and IconOnly drops the text.
                    if (oauth.ButtonStyle.IconFirst && oauth.ButtonStyle.Icon != "") {
                        builder.OpenElement(6, "i");
                        builder.AddAttribute(7, "class", oauth.ButtonStyle.Icon);
                        builder.CloseElement();
                    }
                    if (!oauth.ButtonStyle.IconOnly) {
                        builder.OpenElement(8, "span");
                        builder.AddContent(9, oauth.ButtonStyle.ButtonText);
                        builder.CloseElement();
                    }
                    if (!oauth.ButtonStyle.IconFirst && oauth.ButtonStyle.Icon != "") {
                        builder.OpenElement(10, "i");
                        builder.AddAttribute(11, "class", oauth.ButtonStyle.Icon);
                        builder.CloseElement();
                    }
                    builder.CloseElement();
                }
            }
            builder.CloseElement();
        }

        private async Task Authenticate(Silver.Models.EditModel.Solution.OAuth2Authentication oauth2, string solutionName) {
            // forceLoad true sends the browser to the server endpoint instead of the client
            // router. For provider "P" in solution "Main" the address is
            // "api/OAuth/ExternalLogin?provider=P:Main", relative to the app's base address.
            navManager.NavigateTo(
                "api/OAuth/ExternalLogin?provider=" + oauth2.Provider + ":" + solutionName, true);
        }
    }
}
