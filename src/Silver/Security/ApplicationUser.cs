using Microsoft.AspNetCore.Identity;

namespace Silver.Security;

/// <summary>User type of ASP.NET Core Identity; Silver's own users are kept by IUserService.</summary>
public class ApplicationUser : IdentityUser
{
}
