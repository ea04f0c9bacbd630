namespace Silver.Configuration;

/// <summary>Copies the current record into a new record of another controller.</summary>
public class SilverCopyAction
{
    public string Name { get; set; }
    public string UiName { get; set; }
    public string ButtonClass { get; set; }
    public string Icon { get; set; }
    public bool IconFirst { get; set; }
    public bool IconOnly { get; set; }
    public string TargetBusinessControllerName { get; set; }
    public List<CopyActionTransformation> Transformations { get; set; } = new();
    public List<SilverConstraint> VisibilityConstraints { get; set; } = new();
    public List<SilverConstraint> EnableConstraints { get; set; } = new();
}

/// <summary>Maps a source property to a target property; UserInput is optional/required/suppress/prohibited.</summary>
public class CopyActionTransformation
{
    public string PropertyName { get; set; }
    public string TargetProperty { get; set; }
    public string UserInput { get; set; }
}

/// <summary>A condition on one property value; Operator is EQ (default), NE, GT, GE, LT or LE.</summary>
public class SilverConstraint
{
    public string PropertyName { get; set; }
    public string Operator { get; set; }
    public string Value { get; set; }
}
