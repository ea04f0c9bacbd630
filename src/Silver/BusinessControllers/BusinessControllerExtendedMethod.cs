namespace Silver.BusinessControllers;

/// <summary>A custom method of a controller, shown as a button on its entities.</summary>
public class BusinessControllerExtendedMethod
{
    public string Name { get; set; }

    public BusinessControllerExtendedMethodConfiguration Configuration { get; set; } = new();

    public bool GuiButtonStateHide { get; set; }

    public bool GuiButtonStateDisabled { get; set; }
}

public class BusinessControllerExtendedMethodConfiguration
{
    public string Name { get; set; }

    public string UiName { get; set; }

    public bool Inline { get; set; }

    /// <summary>What the method does: each property named is set to its expression's value (Silver.Services.Expressions), then the record is saved.</summary>
    public Dictionary<string, string> Set { get; set; } = new();
}
