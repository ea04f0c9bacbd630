/*
 * The name and description an embeddable component reports about itself.
 */
namespace Silver.Blazor.ExtendedServices;

public interface IEmbbedableComponent
{
    string ComponentName { get; }
    string ComponentDescription { get; }
}
