namespace Silver.Security;

/// <summary>
/// Thrown when a call to an outside connector is refused: names the solution, the connection profile and the kind
/// of problem, and whether signing in (and then retrying) can solve it.
/// </summary>
public class OutgoingAuthorizationProblemException(string message, string solutionId, string profileId, string category, bool canSignIn, bool canRetryOperation)
    : Exception(message)
{
    public string SolutionId { get; } = solutionId;
    public string ProfileId { get; } = profileId;
    public string Category { get; } = category;
    public bool CanSignIn { get; } = canSignIn;
    public bool CanRetryOperation { get; } = canRetryOperation;
}
