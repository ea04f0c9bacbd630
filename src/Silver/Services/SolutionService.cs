using Silver.Application;
using Silver.Models;

namespace Silver.Services;

/// <summary>The solution of the current session and its UI configuration.</summary>
public interface ISolutionService
{
    string DefaultPage { get; }
    SilverSolution GetCurrentSolution(string token = null);
    SolutionConfigurations GetSolutionConfigurations(SilverSolution solution);
    string GetDefaultPage(SilverSolution solution);
}

public class SolutionService(IUserService userService) : ISolutionService
{
    public string DefaultPage => GetDefaultPage(GetCurrentSolution());

    /// <summary>The signed-in user's solution; without a session the application's first solution (sign-in pages show its logo).</summary>
    public SilverSolution GetCurrentSolution(string token = null)
    {
        SilverUserSession user = userService.GetLoggedInUser(token);
        return user == null ? SilverApplication.Instance?.Solutions.FirstOrDefault() : SilverApplication.Instance?.GetCurrentSolution(user.CurrentSolution);
    }

    public SolutionConfigurations GetSolutionConfigurations(SilverSolution solution) =>
        solution?.SolutionConfigurations ?? new SolutionConfigurations();

    /// <summary>The internal start page when it is a URL inside the app, else "/".</summary>
    public string GetDefaultPage(SilverSolution solution)
    {
        string page = solution?.BuildingConfiguration?.Reception?.InternalStartpage;
        return page != null && page.StartsWith('/') ? page : "/";
    }
}
