/*
 * Exposes component assemblies and component descriptions, and returns those embeddable in general
 * or within a business entity.
 */
using System.Reflection;
using Silver.Blazor.Models;

namespace Silver.Blazor.ExtendedServices;

public interface IComponentLoaderService
{
    public Assembly[] Assemblies { get; }
    public List<CustomComponentInfo> AvailableComponents { get; }
    public List<Type> EmbbedableComponentsType { get; }

    public List<CustomComponentInfo> GetBusinessEntityEmbeddableComponents();
    public List<CustomComponentInfo> GetEmbeddableComponents();
}
