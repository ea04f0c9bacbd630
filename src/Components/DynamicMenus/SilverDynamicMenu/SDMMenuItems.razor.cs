/*
 * Wraps a container's items in a Syncfusion MenuItems element and renders one SDMMenuItem for each
 * item, in order. Both the top-level menu and SDMMenuItem use it for submenus, so the two
 * components recurse down the menu tree. Whether each item is shown is decided inside SDMMenuItem.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.WebUtilities;
using Silver.Blazor.Components.Base;
using Silver.Blazor.Models.Enums;
using Silver.Models.EditModel.BusinessEntity;
using Silver.Models.SilverMenus;
using Silver.Security;
using static Silver.Security.Authorization.Constants;
using Silver.Blazor.Util.Helpers.General;

namespace Silver.Blazor.Components.DynamicMenus.SilverDynamicMenu
{
    public class SDMMenuItems : SilverSolutionComponentBase
    {
        private bool isDarkMode = false;

        [Parameter]
        public ISilverMenuItemContainer ItemsContainer { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<Syncfusion.Blazor.Navigations.MenuItems>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(itemsBuilder =>
            {
                // Items is iterated without a null check, and both callers create this component
                // only when Items is non-null and non-empty.
                foreach (SilverMenuItem item in ItemsContainer.Items)
                {
                    itemsBuilder.OpenComponent<SDMMenuItem>(2);
                    itemsBuilder.AddComponentParameter(3, "SilverMenuItem", item);
                    itemsBuilder.CloseComponent();
                }
            }));
            builder.CloseComponent();
        }

    }
}
