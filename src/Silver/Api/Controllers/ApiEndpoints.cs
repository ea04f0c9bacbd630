using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using Silver.Api.Security;
using Silver.Services.TempFile;

namespace Silver.Api.Controllers;

/// <summary>The HTTP endpoints the UI posts to, links to or loads (TypedResults: here "Results" names Silver.Api.Results).</summary>
public static class ApiEndpoints
{
    public static void Map(IEndpointRouteBuilder endpoints)
    {
        endpoints.MapPost("/api/User/Logout", (HttpContext context) => Logout(context, false));
        endpoints.MapPost("/api/User/LogoutPartner", (HttpContext context) => Logout(context, true));
        endpoints.MapGet("/api/OAuth/ExternalLogin", ExternalLogin);
        endpoints.MapGet("/api/files/{token}", (string token, ITempFileService files) =>
            files.Get(token) is { } file ? (IResult)TypedResults.File(file.Data, file.ContentType, file.FileName) : TypedResults.NotFound());
        FileServerEndpoints.Map(endpoints);
    }

    /// <summary>Ends the server session behind the token cookie, removes the cookies and sends the browser to the sign-in page.</summary>
    private static IResult Logout(HttpContext context, bool partner)
    {
        Silver.Services.UserService.EndSession(context.Request.Cookies[partner ? SessionCookies.PartnerToken : SessionCookies.UserToken]);
        SessionCookies.Clear(context, partner);
        return TypedResults.LocalRedirect("~/login");
    }

    /// <summary>Challenges the external scheme named "Provider:Solution"; only remote (OAuth) schemes are accepted.</summary>
    private static async Task<IResult> ExternalLogin(string provider, IAuthenticationSchemeProvider schemes)
    {
        var scheme = string.IsNullOrEmpty(provider) ? null : await schemes.GetSchemeAsync(provider);
        if (scheme == null || !typeof(IAuthenticationRequestHandler).IsAssignableFrom(scheme.HandlerType))
            return TypedResults.BadRequest("Unknown login provider.");
        return TypedResults.Challenge(new AuthenticationProperties { RedirectUri = "/login" }, [scheme.Name]);
    }
}
