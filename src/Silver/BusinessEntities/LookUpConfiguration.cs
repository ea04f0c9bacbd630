namespace Silver.BusinessEntities;

/// <summary>Where a lookup property reads its options from.</summary>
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
}

public class LookUpDomains
{
    public OleDbDomain OleDB { get; set; } = new();
}

public class OleDbDomain
{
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

/// <summary>A condition appended to the lookup query, e.g. "BusinessEntityProperty:Country".</summary>
public class Append
{
    public string FieldValueFunction { get; set; }

    public string Operator { get; set; }
}
