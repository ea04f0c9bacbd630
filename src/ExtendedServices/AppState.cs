using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using Silver.Core;
using Silver.Models.Addons;
using Silver.Services;
using System.Collections.Generic;

namespace Silver.Blazor.ExtendedServices;

public enum FormViewMode
{
    Table,
    CompactTable,
    Form
}

/// <summary>
/// Holds per-user settings; LoadAsync reads them for one user and SaveAsync stores them.
/// </summary>
public interface IAppState
{
    bool DebugLanguage { get; set; }
    string MarketToken { get; set; }
    string UserId { get; set; }
    List<NotificationModel> Notifications { get; set; }
    bool AllowCrossAuthentication { get; init; }
    FormViewMode FormView { get; set; }

    Task LoadAsync(string userId);
    Task SaveAsync();

    /// <summary>
    /// Subscribers must unsubscribe when disposed, or the state keeps them alive.
    /// </summary>
    event Action OnChange, OnSidebarClose, OnSideBarOpen;
    event Action<string> OnThemeChange;

    void NotifySidebarClosed();
    void NotifyThemeChanged(string theme);
    void NotifySideBarOpened();

    Task SetCompactView(FormViewMode view);
    Task SetDebugLanguageState(bool debugLanguage);
    string Translate(string englishTerm);
}

/// <summary>
/// The per-circuit state: kept in the browser's local storage under the user's id.
/// </summary>
public class AppState : IAppState
{
    private readonly ILocalStorageService localStorage;
    private readonly IUserService userService;
    private readonly ILanguageService languageService;

    public AppState(ILocalStorageService localStorage, IUserService userService, ILanguageService languageService)
    {
        this.localStorage = localStorage;
        this.userService = userService;
        this.languageService = languageService;
    }

    public bool DebugLanguage { get; set; }
    public string MarketToken { get; set; }
    public string UserId { get; set; }
    public List<NotificationModel> Notifications { get; set; } = new();
    public bool AllowCrossAuthentication { get; init; }
    public FormViewMode FormView { get; set; } = FormViewMode.Form;

    public event Action OnChange, OnSidebarClose, OnSideBarOpen;
    public event Action<string> OnThemeChange;

    private string StorageKey => "AppState:" + UserId;

    public async Task LoadAsync(string userId)
    {
        if (userId == UserId) return;
        UserId = userId;
        try
        {
            DebugLanguage = await localStorage.GetItemAsync<bool>(StorageKey + ":DebugLanguage");
            FormView = await localStorage.ContainKeyAsync(StorageKey + ":FormView") ? await localStorage.GetItemAsync<FormViewMode>(StorageKey + ":FormView") : FormViewMode.Form;
        }
        catch (InvalidOperationException)
        {
            // No browser yet (prerendering): the defaults stand until the next load.
            UserId = null;
        }
    }

    public async Task SaveAsync()
    {
        await localStorage.SetItemAsync(StorageKey + ":DebugLanguage", DebugLanguage);
        await localStorage.SetItemAsync(StorageKey + ":FormView", FormView);
    }

    public void NotifySidebarClosed() => OnSidebarClose?.Invoke();
    public void NotifyThemeChanged(string theme) => OnThemeChange?.Invoke(theme);
    public void NotifySideBarOpened() => OnSideBarOpen?.Invoke();

    public async Task SetCompactView(FormViewMode view)
    {
        FormView = view;
        OnChange?.Invoke();
        await SaveAsync();
    }

    public async Task SetDebugLanguageState(bool debugLanguage)
    {
        DebugLanguage = debugLanguage;
        await SaveAsync();
    }

    /// <summary>The signed-in user's language: the Language property of the user record, "en" when it is empty.</summary>
    private string Language =>
        userService.GetLoggedInUser()?.CurrentUserControllerData?.FirstOrDefault(p => p.Name == "Language")?.ValueToString is { Length: > 0 } code ? code : "en";

    /// <summary>
    /// The custom label of the term in the user's language, else the term itself. With DebugLanguage on, a term that has a
    /// translation row (in the user's language, else in any) is prefixed with its term id, e.g. "[3] Hinzufügen".
    /// </summary>
    public string Translate(string englishTerm)
    {
        string language = Language;
        SilverTranslation row = languageService.Translation.Find(englishTerm, language, DebugLanguage);
        string text = string.Equals(row?.LanguageCode, language, StringComparison.OrdinalIgnoreCase)
            && !string.IsNullOrEmpty(row.TranslatedTerm) ? row.TranslatedTerm : englishTerm;
        return DebugLanguage && row != null ? $"[{row.TermID}] {text}" : text;
    }
}
