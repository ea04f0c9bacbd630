namespace Silver.Models.EditModel.BusinessEntity;

/// <summary>A named value passed to a page or component.</summary>
public class Parameter
{
    public string PropertyName { get; set; }
    public string Value { get; set; }
}
