/*
 * Contract for a record as forms and lists read it: its properties, key and derived field lists,
 * lookup of a property by name, a dynamic-object view, and update and delete permission checks.
 * EditMode is its only settable member.
 */
using System.Dynamic;

namespace Silver.BusinessEntities;

public interface IBusinessEntity
{
    BusinessEntityConfiguration Configuration { get; }

    EditModes EditMode { get; set; }

    List<BusinessEntityProperty> Properties { get; }

    BusinessEntityProperty KeyProperty { get; }

    string EntityIdentifier { get; }

    string DisplayText { get; }

    string NavigationUrl { get; }

    List<BusinessEntityProperty> ListFields { get; }

    List<BusinessEntityProperty> SearchFields { get; }

    List<BusinessEntityProperty> GroupByFields { get; }

    BusinessEntityProperty Property(string name);

    ExpandoObject GetDynamicObject();

    bool UpdatePermission();

    bool DeletePermission();
}

/// <summary>Marker for components that can be embedded in business entity views.</summary>
public interface IBusinessEntityEmbbedableComponents
{
}
