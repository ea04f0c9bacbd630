using Silver.Models.ViewModels;

namespace Silver.Blazor.ExtendedServices;
/// <summary>
/// Wraps browser script calls; each call needs a live JS runtime, so none work during prerendering.
/// </summary>
public interface ISilverJsHandler
{
    public ValueTask<bool> DownloadFileFromByteArray(string fileName, byte[] content);
    public Task UpdateUrl(string newUrl, bool pushToHistory);
    public Task SetCookie<T>(string name, T value, bool sharedDomain);
    /// <summary>
    /// Encrypted cookies must be read back with GetEncryptedCookie of the same type.
    /// </summary>
    public Task SetEncryptedCookie<T>(string name, T value, bool sharedDomain);
    public ValueTask<string> GetCookie(string name);
    public ValueTask<bool> HasCookie(string name);
    public ValueTask<T> GetEncryptedCookie<T>(string name);
    public ValueTask<bool> Confirm(string message);
    public Task Alert(string msg);
    public Task Log(string msg);
    public ValueTask<bool> CopyToClipboard(string value);
    public Task SetFocus(string elementID);
    public Task DeleteCookie(string name);
    public Task ScrollIntoView(string id);
    /// <summary>
    /// The default target "_self" opens the URL in the current tab.
    /// </summary>
    public Task NavigateTo(string url, string target = "_self");
    public ValueTask<BrowserLocation> GetLocation();
    public ValueTask<int> GetScrollTop(string value);
    public Task SetScrollTop(string id, int scrollTopValue);
    public Task WatchKnobRolling(string id);
    public ValueTask<bool> IsSmallScreen();
    public ValueTask<bool> IsDarkMode();
}
