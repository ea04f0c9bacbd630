using Silver.Models.SilverModels;

namespace Silver.Models.Actions;

/// <summary>An action step that shows a message.</summary>
public class AlertAction
{
    public ValueResult Title { get; set; } = new();
    public ValueResult Message { get; set; } = new();
    public SilverButtonStyle ConfirmButtonStyle { get; set; } = new();
}

/// <summary>An alert the user confirms or discards.</summary>
public class ConfirmAction : AlertAction
{
    public SilverButtonStyle DiscardButtonStyle { get; set; } = new();
}
