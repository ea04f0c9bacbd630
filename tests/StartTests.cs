/*
 * Checks startup against bad or missing solutions. A missing folder still serves /AppErrors, a
 * truncated solution.json sends every address to the errors page, and the sample reloads with no
 * errors.
 */
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Silver.Application;
using Silver.Blazor.Components.Pages;
using Microsoft.Extensions.DependencyInjection;
using Silver.Services;

namespace Silver.Tests;

[Collection(TestApp.Name)]
public class StartTests
{
    [Fact]
    public async Task MissingSolutionsFolderStillStartsAndAppErrorsListsTheError()
    {
        TestApp.Forget();
        // A random temp folder name that does not exist.
        string missing = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        using var factory = new WebApplicationFactory<Program>().WithWebHostBuilder(host => host.UseSetting("SolutionsPath", missing));
        using var client = factory.CreateClient();

        var response = await client.GetAsync("/AppErrors");

        Assert.True(response.IsSuccessStatusCode);
        // With no solution loaded, no IUserService is registered.
        Assert.Null(factory.Services.GetService(typeof(IUserService)));
        using var context = new BunitContext();
        var page = context.Render<AppErrors>();
        Assert.Contains("SilverApplication Not found!", page.Markup);
    }

    [Fact]
    public void WithABrokenSolutionEveryAddressShowsTheErrorsPage()
    {
        string copy = TestApp.LoadCopy();
        try
        {
            // Truncated JSON makes the copy's solution.json unreadable.
            File.WriteAllText(Path.Combine(copy, "Sample", "solution.json"), "{ \"Configuration\": {");
            Silver.Blazor.Startup.RestartSilverApplication(copy);
            using var context = new BunitContext();

            foreach (string address in new[] { "/", "/portal", "/login", "/Orders" })
            {
                context.Services.GetRequiredService<NavigationManager>().NavigateTo(address);
                // Every address, including the login page, must show the error naming
                // solution.json.
                Assert.Contains("solution.json", context.Render<Silver.Host.Routes>().Find(".error-container").TextContent);
            }
        }
        finally
        {
            // Runs even when an assertion fails, so the broken copy never outlives the test.
            Directory.Delete(copy, true);
        }
    }

    [Fact]
    public void SampleSolutionLoadsWithoutErrors()
    {
        // Reloads from the main solutions path, replacing whatever an earlier test loaded.
        Silver.Blazor.Startup.RestartSilverApplication(TestApp.SolutionsPath);

        Assert.Empty(SilverApplication.Instance.Errors);
        Assert.Contains(SilverApplication.Instance.Solutions, solution => solution.Configuration.Name == "Sample");
    }
}
