using Silver.BusinessEntities;

namespace Silver.Services;

public interface INavigationService
{
    string CunstructNavigationUrl(BusinessEntityProperty property, IBusinessEntity entity);
}

public class NavigationService : INavigationService
{
    /// <summary>The property's configured NavigationUrl, with "{Value}" replaced by the property's value.</summary>
    public string CunstructNavigationUrl(BusinessEntityProperty property, IBusinessEntity entity) =>
        property.Mapping.Label.NavigationUrl?.Replace("{Value}", Uri.EscapeDataString(property.ValueToString ?? ""));
}
