/*
 * Writes user preferences to a named cookie and reads a user id, both using a given authentication
 * state.
 */
using Microsoft.AspNetCore.Components.Authorization;
using Silver.Blazor.Models;

namespace Silver.Blazor.ExtendedServices;

public interface ISilverCookieService
{
    public void SetUserPreferencesToCookie(AuthenticationState authState, string cookieName, UserPreferences userPreferences);

    public string GetUserId(AuthenticationState authState);
}
