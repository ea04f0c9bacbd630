using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Silver.Api.Controllers;

namespace Silver.Api;

public static class SilverApiExtensions
{
    /// <summary>Services of the HTTP API: authorization for the middleware <see cref="ConfigureSilverApi"/> adds.</summary>
    public static void AddSilverApi(this IServiceCollection services, IConfiguration configuration)
    {
        services.AddAuthorization();
    }

    /// <summary>Adds authentication/authorization middleware (when <paramref name="useAuthentication"/>) and maps the API endpoints.</summary>
    public static void ConfigureSilverApi(this IApplicationBuilder app, IWebHostEnvironment env, bool useAuthentication)
    {
        var endpoints = app as IEndpointRouteBuilder;
        if (endpoints == null) app.UseRouting();
        if (useAuthentication)
        {
            app.UseAuthentication();
            app.UseAuthorization();
        }
        if (endpoints != null) ApiEndpoints.Map(endpoints);
        else app.UseEndpoints(ApiEndpoints.Map);
    }
}
