namespace Silver.Blazor.ExtendedServices;

using Microsoft.AspNetCore.Components;
using Silver.Models.ViewModels;

/// <summary>
///   <para> JavaScript Handler.</para>
/// </summary>
public partial interface ISilverJsHandler
{
    /// <summary>
    /// Alert the specified MSG.
    /// </summary>
    /// <param name="msg">The MSG.</param>
    Task Alert(string msg);

    /// <summary>
    /// Confirms the specified message.
    /// </summary>
    /// <param name="message">The message.</param>
    ValueTask<bool> Confirm(string message);

    /// <summary>
    /// Determines whether this instance is small screen.
    /// </summary>
    ValueTask<bool> IsSmallScreen();

    /// <summary>
    /// Downloads the file from byte array.
    /// </summary>
    /// <param name="fileName">Name of the file.</param>
    /// <param name="content">The content.</param>
    ValueTask<bool> DownloadFileFromByteArray(string fileName, byte[] content);

    /// <summary>
    /// Logs the specified MSG.
    /// </summary>
    /// <param name="msg">The MSG.</param>
    Task Log(string msg);

    /// <summary>
    /// Navigates to.
    /// </summary>
    /// <param name="url">The URL.</param>
    /// <param name="target">The target.</param>
    Task NavigateTo(string url, string target = "_self");

    /// <summary>
    /// Sets the cookie.
    /// </summary>
    /// <param name="name">The name.</param>
    /// <param name="value">The value.</param>
    /// <param name="sharedDomain">if set to <c>true</c> [shared domain].</param>
    Task SetCookie<T>(string name, T value, bool sharedDomain);

    /// <summary>
    /// Gets the cookie.
    /// </summary>
    /// <param name="name">The name.</param>
    ValueTask<string?> GetCookie(string name);

    /// <summary>
    /// Deletes the cookie.
    /// </summary>
    /// <param name="name">The name.</param>
    Task DeleteCookie(string name);

    /// <summary>
    /// Has the cookie.
    /// </summary>
    /// <param name="name">The name.</param>
    ValueTask<bool> HasCookie(string name);

    /// <summary>
    /// Changes the browser address through script; pushToHistory decides whether a new history
    /// entry is added.
    /// </summary>
    Task UpdateUrl(string newUrl, bool pushToHistory);

    /// <summary>
    /// Copies to clipboard.
    /// </summary>
    /// <param name="value">The value.</param>
    ValueTask<bool> CopyToClipboard(string value);

    /// <summary>
    /// Gets the scroll top.
    /// </summary>
    /// <param name="value">The value.</param>
    ValueTask<int> GetScrollTop(string value);

    /// <summary>
    /// Sets the scroll top.
    /// </summary>
    /// <param name="id">The HTML element identifier.</param>
    /// <param name="scrollTopValue">The value.</param>
    Task SetScrollTop(string id, int scrollTopValue);

    /// <summary>
    /// The value is stored as JSON encrypted with a key derived from the cookie name. Read it back
    /// with GetEncryptedCookie&lt;T&gt; using the same name.
    /// </summary>
    Task SetEncryptedCookie<T>(string name, T value, bool shareddomain);

    /// <summary>
    /// Returns default when the cookie is absent or cannot be decrypted or deserialized.
    /// </summary>
    ValueTask<T?> GetEncryptedCookie<T>(string name);

    Task ScrollIntoView(string id);

    Task SetFocus(string elementID);

    /// <summary>
    /// Returns null when the browser call fails.
    /// </summary>
    ValueTask<BrowserLocation?> GetLocation();

    /// <summary>
    /// Asks the browser whether it prefers a dark colour scheme.
    /// </summary>
    ValueTask<bool> IsDarkMode();
}
