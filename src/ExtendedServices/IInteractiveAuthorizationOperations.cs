using Silver.Security;

namespace Silver.Blazor.ExtendedServices;

/// <summary>
/// Runs an operation that may need the user to sign in to an outside service first, and retries it once after.
/// </summary>
public interface IInteractiveAuthorizationOperations
{
    Task<InteractiveOperationResult<T>> RunAsync<T>(Func<Task<T>> operation, CancellationToken cancellationToken = default);

    string GetIdentity();
}
