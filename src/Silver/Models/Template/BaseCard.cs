using Silver.Models.EditModel;

namespace Silver.Models.Template;

/// <summary>Base of every control placed on a card template.</summary>
public class BaseCard : BaseEditModel
{
    public Guid ControlId { get; set; }
    public ControlStyle Style { get; set; } = new();
}

/// <summary>A control that holds other controls.</summary>
public class BeContainer : BaseCard
{
    public List<BaseCard> Controls { get; set; } = new();
}

public interface ICardContainer
{
    List<BaseCard> Controls { get; }
    ControlStyle Style { get; }
}

public interface ILinkControl
{
    string Href { get; }
    string Target { get; }
}
