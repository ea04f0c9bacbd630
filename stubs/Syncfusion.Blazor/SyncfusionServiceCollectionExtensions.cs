// Stand-in for the Syncfusion.Blazor package, written from the project's calls.
using Syncfusion.Blazor.Popups;

namespace Microsoft.Extensions.DependencyInjection;

public static class SyncfusionServiceCollectionExtensions
{
    /// <summary>Registers the services the stand-in components need (the dialog service).</summary>
    public static IServiceCollection AddSyncfusionBlazor(this IServiceCollection services)
    {
        return services.AddScoped<SfDialogService>();
    }
}
