/*
 * Code-behind for a header menu component. It takes a list of dynamic menus, a sidebar-toggle flag
 * and a bool callback from its parent, and gets an index button service by injection.
 * OnParametersSet has an empty body.
 */
using Microsoft.AspNetCore.Components;
using Silver.Models.SilverMenus;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Silver.Models.SilverMenus;
using Silver.Services;
using Silver.Services.ViewModelServices;

namespace Silver.Blazor.Components.Shared;

/// <summary>
/// The Component that helps show the Header Menu
/// </summary>
public partial class HeaderMenu : SilverSolutionComponentBase {
    [Parameter]
    public List<SilverDynamicMenu> MenuBars { get; set; }

    [Inject]
    public IIndexButtonService IndexButtonService { get; set; }

    [Parameter]
    public bool ShowSideBarToggle { get; set; }

    /// <summary>
    /// The parent supplies this handler, which receives a bool argument when invoked.
    /// </summary>
    [Parameter]
    public EventCallback<bool> OnSideBarOpen { get; set; }

    private byte[] Bytes = null;

    protected override void OnParametersSet() {
    }

  
}
