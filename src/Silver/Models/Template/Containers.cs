/*
 * Container controls of card templates: the root card, tab sets, single tabs and two-pane
 * splitters. Each is a BeContainer, so its children go in Controls. BeCard, TabContainer and
 * SplitterSideContainer also implement ICardContainer, and the inherited Controls and Style
 * properties satisfy that interface.
 */
namespace Silver.Models.Template;

/// <summary>A card template of a business entity (the root container).</summary>
public class BeCard : BeContainer, ICardContainer
{
    public string HtmlContent { get; set; }
}

public class TabsContainer : BeContainer
{
    public double AnimationNextDuration { get; set; }
    public string AnimationNextEffect { get; set; }
    public double AnimationPreviousDuration { get; set; }
    public string AnimationPreviousEffect { get; set; }
    public string HeaderPlacement { get; set; }
    public string ShowMoreStyle { get; set; }
}

/// <summary>One tab of a <see cref="TabsContainer"/>.</summary>
public class TabContainer : BeContainer, ICardContainer
{
    public string TabId { get; set; }
    public string HeaderText { get; set; }
    public string BeforeIcon { get; set; }
    public string AfterIcon { get; set; }
}

/// <summary>Two panes; Controls[0] and Controls[1] are <see cref="SplitterSideContainer"/>s.</summary>
public class SplitterContainer : BeContainer
{
    public bool IsHorizontal { get; set; }
    public string ViewId { get; set; }
}

public class SplitterSideContainer : BeContainer, ICardContainer
{
    public bool Collapsable { get; set; }
    public bool Resizable { get; set; }
    /// <summary>
    /// A StyleValue with no Value has HasActiveSize false and renders as an empty string.
    /// </summary>
    public StyleValue Min { get; set; } = new();
    public StyleValue Max { get; set; } = new();
    public StyleValue Size { get; set; } = new();
}
