using System.Collections.Concurrent;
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

/// <summary>Sessions are kept behind tokens in memory; user records (login, roles, reset) are not available yet.</summary>
public class UserService : IUserService
{
    private static readonly ConcurrentDictionary<string, SilverUserSession> Sessions = new();
    private static readonly ConcurrentDictionary<string, PartnerSession> PartnerSessions = new();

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

    public Task Login(LoginViewModel model, string scheme, string remoteIp) => Fail("Users cannot log in yet.");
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

    public UserType GetCurretUserType() => _loggedInUser == null ? UserType.Anonymous : UserType.silver;
    public List<SilverBusinessEntity> GetUserRoles() => [];
    public Task<SilverBusinessEntity> GetUserControllerEntity() => Task.FromResult<SilverBusinessEntity>(null);
    public Task<SilverUserSession> AuthenticateUserBySilverUserId(string userId) => Task.FromResult(_loggedInUser);

    public Task<SilverActionResult> RequestResetPassword(string userName, string remoteIp) => Task.FromResult(Failed("Passwords cannot be reset yet."));
    public bool ValidateResetPasswordLink(string userId, string token, string arg3, string arg4) => false;
    public Task<SilverActionResult> ResetPassword(string userId, string newPassword) => Task.FromResult(Failed("Passwords cannot be reset yet."));

    /// <summary>Shows the notification to the logged-in user (through SilverUserSession.OnNotification).</summary>
    public void SetNotification(Notification notification) => _loggedInUser?.Notify(notification);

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
