using System.Reflection;
using Bunit;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Silver.Application;
using Silver.Blazor;
using Silver.Market;
using Silver.Models.ViewModels;
using Silver.Services;

namespace Silver.Tests;

/// <summary>
/// The application object is process-wide: tests that load it run one at a time in this collection.
/// </summary>
[CollectionDefinition(Name, DisableParallelization = true)]
public class TestApp
{
    public const string Name = "SilverApplication";

    public static string SolutionsPath => Path.Combine(AppContext.BaseDirectory, "Solutions");

    /// <summary>Forgets the loaded application, so the next start loads it again as a fresh process would.</summary>
    public static void Forget() =>
        typeof(SilverApplication).GetProperty(nameof(SilverApplication.Instance))!.SetValue(null, null);

    /// <summary>Loads a copy of the sample solutions made in a temp folder, for tests that write; the caller deletes it.</summary>
    public static string LoadCopy()
    {
        string copy = Path.Combine(Path.GetTempPath(), "silver-" + Guid.NewGuid().ToString("N"));
        foreach (string file in Directory.GetFiles(SolutionsPath, "*", SearchOption.AllDirectories))
        {
            string target = Path.Combine(copy, Path.GetRelativePath(SolutionsPath, file));
            Directory.CreateDirectory(Path.GetDirectoryName(target));
            File.Copy(file, target);
        }
        Startup.RestartSilverApplication(copy);
        return copy;
    }

    /// <summary>A bunit context holding the services the program registers (AddSilverBlazor, the host's market stand-in) over the loaded folder.</summary>
    public static BunitContext Context(string solutionsPath = null, Action<WebApplicationBuilder> configure = null)
    {
        solutionsPath ??= SolutionsPath;
        if (solutionsPath == SolutionsPath) Startup.RestartSilverApplication(solutionsPath);
        var builder = WebApplication.CreateBuilder();
        configure?.Invoke(builder);
        builder.AddSilverBlazor(solutionsPath);
        builder.Services.AddScoped<IMarketService, MarketService>();
        // A slower machine (CI) gets more time before a wait for a render fails.
        BunitContext.DefaultWaitTimeout = TimeSpan.FromSeconds(10);
        var context = new BunitContext();
        foreach (var service in builder.Services)
            context.Services.Add(service);
        context.JSInterop.Mode = JSRuntimeMode.Loose;
        return context;
    }

    /// <summary>Signs the sample user (admin / silver) in through the user service.</summary>
    public static Task SignIn(BunitContext context) =>
        context.Services.GetRequiredService<IUserService>().Login(new LoginViewModel { UserName = "admin", Password = "silver" }, "", "");
}
