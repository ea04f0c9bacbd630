/*
 * Draws one menu link for a ControllerReference, with the translated UiName as both label and
 * tooltip. When the service reports the controller as blank, the link is a raw anchor that opens
 * in a new browser tab. Otherwise it is Blazor's NavLink, which navigates inside the app and marks
 * itself active when its href matches the current address. GetLink picks the target from
 * ControllerName or AlternateURL.
 */
using System;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Silver.Blazor.ExtendedServices;
using Silver.Configuration;
using Silver.Services;

namespace Silver.Blazor.Components.BuildingMenus
{
    public class BuildingMenuNavLink : ComponentBase
    {
        [Inject]
        private IAppState appState { get; set; }

        [Inject]
        private IBuildingMenuService BMS { get; set; }

        [Parameter]
        public ControllerReference Controller { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "nav-item");
            if (BMS.IsBlank(Controller))
            {
                builder.OpenElement(2, "a");
                builder.AddAttribute(3, "class", "nav-link-light");
                builder.AddAttribute(4, "tooltip", appState.Translate(Controller.UiName));
                builder.AddAttribute(5, "href", GetLink());
                // _blank makes the browser open the target in a new tab or window.
                builder.AddAttribute(6, "target", "_blank");
                builder.OpenElement(7, "span");
                builder.AddAttribute(8, "class", "navText");
                builder.AddContent(9, appState.Translate(Controller.UiName));
                builder.CloseElement();
                builder.CloseElement();
            }
            else
            {
                builder.OpenComponent<NavLink>(10);
                builder.AddAttribute(11, "onactivate", EventCallback.Factory.Create<EventArgs>(this, OnActive));
                builder.AddAttribute(12, "class", "nav-link-light");
                builder.AddAttribute(13, "tooltip", appState.Translate(Controller.UiName));
                builder.AddAttribute(14, "href", GetLink());
                // NavLink renders this child content inside the anchor it produces.
                builder.AddAttribute(15, "ChildContent", (RenderFragment)(content =>
                {
                    content.OpenElement(16, "label");
                    content.AddAttribute(17, "class", "navText");
                    content.AddContent(18, appState.Translate(Controller.UiName));
                    content.CloseElement();
                }));
                builder.CloseComponent();
            }
            builder.CloseElement();
        }

        private void OnActive(EventArgs arg)
        {

        }

        /// <summary>
        /// Example: an empty ControllerName gives AlternateURL, a null ControllerName gives an
        /// empty href, and any other name is used as is.
        /// </summary>
        private string GetLink()
        {
            if (Controller.ControllerName == "")
            {
                return Controller.AlternateURL;
            }
            else
            {
                return Controller.ControllerName ?? "";
            }
        }
    }
}
