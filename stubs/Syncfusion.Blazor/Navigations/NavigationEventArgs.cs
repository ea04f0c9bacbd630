// Stand-in for the Syncfusion.Blazor package, written from the project's calls.
namespace Syncfusion.Blazor.Navigations;

/// <summary>Raised when a menu or context-menu item is chosen.</summary>
public class MenuEventArgs<T>
{
    public T Item { get; set; }
}

/// <summary>Raised after an accordion item opened.</summary>
public class ExpandedEventArgs
{
    public AccordionItem Item { get; set; }
}

/// <summary>Raised after an accordion item closed.</summary>
public class CollapsedEventArgs
{
    public AccordionItem Item { get; set; }
}

/// <summary>Raised before a tab is selected; setting Cancel keeps the current tab.</summary>
public class SelectingEventArgs
{
    public bool IsSwiped { get; set; }
    public bool Cancel { get; set; }
}

/// <summary>Raised when a pager page is clicked (1-based).</summary>
public class PagerItemClickEventArgs
{
    public int CurrentPage { get; set; }
}

/// <summary>Raised when the pager's page size is changed.</summary>
public class PageSizeChangedArgs
{
    public int CurrentPageSize { get; set; }
}
