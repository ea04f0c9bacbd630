// The UI uses both CardButton.BeViewButtonMode (nested) and `using Silver.Models.Template.CardButton;` (namespace):
// the namespace holds the enum and the class; this alias makes `CardButton` the class everywhere.
global using CardButton = Silver.Models.Template.CardButton.CardButton;

namespace Silver.Models.Template.CardButton;

/// <summary>What an edit-view button does. Same members in the same order as CardButton.BeViewButtonMode.</summary>
public enum BeViewButtonMode
{
    Create, New, Edit, Update, SingleView, Cancel, Delete, Save, SaveAndOpen, SaveAndClose, SaveAndNew,
    SaveAndCopy, SaveAsCopy, SaveCopy, SaveAndNewCopy, Copy, CopyAction, CustomMethod, Service,
    Process, Preview, Reprint, RePost, Refund
}

/// <summary>A button on a card template.</summary>
public class CardButton : BaseCard
{
    /// <summary>Same members in the same order as the namespace-level BeViewButtonMode.</summary>
    public enum BeViewButtonMode
    {
        Create, New, Edit, Update, SingleView, Cancel, Delete, Save, SaveAndOpen, SaveAndClose, SaveAndNew,
        SaveAndCopy, SaveAsCopy, SaveCopy, SaveAndNewCopy, Copy, CopyAction, CustomMethod, Service,
        Process, Preview, Reprint, RePost, Refund
    }

    public BeViewButtonMode Mode { get; set; }
    public string Text { get; set; }
    public string BeforeIcon { get; set; }
    public string AfterIcon { get; set; }
    /// <summary>Name of the extended method or copy action the button runs.</summary>
    public string ActionSource { get; set; }
    /// <summary>Render the stock button instead of applying <see cref="BaseCard.Style"/>.</summary>
    public bool DefaultStyle { get; set; }

    public BeViewButtonMode GetButtonMode() => Mode;
}
