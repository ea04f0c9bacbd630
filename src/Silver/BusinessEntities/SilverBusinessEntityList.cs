using System.Dynamic;
using Silver.Core;

namespace Silver.BusinessEntities;

/// <summary>A page of business entities read with one list configuration.</summary>
public class SilverBusinessEntityList : List<SilverBusinessEntity>
{
    public BusinessEntityListConfiguration Configuration { get; set; } = new();

    public SilverBusinessEntityListBase Base { get; set; } = new();

    public Errors Errors { get; set; } = new();

    public List<ExpandoObject> ToExpandoList() => this.Select(x => x.Data.GetDynamicObject()).ToList();
}

public class SilverBusinessEntityListBase
{
    /// <summary>Number of records matching the query, of which the list holds one page.</summary>
    public int SelectCount { get; set; }
}
