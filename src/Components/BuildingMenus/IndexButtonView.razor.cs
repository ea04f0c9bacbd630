/*
 * Renders one IndexButton as a styled link showing its icon and translated UIName, which is also
 * used as the tooltip. NewWindow chooses a plain anchor that opens in a new tab. Otherwise a
 * NavLink is used, which stays inside client-side routing and marks itself active when its href
 * matches the current address. GetLink picks the target for both branches.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Silver.Blazor.ExtendedServices;
using Silver.Configuration;
using Silver.Services;


namespace Silver.Blazor.Components.BuildingMenus {
    public class IndexButtonView : SilverSolutionComponentBase {
        private string Link;

        [Inject] IAppState appState { get; set; }

        [Inject] IIndexButtonService IBS { get; set; }

        [Parameter] public IndexButton IndexButton { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder) {
            // IndexButton must be set, because it is read here without a null check.
            if (IndexButton.NewWindow) {
                builder.OpenElement(0, "a");
                builder.AddAttribute(1, "class", "btn btn-index m-2");
                builder.AddAttribute(2, "target", "_blank");
                builder.AddAttribute(3, "href", GetLink());
                builder.AddAttribute(4, "tooltip", appState.Translate(IndexButton.UIName));
                builder.OpenElement(6, "i");
                builder.AddAttribute(7, "class", IndexButton.Icon);
                builder.CloseElement();
                builder.AddContent(9, " ");
                builder.AddContent(10, appState.Translate(IndexButton.UIName));
                builder.CloseElement();
            } else {
                builder.OpenComponent<NavLink>(11);
                builder.AddAttribute(12, "href", GetLink());
                builder.AddAttribute(13, "class", "btn btn-index m-2");
                builder.AddAttribute(14, "tooltip", appState.Translate(IndexButton.UIName));
                builder.AddAttribute(15, "ChildContent", (RenderFragment)(content => {
                    content.OpenElement(16, "i");
                    content.AddAttribute(17, "class", IndexButton.Icon);
                    content.CloseElement();
                    content.AddContent(19, " ");
                    content.AddContent(20, appState.Translate(IndexButton.UIName));
                }));
                builder.CloseComponent();
            }
        }

        protected override void OnParametersSet() { }

        /// <summary>
        /// Prefers ControllerName when it has at least one character, and otherwise uses
        /// AlternateURL. For example, a ControllerName of "" or null with an AlternateURL of
        /// "/help" yields "/help".
        /// </summary>
        private string GetLink() {
            // The null-conditional chain makes the comparison false, rather than throwing, when
            // IndexButton or ControllerName is null.
            if (IndexButton?.ControllerName?.Length > 0)
                return IndexButton.ControllerName;
            return IndexButton.AlternateURL;
        }
    }
}
