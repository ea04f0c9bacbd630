using System.Collections.Concurrent;
using Microsoft.AspNetCore.Identity;
using Microsoft.Extensions.DependencyInjection;
using Silver.Application;
using Silver.BusinessControllers;
using Silver.BusinessEntities;
using Silver.Core;
using Silver.Models.ViewModels;

namespace Silver.Services;

/// <summary>The per-circuit session holder: login, session tokens, password reset and user notifications.</summary>
public interface IUserService
{
    Errors Errors { get; }
    SilverUserSession _loggedInUser { get; }
    PartnerSession _partnerSession { get; }
    bool PartnerSessionExists { get; }
    event Action RefreshRequested;
    SilverUserSession GetLoggedInUser(string token = null);
    PartnerSession GetLoggedInPartner(string token = null);
    Task Login(LoginViewModel model, string scheme, string remoteIp);
    Task LoginAsPartner(LoginViewModel model, string remoteIp);
    string GenerateToken();
    string GenerateToken(string partnerId, bool isPartner);
    bool ValidateCurrentToken(string token);
    UserType GetCurretUserType();
    List<SilverBusinessEntity> GetUserRoles();
    Task<SilverBusinessEntity> GetUserControllerEntity();
    Task<SilverUserSession> AuthenticateUserBySilverUserId(string userId);
    Task<SilverActionResult> RequestResetPassword(string userName, string remoteIp);
    bool ValidateResetPasswordLink(string userId, string token, string arg3, string arg4);
    Task<SilverActionResult> ResetPassword(string userId, string newPassword);
    void SetNotification(Notification notification);
}

/// <summary>
/// Users are records of the solution's user controller (properties UserName, Password hashed with PasswordHasher,
/// UserType, Roles: role Codes separated by commas); sessions are kept behind tokens in memory.
/// </summary>
public class UserService(IServiceProvider services) : IUserService
{
    private static readonly ConcurrentDictionary<string, SilverUserSession> Sessions = new();
    private static readonly ConcurrentDictionary<string, PartnerSession> PartnerSessions = new();
    private static readonly PasswordHasher<SilverUserSession> Hasher = new();

    public Errors Errors { get; } = new();
    public SilverUserSession _loggedInUser { get; private set; }
    public PartnerSession _partnerSession { get; private set; }
    public bool PartnerSessionExists => _partnerSession != null;
    public event Action RefreshRequested;

    public SilverUserSession GetLoggedInUser(string token = null)
    {
        if (token != null)
            ValidateCurrentToken(token);
        return _loggedInUser;
    }

    public PartnerSession GetLoggedInPartner(string token = null)
    {
        if (token != null && PartnerSessions.TryGetValue(token, out PartnerSession partner))
            _partnerSession = partner;
        return _partnerSession;
    }

    /// <summary>Signs in the first user of any solution with that user name (case-insensitive) whose password hash matches.</summary>
    public async Task Login(LoginViewModel model, string scheme, string remoteIp)
    {
        Errors.Clear();
        foreach (var solution in SilverApplication.Instance?.Solutions ?? [])
        {
            var controller = UserController(solution);
            if (controller == null) continue;
            var record = RecordStore.Read(solution, controller.MainBusinessEntity.Data.Configuration.Name)
                .FirstOrDefault(r => string.Equals(Convert.ToString(r.GetValueOrDefault("UserName")), model.UserName?.Trim(), StringComparison.OrdinalIgnoreCase));
            if (record == null) continue;
            string hash = Convert.ToString(record.GetValueOrDefault("Password"));
            if (string.IsNullOrEmpty(hash) || Hasher.VerifyHashedPassword(null, hash, model.Password ?? "") == PasswordVerificationResult.Failed) break;
            string key = Convert.ToString(record.GetValueOrDefault(controller.MainBusinessEntity.Data.KeyProperty?.Name ?? ""), System.Globalization.CultureInfo.InvariantCulture);
            _loggedInUser = new SilverUserSession { CurrentUser = key, LoggedInUserID = key, CurrentUserName = Convert.ToString(record["UserName"]), CurrentSolution = solution.Configuration.Name };
            _loggedInUser.CurrentUserControllerData = (await GetUserControllerEntity())?.Data.Properties;
            RefreshRequested?.Invoke();
            return;
        }
        Errors.Add(new Error("Wrong user name or password."));
    }

