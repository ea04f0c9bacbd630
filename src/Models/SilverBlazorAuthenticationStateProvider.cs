/*
 * Supplies Blazor with the current user's authentication state, built from the user service's
 * logged-in session. Each state request loads app state for that user, keeps a toast-showing
 * notification handler attached to the current session object, and builds a claims principal with
 * name, id, expiration and, for user types other than silver, role claims.
 * NotifyAuthenticationChange rebuilds the state and pushes it to subscribers, and Dispose detaches
 * the handler from the last session seen.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.JSInterop;
using Silver.Blazor.ExtendedServices;
using Silver.Core;
using Silver.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using System.Threading.Tasks;
using Silver.BusinessEntities;
using Silver.BusinessControllers;
using System.Xml.Serialization;
using Blazored.Toast.Services;

namespace Silver.Blazor.Models
{
    public class SilverBlazorAuthenticationStateProvider : AuthenticationStateProvider, IDisposable
    {
        private readonly IUserService _userService ;
        private readonly ISilverJsHandler _jsHandler;
        private readonly IToastService _toastService;
        private readonly IAppState _appState;
        private SilverUserSession _notificationSession;
        private EventHandler<INotification> _notificationHandler;

        public SilverBlazorAuthenticationStateProvider(IUserService userService, ISilverJsHandler jsHandler, IToastService toastService, IAppState appState)
        {
            _userService = userService;
            _jsHandler = jsHandler;
            _toastService = toastService;
            _appState = appState;
        }

        public override Task<AuthenticationState> GetAuthenticationStateAsync()
        {
            return GetUserAuthenticationState();
        }

        private async Task<AuthenticationState> GetUserAuthenticationState()
        {

            // A null session means no one is logged in; a ClaimsPrincipal with no identity is what
            // Blazor treats as anonymous.
            var currentUser = _userService.GetLoggedInUser(null);
            if (currentUser == null)
            {
                return new AuthenticationState(new ClaimsPrincipal());
            }

            // App state is loaded before any claims are built, keyed by the string form of the
            // session's CurrentUser.
            await _appState.LoadAsync(currentUser.CurrentUser.ToString());
            // The handler is added only once per session, so repeated state requests show each
            // notice as a single toast; it is removed when the session changes or on dispose.
            if (!ReferenceEquals(_notificationSession, currentUser))
            {
                if (_notificationSession != null)
                    _notificationSession.OnNotification -= _notificationHandler;
                // The session is stored before the handler is attached so that a later session
                // change or Dispose can detach the same handler from it.
                _notificationSession = currentUser;
                SetUserNotificationHandler(currentUser);
            }
            var user = GetCurrentUserClaimPrincipal(currentUser);

            return new AuthenticationState(user);

        }

        private void SetUserNotificationHandler(SilverUserSession currentUser)
        {
            // Info notices show as success toasts, Alert as error toasts and Warning as warning
            // toasts; any other type shows nothing.
            _notificationHandler = (object sender, INotification notification) =>
            {
                switch (notification.TypeOfNotification)
                {
                    case INotification.NotificationType.Info:
                        _toastService.ShowSuccess(notification.Message, notification.Title);
                        break;
                    case INotification.NotificationType.Alert:
                        _toastService.ShowError(notification.Message, notification.Title);
                        break;
                    case INotification.NotificationType.Warning:
                        _toastService.ShowWarning(notification.Message, notification.Title);
                        break;
                    default:
                        break;
                }
            };
            currentUser.OnNotification += _notificationHandler;
        }

        public void Dispose()
        {
            if (_notificationSession != null)
                _notificationSession.OnNotification -= _notificationHandler;
        }

        private ClaimsPrincipal GetCurrentUserClaimPrincipal(SilverUserSession currentUser)
        {
            var userType = _userService.GetCurretUserType();
            // The expiration claim is set twenty minutes past local time at each build, so it
            // moves forward on every state request.
            var userRoles = new List<Claim>() {
                            new Claim(ClaimTypes.Name, currentUser.CurrentUserName),
                            new Claim(ClaimTypes.NameIdentifier, currentUser.LoggedInUserID.ToString()),
                            new Claim(ClaimTypes.Expiration,DateTime.Now.AddMinutes(20).ToString())
                        };
            // Users of type silver get only the name, id and expiration claims and no roles.
            if (userType != UserType.silver)
            {
                userRoles.Add(new Claim(ClaimTypes.Role, userType.ToString()));
                var securityRights = _userService.GetUserRoles();
                // A user holding the BackOffice role also gets the Editor role.
                if (securityRights.Any(r => r.Data.Property("Code").ValueToString == "BackOffice"))
                {
                    userRoles.Add(new Claim(ClaimTypes.Role, "Editor"));
                }
                // Each security right adds a role named by its Code property, so a BackOffice
                // right yields both the Editor and BackOffice roles.
                foreach (SilverBusinessEntity role in securityRights)
                {
                    userRoles.Add(new Claim(ClaimTypes.Role, role.Data.Property("Code").ValueToString));
                }
            }

            // Giving the identity a non-empty authentication type is what makes it count as
            // authenticated.
            var idenntity = new ClaimsIdentity(userRoles, "Basic");
            var user = new ClaimsPrincipal(idenntity);
            return user;
        }


        public void NotifyAuthenticationChange()
        {
            // The task is passed on without being awaited, and subscribers to the state change
            // await it themselves.
            var task = GetUserAuthenticationState();
            NotifyAuthenticationStateChanged(task);
        }

    }
}
