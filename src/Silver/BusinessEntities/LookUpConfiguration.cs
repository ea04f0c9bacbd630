namespace Silver.BusinessEntities;

/// <summary>
/// Where a lookup property reads its options from. Lookups are configured per property (Input.LookUp); the controller service finds a
/// lookup by its Name among the properties of the solution's controllers (the first one with that name).
/// </summary>
public class LookUpConfiguration
{
    public string Name { get; set; }

    public LookUpDomainBase LookUpDomainBase { get; set; } = new();

    public LookUpDomains Domains { get; set; } = new();
}

public class LookUpDomainBase
{
    public string DataKeyColumnName { get; set; }

    public string DisplayDataColumnName { get; set; }

    public bool UseCalculatedDisplayData { get; set; }

    public string CalculatedDisplayDataHeader { get; set; }

    /// <summary>The calculated display text of a record, an expression with {Field} placeholders (Expressions), e.g. "{FirstName} + ' ' + {LastName}".</summary>
    public string CalculatedDisplayData { get; set; }
}

public class LookUpDomains
{
    public OleDbDomain OleDB { get; set; } = new();
}

public class OleDbDomain
{
    /// <summary>The business entity whose stored records (data/&lt;TableName&gt;.json) the lookup lists.</summary>
    public string TableName { get; set; }


    public QueryExtensions QueryExtensions { get; set; } = new();
}

public class QueryExtensions
{
    public QueryExtensionsWhere Where { get; set; } = new();
}

public class QueryExtensionsWhere
{
    public List<Append> Appends { get; set; } = new();
}

/// <summary>
/// A condition appended to the lookup query: the looked-up record's FieldName compared (Operator: a search operator, "=" or EQ by default)
/// with the value FieldValueFunction names, e.g. "BusinessEntityProperty:Country" for the edited record's Country.
/// </summary>
public class Append
{
    public string FieldName { get; set; }


    public string FieldValueFunction { get; set; }

    public string Operator { get; set; }
}
