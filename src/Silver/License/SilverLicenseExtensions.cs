using Microsoft.Extensions.DependencyInjection;

namespace Silver.License;

public static class SilverLicenseExtensions
{
    /// <summary>Licence services: no licence state is read anywhere in this code, so there is nothing to register.</summary>
    public static void AddSilverLicense(this IServiceCollection services)
    {
    }
}
