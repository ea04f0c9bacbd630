namespace Silver.Blazor.ExtendedServices;

/// <summary>
/// Lets a sign-in or sign-out tell the authentication state provider to recompute the user.
/// </summary>
public interface ISilverAuthenticationStateNotifier
{
    void NotifyAuthenticationChange();
}
