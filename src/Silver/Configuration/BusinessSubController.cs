using Silver.Models.Actions;

namespace Silver.Configuration;

/// <summary>A child list shown under a record of the parent controller.</summary>
public class BusinessSubController
{
    public string Id { get; set; }
    public string UiName { get; set; }
    public string BusinessController { get; set; }
    public string BusinessEntityListName { get; set; }
    public bool Visibility { get; set; } = true;
    public MethodAction VisibilityMethodAction { get; set; }
}
