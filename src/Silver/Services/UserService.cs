using System.Collections.Concurrent;
using Microsoft.AspNetCore.Components;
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
/// UserType, Roles: role Codes separated by commas, Email); sessions and password reset links are kept in memory.
/// </summary>
public class UserService(IServiceProvider services) : IUserService
{
    private static readonly ConcurrentDictionary<string, SilverUserSession> Sessions = new();
    private static readonly ConcurrentDictionary<string, PartnerSession> PartnerSessions = new();
    private static readonly PasswordHasher<SilverUserSession> Hasher = new();
    private static readonly ConcurrentDictionary<string, ResetLink> ResetLinks = new();
    private const string InvalidResetLink = "The link you used is invalid.";
    private string _resetLink;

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
        var (solution, controller, record) = FindUser(model.UserName);
        string hash = Convert.ToString(record?.GetValueOrDefault("Password"));
        if (!string.IsNullOrEmpty(hash) && Hasher.VerifyHashedPassword(null, hash, model.Password ?? "") != PasswordVerificationResult.Failed)
        {
            await SignIn(solution, controller, record);
            RefreshRequested?.Invoke();
            return;
        }
        Errors.Add(new Error("Wrong user name or password."));
    }

    /// <summary>The outside market service (IMarketService) decides who is a partner; its refusal is the error shown.</summary>
    public async Task LoginAsPartner(LoginViewModel model, string remoteIp)
    {
        Errors.Clear();
        try
        {
            await services.GetRequiredService<IMarketService>().AuthorizeAsync(model);
            _partnerSession = new PartnerSession { CurrentPartner = model.UserName?.Trim() };
        }
        catch (Exception e)
        {
            Errors.Add(new Error(e.Message));
        }
    }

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

    /// <summary>True when the token belongs to a user's or a partner's session, which then becomes this circuit's.</summary>
    public bool ValidateCurrentToken(string token)
    {
        if (token != null && PartnerSessions.TryGetValue(token, out PartnerSession partner))
        {
            _partnerSession = partner;
            return true;
        }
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

    /// <summary>Signs in, without a password, the user whose record key is userId (in the first solution that has one): the background worker acts as an action's owner.</summary>
    public async Task<SilverUserSession> AuthenticateUserBySilverUserId(string userId)
    {
        foreach (var solution in SilverApplication.Instance?.Solutions ?? [])
        {
            var controller = UserController(solution);
            var record = controller == null ? null : RecordStore.Read(solution, controller.MainBusinessEntity.Data.Configuration.Name).FirstOrDefault(r => Key(controller, r) == userId);
            if (record != null)
            {
                await SignIn(solution, controller, record);
                break;
            }
        }
        return _loggedInUser;
    }

    private async Task SignIn(SilverSolution solution, SilverBusinessController controller, Dictionary<string, object> record)
    {
        string key = Key(controller, record);
        _loggedInUser = new SilverUserSession { CurrentUser = key, LoggedInUserID = key, CurrentUserName = Convert.ToString(record["UserName"]), CurrentSolution = solution.Configuration.Name };
        _loggedInUser.CurrentUserControllerData = (await GetUserControllerEntity())?.Data.Properties;
    }

    /// <summary>Mails the user (found by user name as Login finds him) a link to /resetpassword that works once within 24 hours.</summary>
    public async Task<SilverActionResult> RequestResetPassword(string userName, string remoteIp)
    {
        var (solution, controller, record) = FindUser(userName);
        string email = Convert.ToString(record?.GetValueOrDefault("Email"));
        if (string.IsNullOrEmpty(email))
            return Failed("There is no user with an e-mail address by this name.");
        string guid = Guid.NewGuid().ToString("N");
        ResetLinks[guid] = new ResetLink(solution.Configuration.Name, Key(controller, record), DateTime.UtcNow);
        string link = services.GetRequiredService<NavigationManager>().ToAbsoluteUri($"resetpassword?UserId={Uri.EscapeDataString(ResetLinks[guid].UserId)}&Guid={guid}").AbsoluteUri;
        await services.GetRequiredService<IEmailService>().SendAsync(email, "Reset your password",
            $"To choose a new password, open this link within 24 hours (it works once):\r\n{link}\r\n");
        Errors.Clear();
        return new SilverActionResult { Result = SilverActionResult.SilverActionsResults.Success, MainMessage = "A link to reset your password has been sent to your e-mail address." };
    }

    /// <summary>True when the link was given to this user, is unused and under 24 hours old; this circuit may then reset the password.</summary>
    public bool ValidateResetPasswordLink(string userId, string token, string arg3, string arg4)
    {
        bool valid = token != null && ResetLinks.TryGetValue(token, out ResetLink link) && link.UserId == userId && link.Created > DateTime.UtcNow.AddHours(-24);
        _resetLink = valid ? token : null;
        return valid;
    }

    /// <summary>Stores the new password's hash in the user record of the link this circuit validated, which is then used up.</summary>
    public Task<SilverActionResult> ResetPassword(string userId, string newPassword)
    {
        if (!ValidateResetPasswordLink(userId, _resetLink, "", "") || !ResetLinks.TryRemove(_resetLink, out ResetLink link))
            return Task.FromResult(Failed(InvalidResetLink));
        var solution = SilverApplication.Instance.GetCurrentSolution(link.Solution);
        var controller = UserController(solution);
        bool changed = RecordStore.Change(solution, controller.MainBusinessEntity.Data.Configuration.Name, records =>
        {
            var record = records.FirstOrDefault(r => Key(controller, r) == userId);
            if (record != null) record["Password"] = Hasher.HashPassword(null, newPassword);
            return record != null;
        });
        if (!changed) return Task.FromResult(Failed(InvalidResetLink));
        Errors.Clear();
        return Task.FromResult(new SilverActionResult { Result = SilverActionResult.SilverActionsResults.Success });
    }

    /// <summary>Shows the notification to the logged-in user (through SilverUserSession.OnNotification).</summary>
    public void SetNotification(Notification notification) => _loggedInUser?.Notify(notification);

    /// <summary>Ends the user or partner session behind the token (sign-out).</summary>
    public static void EndSession(string token)
    {
        if (token == null) return;
        Sessions.TryRemove(token, out _);
        PartnerSessions.TryRemove(token, out _);
    }

    private record ResetLink(string Solution, string UserId, DateTime Created);

    /// <summary>The first user record, in the solutions' order, with that user name (case-insensitive, trimmed).</summary>
    private static (SilverSolution, SilverBusinessController, Dictionary<string, object>) FindUser(string userName)
    {
        foreach (var solution in SilverApplication.Instance?.Solutions ?? [])
        {
            var controller = UserController(solution);
            var record = controller == null ? null : RecordStore.Read(solution, controller.MainBusinessEntity.Data.Configuration.Name)
                .FirstOrDefault(r => string.Equals(Convert.ToString(r.GetValueOrDefault("UserName")), userName?.Trim(), StringComparison.OrdinalIgnoreCase));
            if (record != null) return (solution, controller, record);
        }
        return default;
    }

    private static string Key(SilverBusinessController controller, Dictionary<string, object> record) =>
        Convert.ToString(record.GetValueOrDefault(controller.MainBusinessEntity.Data.KeyProperty?.Name ?? ""), System.Globalization.CultureInfo.InvariantCulture);

    private static SilverBusinessController UserController(SilverSolution solution) =>
        solution.Controllers.FirstOrDefault(c => string.Equals(c.Configuration?.Name, solution.Configuration.SolutionUserManagement.UserController, StringComparison.OrdinalIgnoreCase));

    private string UserValue(string property) =>
        _loggedInUser?.CurrentUserControllerData?.FirstOrDefault(p => p.Name == property)?.ValueToString;

    private static string NewToken() => Convert.ToHexString(System.Security.Cryptography.RandomNumberGenerator.GetBytes(32));

    private SilverActionResult Failed(string message)
    {
        Errors.Clear();
        Errors.Add(new Error(message));
        return new SilverActionResult { Result = SilverActionResult.SilverActionsResults.error, Errors = [.. Errors] };
    }
}
