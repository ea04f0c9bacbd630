using Silver.Application;
using Silver.Core;
using Silver.Services;

namespace Silver.Core.Services;

public interface ISolutionBaseService
{
    Errors Errors { get; }
    void ConfigureService();
}

/// <summary>
/// Binds the logged-in user's solution to this scope; a user whose solution is not loaded is an error.
/// </summary>
public class SolutionBaseService(IUserService userService) : ISolutionBaseService
{
    public Errors Errors { get; } = new();

    public SilverSolution Solution { get; private set; }

    public void ConfigureService()
    {
        Errors.Clear();
        var name = userService.GetLoggedInUser()?.CurrentSolution;
        Solution = name == null ? null : SilverApplication.Instance?.GetCurrentSolution(name);
        if (Solution == null)
            Errors.Add(new Error($"The solution '{name}' of the logged-in user is not loaded."));
    }
}
