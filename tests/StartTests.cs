using Bunit;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Silver.Application;
using Silver.Blazor.Components.Pages;
using Silver.Services;

namespace Silver.Tests;

[Collection(TestApp.Name)]
public class StartTests
{
    [Fact]
    public async Task MissingSolutionsFolderStillStartsAndAppErrorsListsTheError()
    {
        TestApp.Forget();
        string missing = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        using var factory = new WebApplicationFactory<Program>().WithWebHostBuilder(host => host.UseSetting("SolutionsPath", missing));
        using var client = factory.CreateClient();

        var response = await client.GetAsync("/AppErrors");

        Assert.True(response.IsSuccessStatusCode);
        Assert.Null(factory.Services.GetService(typeof(IUserService)));
        using var context = new BunitContext();
        var page = context.Render<AppErrors>();
        Assert.Contains("SilverApplication Not found!", page.Markup);
    }

    [Fact]
    public void SampleSolutionLoadsWithoutErrors()
    {
        Silver.Blazor.Startup.RestartSilverApplication(TestApp.SolutionsPath);

        Assert.Empty(SilverApplication.Instance.Errors);
        Assert.Contains(SilverApplication.Instance.Solutions, solution => solution.Configuration.Name == "Sample");
    }
}
