namespace Silver.BusinessEntities;

/// <summary>A condition on a lookup query: field, value and comparison operator.</summary>
public class SilverLookUpFilter
{
    public SilverLookUpFilter() { }

    public SilverLookUpFilter(string fieldValueFunction, string value, string @operator)
    {
        FieldValueFunction = fieldValueFunction;
        Value = value;
        Operator = @operator;
    }

    public string FieldValueFunction { get; set; }

    public string Value { get; set; }

    public string Operator { get; set; }
}

public class SilverLookUpFilters : List<SilverLookUpFilter>
{
}
