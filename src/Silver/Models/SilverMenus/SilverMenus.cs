/*
 * Menu configuration models: a SilverDynamicMenu holds SilverMenuItems, and each item can hold
 * further items, so a menu forms a tree of any depth. Both expose their children through
 * ISilverMenuItemContainer, so one routine can walk the top menu and every submenu alike.
 */
using Silver.Models.EditModel.BusinessEntity;

namespace Silver.Models.SilverMenus;

public interface ISilverMenuItemContainer
{
    List<SilverMenuItem> Items { get; }
}

/// <summary>A configured menu (MenuBar, MenuColumn, Accordion, UserMenu ...).</summary>
public class SilverDynamicMenu : ISilverMenuItemContainer
{
    public string Type { get; set; }
    public string StyleClass { get; set; }
    public string Width { get; set; }
    public List<SilverMenuItem> Items { get; set; } = new();
}

public class SilverMenuItem : ISilverMenuItemContainer
{
    public string Id { get; set; }
    public string Name { get; set; }
    public string Text { get; set; }
    public string DisplayText { get; set; }
    public string Icon { get; set; }
    public string Type { get; set; }
    public string Style { get; set; }
    public bool InheritStyle { get; set; }
    /// <summary>Page or URL the item opens; <see cref="TargetType"/> says how.</summary>
    public string Target { get; set; }
    public string TargetType { get; set; }
    public List<Parameter> Parameters { get; set; } = new();
    /// <summary>"true"/"false" or an expression.</summary>
    public string Visibility { get; set; }
    /// <summary>"true"/"false" or an expression.</summary>
    public string Enable { get; set; }
    public bool OpenOnClick { get; set; }
    public bool Expanded { get; set; }
    /// <summary>
    /// Child items, starting as an empty list rather than null, so a new item with no submenu is a
    /// leaf that can be looped over without a null check.
    /// </summary>
    public List<SilverMenuItem> Items { get; set; } = new();
}
