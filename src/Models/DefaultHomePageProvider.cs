using Silver.Blazor.Components.Pages;

namespace Silver.Blazor.Models;

/// <summary>
/// The root address renders the start page of the signed-in user's type.
/// </summary>
public class DefaultHomePageProvider : IHomePageProvider
{
    public Type GetHomePageComponent() => typeof(Home);
}
