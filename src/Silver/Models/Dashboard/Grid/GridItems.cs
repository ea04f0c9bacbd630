/*
 * Grid items other than charts: text, embedded HTML, links, components with string parameters,
 * entity lists and cards, and the record page's button, sub-controller and user-action bars. All
 * derive from GridBaseItem. The empty subclasses at the end add no members beyond the base
 * placement, title, style and source method.
 */
using Silver.Models.Enums;
using Silver.Models.SilverModels;

namespace Silver.Models.Dashboard.Grid;

public class GridTextItem : GridBaseItem
{
    public string TextValue { get; set; }
}

public class GridEmbeddedItem : GridBaseItem
{
    /// <summary>HTML shown in the item.</summary>
    public string Source { get; set; }
}

public class GridLinkItem : GridBaseItem
{
    /// <summary>
    /// Hides the base string Title with a SilverParameter. Code reading through GridBaseItem sees
    /// the base value.
    /// </summary>
    public new SilverParameter Title { get; set; }
    public SilverParameter NavigationUrl { get; set; }
    public bool IsButton { get; set; }
    /// <summary>
    /// Starts as null, unlike the styles that other types create with new().
    /// </summary>
    public SilverButtonStyle ButtonStyle { get; set; }
}

public class GridComponentItem : GridBaseItem
{
    public string ComponentFullName { get; set; }
    /// <summary>
    /// Maps component parameter names to string values and starts empty.
    /// </summary>
    public Dictionary<string, string> ComponentParameters { get; set; } = new();
}

public class GridBusinessEntityList : GridBaseItem
{
    public string ControllerName { get; set; }
    public string BusinessEntityListName { get; set; }
}

/// <summary>A record shown with a card template on a dashboard.</summary>
public class GridUserDashboardBusinessEntityItem : GridBaseItem
{
    public string Source { get; set; }
    public string TemplateID { get; set; }
}

/// <summary>The record of the details page shown with a card template.</summary>
public class GridBusinessEntityItem : GridBaseItem
{
    public string TemplateId { get; set; }
    public bool IncludeSubControllers { get; set; }
}

public class GridManageButtonsItem : GridBaseItem
{
    /// <summary>
    /// Declaring the bool constructor removes the implicit parameterless one, so this keeps `new
    /// GridManageButtonsItem()` valid.
    /// </summary>
    public GridManageButtonsItem() { }

    /// <summary>All buttons shown (or hidden).</summary>
    public GridManageButtonsItem(bool all) => Add = Save = SaveAndNew = SaveAndCopy = Delete = all;

    /// <summary>
    /// Without the bool constructor, all five button flags default to false.
    /// </summary>
    public bool Add { get; set; }
    public bool Save { get; set; }
    public bool SaveAndNew { get; set; }
    public bool SaveAndCopy { get; set; }
    public bool Delete { get; set; }
    public Orientation Orientation { get; set; }
}

public class GridSubControllerItem : GridBaseItem
{
    public List<string> SelectedSubControllers { get; set; } = new();
    public GridSubControllerViewType SubControllersViewType { get; set; }
    public Orientation Orientation { get; set; }
}

public enum GridSubControllerViewType { List, Stack, Collapsible, Tabs }

public class GridUserActionsItem : GridBaseItem
{
    public List<string> SelectedUserActions { get; set; } = new();
    public Orientation Orientation { get; set; }
}

/// <summary>
/// These types carry no members of their own.
/// </summary>
public class GridBusinessControllerTitleItem : GridBaseItem { }
public class GridBusinessEntityTitleItem : GridBaseItem { }
public class GridHeaderBarItem : GridBaseItem { }
public class GridReplyItem : GridBaseItem { }
public class GridRequiredFieldVisibilityItem : GridBaseItem { }
public class GridTableTypeSwitchItem : GridBaseItem { }
public class GridUserActionQueueListItem : GridBaseItem { }
public class GridVisibilitySliderItem : GridBaseItem { }
