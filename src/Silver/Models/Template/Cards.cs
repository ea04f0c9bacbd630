namespace Silver.Models.Template;

/// <summary>Shows one property of the record: label, input and value view.</summary>
public class BepCard : BaseCard
{
    public string PropertyName { get; set; }
    public string ViewType { get; set; }
    public ControlStyle Label { get; set; } = new();
    public ControlStyle Input { get; set; } = new();
    public ControlStyle View { get; set; } = new();
}

public class TextCard : BaseCard
{
    public string Text { get; set; }
    /// <summary>HTML tag of the text, e.g. "p" or "h3".</summary>
    public string TextType { get; set; }
}

public class PictureCard : BaseCard
{
    public string PropertyName { get; set; }
    public string Source { get; set; }
    public string CoverType { get; set; }
}

public class IconCard : BaseCard
{
    public string Icon { get; set; }
}

public class LinkedListCard : BaseCard
{
    public string LinkedListName { get; set; }
}

public class SubControllerCard : BaseCard
{
    public string SubControllerName { get; set; }
}

/// <summary>The edit, copy and method buttons of the record.</summary>
public class CardEditButtons : BaseCard
{
    public bool ShowEditButtons { get; set; }
    public bool ShowCopyActions { get; set; }
    public bool ShowMethods { get; set; }
}
