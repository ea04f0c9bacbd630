using System.Net;
using Microsoft.AspNetCore.Http;
using Silver.Application;

namespace Silver.Api.Security;

/// <summary>The session cookies the Login component writes (through silver.js), and their removal.</summary>
public static class SessionCookies
{
    public const string UserToken = "SilverToken", PartnerToken = "SilverPartnerToken", StayLogin = "stay-login", LoginModel = "loginModel", PartnerSuffix = "partner";

    /// <summary>Expires the user's (or the partner's) token, stay-logged-in and saved-login cookies, host-only and shared-domain.</summary>
    public static void Clear(HttpContext context, bool partner)
    {
        var names = partner
            ? [PartnerToken, StayLogin + PartnerSuffix, LoginModel + PartnerSuffix]
            : new[] { UserToken, StayLogin, LoginModel }
                .Concat(SilverApplication.Instance?.Solutions.Select(s => s.Configuration.Name + "Token") ?? []).ToList();
        var shared = SharedDomain(context.Request.Host.Host);
        foreach (var name in names)
        {
            context.Response.Cookies.Delete(name, new CookieOptions { Path = "/" });
            if (shared != null) context.Response.Cookies.Delete(name, new CookieOptions { Path = "/", Domain = shared });
        }
    }

    /// <summary>The domain a shared cookie is set on: the host without its first label (a.b.c → b.c), a two-label host itself, none for IPs and single names.</summary>
    public static string SharedDomain(string host)
    {
        if (string.IsNullOrEmpty(host) || IPAddress.TryParse(host, out _)) return null;
        var labels = host.Split('.');
        return labels.Length < 2 ? null : labels.Length == 2 ? host : string.Join('.', labels[1..]);
    }
}
