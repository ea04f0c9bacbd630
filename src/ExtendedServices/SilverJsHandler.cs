using Microsoft.Extensions.Configuration;
using Microsoft.JSInterop;

namespace Silver.Blazor.ExtendedServices;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Newtonsoft.Json;
using Silver.Models.ViewModels;
using Silver.Security;
using SecurityUtils = Silver.Security.SecurityUtils;

public class SilverJsHandler : ISilverJsHandler
{
    private readonly IJSRuntime _jsRuntime;

    /// <summary>This server process's secret, which keys the encrypted cookies together with their names.</summary>
    private static readonly string CookieSecret = Convert.ToHexString(System.Security.Cryptography.RandomNumberGenerator.GetBytes(32));

    /// <summary>
    /// Initializes a new instance of the <see cref="SilverJsHandler" /> class.
    /// </summary>
    /// <param name="ijsRuntime">The ijs runtime.</param>
    /// <param name="configuration">The configuration.</param>
    public SilverJsHandler(IJSRuntime ijsRuntime, IConfiguration configuration)
    {
        _jsRuntime = ijsRuntime;
    }

    /// <summary>
    /// Alert the specified MSG.
    /// </summary>
    /// <param name="msg">The MSG.</param>
    public async Task Alert(string msg)
    {
        await _jsRuntime.InvokeVoidAsync("alert", msg);
    }

    /// <summary>
    /// Confirms the specified message.
    /// </summary>
    /// <param name="message">The message.</param>
    public ValueTask<bool> Confirm(string message)
    {
        return _jsRuntime.InvokeAsync<bool>("confirm", message);
    }

    /// <summary>
    /// Determines whether this instance is small screen.
    /// </summary>
    public async ValueTask<bool> IsSmallScreen()
    {
        return await _jsRuntime.InvokeAsync<bool>("isSmallScreen");
    }

    /// <summary>
    /// Downloads the file from byte array.
    /// </summary>
    /// <param name="fileName">Name of the file.</param>
    /// <param name="content">The content.</param>
    public async ValueTask<bool> DownloadFileFromByteArray(string fileName, byte[] content)
    {
        if (content is not null)
        {
            await _jsRuntime.InvokeAsync<bool>("downloadFromByteArray", new { content, fileName });
        }


        return true;
    }

    /// <summary>
    /// Logs the specified MSG.
    /// </summary>
    /// <param name="msg">The MSG.</param>
    public async Task Log(string msg)
    {
        await _jsRuntime.InvokeVoidAsync("console.log", msg);
    }

    /// <summary>
    /// Navigates to.
    /// </summary>
    /// <param name="url">The URL.</param>
    /// <param name="target">The target.</param>
    public async Task NavigateTo(string url, string target = "_self")
    {
        await _jsRuntime.InvokeVoidAsync("navigateTo", url, target);
    }

    public async Task SetEncryptedCookie<T>(string name, T value, bool shareddomain)
    {
        string serializedValue = JsonConvert.SerializeObject(value);
        IEncryptor encryptor = new Encryptor(GenerateKey(CookieSecret + name, 10));

        await SetCookie(name, encryptor.Encrypt(serializedValue), shareddomain);
    }

    public async ValueTask<T?> GetEncryptedCookie<T>(string name)
    {
        T? result = default;
        
        try
        {
            string? serializedValue = await GetCookie(name);
            if (serializedValue is not null)
            {
                IDecryptor decryptor = new Decryptor(GenerateKey(CookieSecret + name, 10));
                var deserializedString = decryptor.Decrypt(serializedValue);
                result = JsonConvert.DeserializeObject<T>(deserializedString);
            }
        }
        catch (Exception e)
        {
            Console.WriteLine(e.Message);
        }
        return result;
    }


    public async ValueTask<BrowserLocation?> GetLocation()
    {
        try
        {
            var location = _jsRuntime.InvokeAsync<BrowserLocation?>("getLocation");
            return await location;
        }
        catch (Exception e)
        {
            Console.WriteLine(e.Message);
        }

        return null;
    }

    /// <summary>
    /// Sets the cookie.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="name">The name.</param>
    /// <param name="value">The value.</param>
    /// <param name="sharedDomain">if set to <c>true</c> [shared domain].</param>
    public async Task SetCookie<T>(string name, T value, bool sharedDomain)
    {
        await _jsRuntime.InvokeVoidAsync("setCookie", name, value, sharedDomain);
    }

    /// <summary>
    /// Gets the cookie.
    /// </summary>
    /// <param name="name">The name.</param>
    public async ValueTask<string?> GetCookie(string name)
    {
        return await _jsRuntime.InvokeAsync<string>("getCookie", name);
    }

    /// <summary>
    /// Deletes the cookie.
    /// </summary>
    /// <param name="name">The name.</param>
    public async Task DeleteCookie(string name)
    {
        await _jsRuntime.InvokeVoidAsync("deleteCookie", name);
    }

    /// <summary>
    /// Has the cookie.
    /// </summary>
    /// <param name="name">The name.</param>
    public async ValueTask<bool> HasCookie(string name)
    {
        var result = await GetCookie(name);
        return result != null;
    }


    /// <summary>
    /// Updates the URL.
    /// </summary>
    /// <param name="newUrl">The new URL.</param>
    /// <param name="pushToHistory">if set to <c>true</c> [push to history].</param>
    public async Task UpdateUrl(string newUrl, bool pushToHistory)
    {
        await _jsRuntime.InvokeVoidAsync("replaceURL", newUrl, pushToHistory);
    }

    /// <summary>
    /// Generates the key.
    /// </summary>
    /// <param name="seed">The seed.</param>
    /// <param name="iterations">The iterations.</param>
    private string GenerateKey(string seed, int iterations)
    {
        var result = "";
        if (seed.Length > 0)
        {
            result = seed;
            for (var i = 0; i < iterations; i++) result = SecurityUtils.HashCode(result);
        }

        return result;
    }

    public async Task SetFocus(string elementID)
    {
        await _jsRuntime.InvokeVoidAsync("focusElement", elementID);
    }
    /// <summary>
    /// Copies to clipboard.
    /// </summary>
    /// <param name="value">The value.</param>
    public async ValueTask<bool> CopyToClipboard(string value)
    {
        return await _jsRuntime.InvokeAsync<bool>("copyToClipboard", value);
    }

    public async Task ScrollIntoView(string id)
    {
        await _jsRuntime.InvokeVoidAsync("scrollIntoView", id);
    }

    /// <summary>
    /// Gets the scroll top.
    /// </summary>
    /// <param name="value">The value.</param>
    public async ValueTask<int> GetScrollTop(string value)
    {
        try
        {
            return await _jsRuntime.InvokeAsync<int>("getScrollTop", value);
        }
        catch (Exception e)
        {
            Console.WriteLine(e.Message);
        }

        return 0;
    }

    /// <summary>
    /// Sets the scroll top.
    /// </summary>
    /// <param name="id">The identifier.</param>
    /// <param name="scrollTopValue">The value.</param>
    public async Task SetScrollTop(string id, int scrollTopValue)
    {
        await _jsRuntime.InvokeVoidAsync("setScrollTop", id, scrollTopValue);
    }

    /// <summary>
    /// Watches the knob rolling.
    /// </summary>
    /// <param name="id">The identifier.</param>
    public async Task WatchKnobRolling(string id)
    {
        await _jsRuntime.InvokeVoidAsync("watchKnobRolling", id);
    }

    public async ValueTask<bool> IsDarkMode()
    {
        return await _jsRuntime.InvokeAsync<bool>("isDarkMode");
    }
}
