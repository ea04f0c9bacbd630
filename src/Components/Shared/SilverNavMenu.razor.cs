/*
 * Code-behind for a navigation menu that shows a parent-supplied list of dynamic menus, flips its
 * collapsed state, and builds controller links. Controller and user services are injected.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Silver.Models.ControllerModels;
using Silver.Models.SilverMenus;
using Silver.Services;

namespace Silver.Blazor.Components.Shared;

public partial class SilverNavMenu : SilverSolutionComponentBase {
    [Parameter]
    public List<SilverDynamicMenu> Menus { get; set; }

    private bool collapseNavMenu = false;

    /// <summary>
    /// Gives "collapse" while collapsed and null otherwise. The menu starts expanded.
    /// </summary>
    private string NavMenuCssClass => collapseNavMenu ? "collapse" : null;

    private void ToggleNavMenu() {
        collapseNavMenu = !collapseNavMenu;
    }


    /// <summary>
    /// For example, "Orders" gives "SilverController/Orders"; the name is inserted without
    /// encoding.
    /// </summary>
    private string GetControllerLink(string controllerName) {
        return $"SilverController/{controllerName}";
    }
    [Inject]
    private IControllerService controllerService { get; set; }

    [Inject]
    private IUserService userService { get; set; }
}
