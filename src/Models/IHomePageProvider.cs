/*
 * Supplies the component type used as the home page.
 */
namespace Silver.Blazor.Models;

public interface IHomePageProvider
{
    public Type GetHomePageComponent();
}
