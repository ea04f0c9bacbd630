/*
 * The solution-wide UI configuration tree: card templates, record grid layouts, dashboards, and
 * dynamic menus held under Building.
 */
using System.Collections.ObjectModel;
using Silver.Models.Actions;
using Silver.Models.Dashboard.Grid;
using Silver.Models.SilverMenus;
using Silver.Models.Template;

namespace Silver.Models;

/// <summary>Solution-level UI configuration: card templates, layouts, dashboards and menus.</summary>
public class SolutionConfigurations
{
    /// <summary>
    /// Each list and nested object starts as a new, empty instance.
    /// </summary>
    public SolutionBuilding Building { get; set; } = new();
    public List<BeCard> BusinessEntityCards { get; set; } = new();
    public List<GridLayoutModel> BusinessEntityGridLayouts { get; set; } = new();
    public List<UserDashboardLayout> UserDashboardLayouts { get; set; } = new();
}

public class SolutionBuilding
{
    public DynamicMenus DynamicMenus { get; set; } = new();
}

public class DynamicMenus
{
    /// <summary>
    /// ObservableCollection raises collection-changed notifications when menus are added or
    /// removed.
    /// </summary>
    public ObservableCollection<SilverDynamicMenu> Menus { get; set; } = new();
}

/// <summary>A dashboard layout; Visible is "true"/"false", otherwise VisibleMethodAction decides.</summary>
public class UserDashboardLayout : GridLayoutModel
{
    public string Visible { get; set; }
    public MethodAction VisibleMethodAction { get; set; }
}
