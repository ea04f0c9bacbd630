/*
 * Builds the Blazor sign-in state from the browser's SilverToken and SilverPartnerToken cookies,
 * which are read through the JavaScript handler. The token resolves the current solution and the
 * logged-in user through the services. It also records the browser's dark-mode setting in the
 * shared user preferences on each evaluation. The result is one of three principals: empty,
 * partner-only, or a full user principal with role claims. NotifyAuthenticationChange reruns the
 * same evaluation and hands its task to subscribers.
 */
namespace Silver.Blazor.ExtendedServices;

using System.Security.Claims;
using Blazored.Toast.Services;
using Microsoft.AspNetCore.Components.Authorization;
using Silver.Application;
using Silver.Blazor.Models;
using Silver.BusinessControllers;
using Silver.Services;

public class SilverBlazorAuthenticationStateProvider(
    UserPreferences userPreferences,
    IUserService userService,
    ISolutionService solutionService,
    ISilverJsHandler jsHandler,
    IToastService toastService,
    IAppState appState) : AuthenticationStateProvider, ISilverAuthenticationStateNotifier
{
    private readonly UserPreferences userPreferences = userPreferences;
    private readonly IUserService _userService = userService;
    private readonly ISolutionService solutionService = solutionService;
    private readonly ISilverJsHandler _jsHandler = jsHandler;
    private readonly IToastService _toastService = toastService;
    private readonly IAppState _appState = appState;

    public override Task<AuthenticationState> GetAuthenticationStateAsync()
    {
        return GetUserAuthenticationState();
    }

    private async Task<AuthenticationState> GetUserAuthenticationState()
    {
        // Both cookies are read and dark mode is stored before any early return, so every
        // evaluation refreshes SystemIsDarkMode.
        string silverToken = await _jsHandler.GetCookie("SilverToken");
        userPreferences.SystemIsDarkMode = await _jsHandler.IsDarkMode();
        string? silverPartnerToken = await _jsHandler.GetCookie("SilverPartnerToken");
        var currentSolution = solutionService.GetCurrentSolution(silverToken);

        // Without a resolved solution, neither token matters and the caller gets an empty
        // principal.
        if (currentSolution == null)
        {
            return new AuthenticationState(new ClaimsPrincipal());
        }

        var currentUser = _userService.GetLoggedInUser(silverToken);
        if (silverPartnerToken != null)
        {
            // This call runs before PartnerSessionExists is read below, and its return value is
            // not used here.
            _userService.GetLoggedInPartner(silverPartnerToken);
        }

        if (currentUser == null)
        {
            if (_userService.PartnerSessionExists)
            {
                // This identity has no authentication type, so it reports IsAuthenticated as
                // false, yet IsInRole("PartnerOnly") is still true.
                var partnerUser = new ClaimsPrincipal();
                List<Claim> partnerClaims = new()
                {
                    new Claim(ClaimTypes.Role, "PartnerOnly"),
                };
                partnerUser.AddIdentity(new ClaimsIdentity(partnerClaims));

                return new AuthenticationState(partnerUser);
            }

            return new AuthenticationState(new ClaimsPrincipal());
        }
        // App state is loaded for the user before the claims are built.
        await _appState.LoadAsync(currentUser.CurrentUser.ToString());
        var user = GetCurrentUserClaimPrincipal(currentUser);

        if (_userService.PartnerSessionExists)
        {
            List<Claim> partnerClaims = new()
             {
                new Claim(ClaimTypes.Role, "Partner"),
             };
            // A second identity is added to the principal, and ClaimsPrincipal.IsInRole checks
            // every identity, so "Partner" counts as a role.
            user.AddIdentity(new ClaimsIdentity(partnerClaims));
        }

        if (currentUser.UserClaims != null && currentUser.UserClaims.Count > 0)
        {

            user.AddIdentity(new ClaimsIdentity(currentUser.UserClaims));

        }

        return new AuthenticationState(user);
    }

    /// <summary>
    /// Anonymous users get only the name, id and expiry claims, while other types also get role
    /// claims.
    /// </summary>
    private ClaimsPrincipal GetCurrentUserClaimPrincipal(SilverUserSession currentUser)
    {

        var userType = _userService.GetCurretUserType();

        List<Claim> claims = new();
        claims.Add(new Claim(ClaimTypes.Name, currentUser.CurrentUserName));
        claims.Add(new Claim(ClaimTypes.NameIdentifier, currentUser.LoggedInUserID.ToString()));
        // The expiry is 20 minutes after the principal is built, in server local time and
        // formatted with the current culture.
        claims.Add(new Claim(ClaimTypes.Expiration, DateTime.Now.AddMinutes(20).ToString()));
        if (userType != UserType.Anonymous)
        {
            claims.Add(new Claim(ClaimTypes.Role, userType.ToString()));
            var userRoles = _userService.GetUserRoles();
            claims.Add(new Claim(ClaimTypes.Role, currentUser.CurrentSolution));
            // A role whose Code is "BackOffice" adds "Editor", and the loop below still adds
            // "BackOffice" itself.
            if (userRoles.Any(r => r.Data.Property("Code").ValueToString == "BackOffice"))
            {
                claims.Add(new Claim(ClaimTypes.Role, "Editor"));
            }

            foreach (var userRole in userRoles)
            {
                claims.Add(new Claim(ClaimTypes.Role, userRole.Data.Property("Code").ValueToString));
            }
        }

        // A non-empty authentication type makes this identity report IsAuthenticated as true.
        var identity = new ClaimsIdentity(claims, "Basic");

        return new ClaimsPrincipal(identity);
    }

    public void NotifyAuthenticationChange()
    {
        // The task is passed on without being awaited, and subscribers await it themselves.
        var task = GetUserAuthenticationState();
        NotifyAuthenticationStateChanged(task);
    }
}
