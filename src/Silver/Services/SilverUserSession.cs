using System.Security.Claims;
using Silver.BusinessEntities;
using Silver.Core;

namespace Silver.Services;

/// <summary>A logged-in user: who it is, its solution, claims and notifications.</summary>
public class SilverUserSession
{
    /// <summary>The user's key (its record id).</summary>
    public string CurrentUser { get; set; }
    public string CurrentUserName { get; set; }
    public string LoggedInUserID { get; set; }
    public string CurrentSolution { get; set; }
    public List<Claim> UserClaims { get; set; } = new();
    public List<BusinessEntityProperty> CurrentUserControllerData { get; set; }

    public event EventHandler<INotification> OnNotification;

    public void Notify(INotification notification) => OnNotification?.Invoke(this, notification);
}

/// <summary>A logged-in market partner.</summary>
public class PartnerSession
{
    public string CurrentPartner { get; set; }
}

/// <summary>The kind of user; its name is a role claim (Home shows Internal and External users their own start page).</summary>
public enum UserType
{
    Anonymous,
    silver,
    Internal,
    External
}
