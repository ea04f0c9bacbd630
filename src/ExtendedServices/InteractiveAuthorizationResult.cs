namespace Silver.Blazor.ExtendedServices;

/// <summary>
/// Interactive Authorization Result.
/// </summary>
public enum InteractiveAuthorizationResult
{
    /// <summary>
    /// The authorized.
    /// </summary>
    #pragma warning disable 1591, SA1602
    Authorized,

    /// <summary>
    /// The cancelled.
    /// </summary>
    Cancelled,

    /// <summary>
    /// The failed.
    /// </summary>
    Failed,
    #pragma warning restore 1591, SA1602
}
