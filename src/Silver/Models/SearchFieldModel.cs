using Silver.BusinessEntities;

namespace Silver.Models;

/// <summary>One search condition: PropertyName Operator Value (and ValueEnd for between).</summary>
public class SearchFieldModel
{
    public SearchFieldModel() { }

    /// <summary>An "EQ" search on the base entity column of <paramref name="property"/>.</summary>
    public SearchFieldModel(BaseEntityProperty property)
    {
        PropertyName = property?.Mapping?.BaseEntityPropertyName;
        Operator = "EQ";
    }

    public string PropertyName { get; set; }
    public string Operator { get; set; }
    /// <summary>A string, or a List&lt;string&gt; for the "in" operator.</summary>
    public object Value { get; set; }
    public string ValueEnd { get; set; }
    /// <summary>True while Operator is the default "EQ" (no end value applies).</summary>
    public bool DefaultOperator => string.IsNullOrEmpty(Operator) || Operator.Equals("EQ", StringComparison.OrdinalIgnoreCase);
}
