namespace Silver.Models.ViewModels;

/// <summary>An item of a drop-down list.</summary>
public class SilverComboBoxModel
{
    public string Text { get; set; }
    public string StringValue { get; set; }
    public int IntValue { get; set; }
}
