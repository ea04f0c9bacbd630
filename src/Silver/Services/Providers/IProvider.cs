namespace Silver.Services.Providers;

/// <summary>
/// Marker of the core's providers. Startup imports this namespace; the home-page provider it registers is UI-side
/// (Silver.Blazor.Models.DefaultHomePageProvider).
/// </summary>
public interface IProvider
{
}
