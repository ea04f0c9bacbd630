/*
 * Keeps one record's values as a list of properties and derives the rest from that list on every
 * read: the key property, the identifier, and the list, search and group-by fields. Derived
 * members are JsonIgnore, so only the stored state is serialized. The permission methods return
 * the AllowUpdate and AllowDelete flags, which default to true.
 */
using System.Dynamic;
using Newtonsoft.Json;

namespace Silver.BusinessEntities;

/// <summary>The data of one business entity record: its properties and edit state.</summary>
public class BusinessEntity : IBusinessEntity
{
    public BusinessEntityConfiguration Configuration { get; set; }

    public EditModes EditMode { get; set; }

    public List<BusinessEntityProperty> Properties { get; set; } = new();

    public string DisplayText { get; set; }

    public string NavigationUrl { get; set; }

    /// <summary>Set by the service that evaluates the user's rights on this record.</summary>
    public bool AllowUpdate { get; set; } = true;

    public bool AllowDelete { get; set; } = true;

    [JsonIgnore]
    public BusinessEntityProperty KeyProperty => Properties.FirstOrDefault(x => x.Mapping?.IsKey == true);

    [JsonIgnore]
    public string EntityIdentifier => KeyProperty?.ValueToString;

    [JsonIgnore]
    public List<BusinessEntityProperty> ListFields => Properties.Where(x => x.ListColumnField).ToList();

    [JsonIgnore]
    public List<BusinessEntityProperty> SearchFields => Properties.Where(x => x.Mapping?.List?.SearchField == true).ToList();

    [JsonIgnore]
    public List<BusinessEntityProperty> GroupByFields => Properties.Where(x => x.Mapping?.List?.AllowGroupBy == true).ToList();

    /// <summary>
    /// Matches names case-insensitively and returns the first match, so "id" finds "Id"; returns
    /// null when no property has that name.
    /// </summary>
    public BusinessEntityProperty Property(string name) =>
        Properties.FirstOrDefault(x => string.Equals(x.Name, name, StringComparison.OrdinalIgnoreCase));

    public ExpandoObject GetDynamicObject()
    {
        var result = new ExpandoObject();
        IDictionary<string, object> values = result;
        // Properties without a name are skipped because an ExpandoObject key cannot be null; with
        // duplicate names, the later property's value overwrites the earlier one.
        foreach (var property in Properties.Where(x => x.Name != null))
        {
            values[property.Name] = property.Value;
        }
        return result;
    }

    public bool UpdatePermission() => AllowUpdate;

    public bool DeletePermission() => AllowDelete;
}