    public Task LoginAsPartner(LoginViewModel model, string remoteIp) => Fail("Partners cannot log in yet.");

    /// <summary>A new token for the logged-in user's session.</summary>
    public string GenerateToken()
    {
        string token = NewToken();
        Sessions[token] = _loggedInUser ?? throw new InvalidOperationException("No user is logged in.");
        return token;
    }

    public string GenerateToken(string partnerId, bool isPartner)
    {
        string token = NewToken();
        PartnerSessions[token] = _partnerSession ?? throw new InvalidOperationException("No partner is logged in.");
        return token;
    }

    /// <summary>True when the token belongs to a session, which then becomes this circuit's.</summary>
    public bool ValidateCurrentToken(string token)
    {
        if (token == null || !Sessions.TryGetValue(token, out SilverUserSession session))
            return false;
        _loggedInUser = session;
        return true;
    }

    /// <summary>The user record's UserType (Internal or External); Internal when it has none.</summary>
    public UserType GetCurretUserType() =>
        _loggedInUser == null ? UserType.Anonymous
        : Enum.TryParse(UserValue("UserType"), true, out UserType type) ? type : UserType.Internal;

    /// <summary>The records of the solution's role controller whose Code is one of the user's Roles.</summary>
    public List<SilverBusinessEntity> GetUserRoles()
    {
        string roleController = services.GetRequiredService<ISolutionService>().GetCurrentSolution()?.Configuration.SolutionUserManagement.RoleController;
        var codes = UserValue("Roles")?.Split(',', StringSplitOptions.TrimEntries | StringSplitOptions.RemoveEmptyEntries) ?? [];
        if (roleController == null || codes.Length == 0) return [];
        var roles = services.GetRequiredService<IControllerService>().GetSbelAsync(roleController, take: int.MaxValue).GetAwaiter().GetResult();
        return roles.Where(role => codes.Contains(role.Data.Property("Code")?.ValueToString, StringComparer.OrdinalIgnoreCase)).ToList();
    }

    public Task<SilverBusinessEntity> GetUserControllerEntity() => services.GetRequiredService<IControllerService>().GetUserSbeAsync();
    public Task<SilverUserSession> AuthenticateUserBySilverUserId(string userId) => Task.FromResult(_loggedInUser);

    public Task<SilverActionResult> RequestResetPassword(string userName, string remoteIp) => Task.FromResult(Failed("Passwords cannot be reset yet."));
    public bool ValidateResetPasswordLink(string userId, string token, string arg3, string arg4) => false;
    public Task<SilverActionResult> ResetPassword(string userId, string newPassword) => Task.FromResult(Failed("Passwords cannot be reset yet."));

    /// <summary>Shows the notification to the logged-in user (through SilverUserSession.OnNotification).</summary>
    public void SetNotification(Notification notification) => _loggedInUser?.Notify(notification);

    /// <summary>Ends the user or partner session behind the token (sign-out).</summary>
    public static void EndSession(string token)
    {
        if (token == null) return;
        Sessions.TryRemove(token, out _);
        PartnerSessions.TryRemove(token, out _);
    }

    private static SilverBusinessController UserController(SilverSolution solution) =>
        solution.Controllers.FirstOrDefault(c => string.Equals(c.Configuration?.Name, solution.Configuration.SolutionUserManagement.UserController, StringComparison.OrdinalIgnoreCase));

    private string UserValue(string property) =>
        _loggedInUser?.CurrentUserControllerData?.FirstOrDefault(p => p.Name == property)?.ValueToString;

    private static string NewToken() => Convert.ToHexString(System.Security.Cryptography.RandomNumberGenerator.GetBytes(32));

    private Task Fail(string message)
    {
        Errors.Clear();
        Errors.Add(new Error(message));
        return Task.CompletedTask;
    }

    private SilverActionResult Failed(string message)
    {
        Fail(message);
        return new SilverActionResult { Result = SilverActionResult.SilverActionsResults.error, Errors = [.. Errors] };
    }
}
