/*
 * Stores user preferences in a browser cookie set on the current HTTP response. The preferences
 * are serialized to JSON, then base64-encoded over UTF-8 bytes. The cookie is HttpOnly and Secure
 * and expires seven days from now. User ids are base64-encoded the same way.
 */
namespace Silver.Blazor.ExtendedServices
{
    using System.Security.Claims;
    using System.Text;
    using Microsoft.AspNetCore.Components.Authorization;
    using Microsoft.AspNetCore.Http;
    using Newtonsoft.Json;
    using Silver.Blazor.Models;

    public class SilverCookieService(IHttpContextAccessor httpContextAccessor) : ISilverCookieService
    {
        private readonly IHttpContextAccessor _httpContextAccessor = httpContextAccessor;
        public void SetUserPreferencesToCookie(AuthenticationState authState, string cookieName, UserPreferences userPreferences)
        {
            string preferencesString = JsonConvert.SerializeObject(userPreferences);
            string Id = GetUserId(authState);
            string encodedPreferences = Convert.ToBase64String(Encoding.UTF8.GetBytes(preferencesString));
            // Outside an active request, HttpContext is null and no cookie is written.
            HttpResponse? response = _httpContextAccessor.HttpContext?.Response;
            if (response is not null)
            {
                response.Cookies.Append(cookieName, encodedPreferences, new CookieOptions
                {
                    HttpOnly = true, // Ensures the cookie is not accessible via JavaScript
                    Secure = true,   // Ensures the cookie is sent over HTTPS
                    Expires = DateTimeOffset.UtcNow.AddDays(7) // Cookie expiry
                });
            }
        }

        public string GetUserId(AuthenticationState authState)
        {
            string encodedId = "";
            // An unauthenticated or missing user yields an empty string rather than an encoded id.
            if (authState.User?.Identity?.IsAuthenticated == true)
            {
                // Get the user ID using the appropriate claim type
                var userId = authState.User.FindFirst(ClaimTypes.NameIdentifier)?.Value;
                encodedId = EncodedId(userId);
            }

            return encodedId;
        }

        /// <summary>
        /// The id's UTF-8 bytes are base64-encoded, so "42" becomes "NDI=".
        /// </summary>
        private string EncodedId(string id)
        {
            var encodedid = Encoding.UTF8.GetBytes(id.ToString());
            return Convert.ToBase64String(encodedid);
        }

        /// <summary>
        /// This reverses EncodedId, turning "NDI=" back into "42", and Convert.FromBase64String
        /// throws FormatException on malformed input.
        /// </summary>
        private string DecodeId(string encodedId)
        {
            var encodedidbytes = Convert.FromBase64String(encodedId);
            return Encoding.UTF8.GetString(encodedidbytes);
        }
    }
}
