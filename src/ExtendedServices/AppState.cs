using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using Silver.Models.Addons;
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
