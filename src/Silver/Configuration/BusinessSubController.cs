using Silver.Models.Actions;

namespace Silver.Configuration;

/// <summary>A child list shown under a record of the parent controller.</summary>
public class BusinessSubController
{
    public string Id { get; set; }
    public string UiName { get; set; }
    public string BusinessController { get; set; }
    public string BusinessEntityListName { get; set; }
    /// <summary>The child property holding the parent's key; empty means the parent's key property name.</summary>
    public string LinkProperty { get; set; }
    public bool Visibility { get; set; } = true;
    public MethodAction VisibilityMethodAction { get; set; }
}
