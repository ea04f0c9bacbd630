/*
 * Reads and writes the "returnurl" query parameter that sends a user back after navigating away.
 * GetReturnParameter builds it from the current address, and Return later reads it through
 * GetReturnUrl, which accepts only addresses under the app's base URI, then navigates there or to
 * a fallback. Each lookup builds a fresh case-insensitive dictionary from the current URI.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Extensions.Primitives;

namespace Silver.Blazor.BlazorExtensions;

public static class NavigationManagerExtensions
{
    public static void Return(this NavigationManager navManager, string fallBackUrl = null)
    {
        var returnUrl = navManager.GetReturnUrl();
        // With neither a local return URL nor a fallback, no navigation happens.
        if (returnUrl != null)
            navManager.NavigateTo(returnUrl);
        else if (fallBackUrl != null)
            navManager.NavigateTo(fallBackUrl);
    }

    public static string GetReturnUrl(this NavigationManager navManager)
    {
        var result = navManager.TryGetQueryValue("returnurl");
        if (result != null && !IsLocalUrl(navManager, result))
            return null;
        return result;
    }

    private static bool IsLocalUrl(NavigationManager navManager, string url)
    {
        if (string.IsNullOrWhiteSpace(url))
            return false;
        if (!Uri.TryCreate(new Uri(navManager.BaseUri), url, out var resolved))
            return false;
        return resolved.AbsoluteUri.StartsWith(navManager.BaseUri, StringComparison.OrdinalIgnoreCase);
    }

    public static Dictionary<string, StringValues> GetQueryValues(this NavigationManager navManager)
    {
        var uri = new Uri(navManager.Uri).Query;
        var result = new Dictionary<string, StringValues>(StringComparer.OrdinalIgnoreCase);
        foreach (var (key, value) in QueryHelpers.ParseQuery(uri))
            result[key] = value;
        return result;
    }

    public static string TryGetQueryValue(this NavigationManager navManager, string parameterName)
    {
        var queryStrings = navManager.GetQueryValues();
        if (queryStrings.ContainsKey(parameterName))
            return queryStrings[parameterName];
        return null;
    }

    /// <summary>
    /// The current URI is escaped before it is appended, so its own query stays inside the value.
    /// </summary>
    public static string GetReturnParameter(this NavigationManager navManager)
    {
        return "returnurl=" + Uri.EscapeDataString(navManager.Uri);
    }
}
