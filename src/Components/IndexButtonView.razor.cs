/*
 * Renders one configured index button as a link that shows an icon and a translated caption. When
 * the button is flagged to open a new window, it becomes a plain anchor with target _blank.
 * Otherwise it becomes a NavLink, so in-app navigation stays with the router. Both branches take
 * their href from GetLink, and their caption and tooltip from the injected app state's translation
 * of UIName.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;

using Silver.Blazor.ExtendedServices;
using Silver.Configuration;
using Silver.Services;

namespace Silver.Blazor.Components
{
    public class IndexButtonView : ComponentBase
    {
        [Inject]
        private IAppState appState { get; set; }

        [Inject]
        private IIndexButtonService IBS { get; set; }
        [Parameter]
        public IndexButton IndexButton { get; set; }

        private string Link;

        /// <summary>
        /// The two branches use separate sequence numbers (0–8 and 9–17). When NewWindow flips
        /// between renders, the diff therefore treats the anchor and the NavLink as different
        /// frames rather than patching one into the other.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (IndexButton.NewWindow)
            {
                builder.OpenElement(0, "a");
                builder.AddAttribute(1, "class", "btn btn-index m-2");
                builder.AddAttribute(2, "target", "_blank");
                builder.AddAttribute(3, "href", GetLink());
                builder.AddAttribute(4, "tooltip", appState.Translate(IndexButton.UIName));
                builder.OpenElement(5, "i");
                builder.AddAttribute(6, "class", IndexButton.Icon);
                builder.CloseElement();
                builder.AddContent(7, " ");
                builder.AddContent(8, appState.Translate(IndexButton.UIName));
                builder.CloseElement();
            }
            else
            {
                builder.OpenComponent<NavLink>(9);
                builder.AddAttribute(10, "href", GetLink());
                builder.AddAttribute(11, "class", "btn btn-index m-2");
                builder.AddAttribute(12, "tooltip", appState.Translate(IndexButton.UIName));
                builder.AddAttribute(13, "ChildContent", (RenderFragment)(linkBuilder =>
                {
                    linkBuilder.OpenElement(14, "i");
                    linkBuilder.AddAttribute(15, "class", IndexButton.Icon);
                    linkBuilder.CloseElement();
                    linkBuilder.AddContent(16, " ");
                    linkBuilder.AddContent(17, appState.Translate(IndexButton.UIName));
                }));
                builder.CloseComponent();
            }
        }

        protected override void OnParametersSet()
        {
        }

        /// <summary>
        /// A non-empty ControllerName wins, and a null or empty one falls through to AlternateURL.
        /// For example, ControllerName "" yields whatever AlternateURL holds.
        /// </summary>
        private string GetLink()
        {
            if (IndexButton?.ControllerName?.Length > 0)
            {
                return IndexButton.ControllerName;
            }
            else
            {
                return IndexButton.AlternateURL;
            }
        }
    }
}
