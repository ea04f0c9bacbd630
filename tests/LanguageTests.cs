/*
 * Tests translations of a fresh sample copy as a signed-in Admin, through the LanguageManager
 * page, AppState.Translate and the language service behind both. SpeaksLanguage sets the user's
 * Language value, which Translate follows. Session notifications are collected in order into
 * notices, and Stored rereads translations.json so each check sees what was saved.
 */
using System.Reflection;
using Blazored.LocalStorage;
using Bunit;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using Silver.Blazor.Components.Pages;
using Silver.Blazor.ExtendedServices;
using Silver.BusinessEntities;
using Silver.Core;
using Silver.Services;

namespace Silver.Tests;

/// <summary>Translations of the sample solution (a temp copy), read and changed as a signed-in Admin.</summary>
[Collection(TestApp.Name)]
public class LanguageTests : IDisposable
{
    private readonly string folder = TestApp.LoadCopy();
    private readonly List<string> notices = new();
    private readonly SilverUserSession session;
    private readonly BunitContext context;

    public LanguageTests()
    {
        context = TestApp.Context(folder);
        // bUnit's fake authorization, so the manager runs as an Admin.
        context.AddAuthorization().SetAuthorized("admin").SetRoles("Admin");
        TestApp.SignIn(context).GetAwaiter().GetResult();
        session = context.Services.GetRequiredService<IUserService>().GetLoggedInUser();
        // Captured after sign-in, so the handler attaches to the signed-in user's session.
        session.OnNotification += (_, notification) => notices.Add(notification.Message);
    }

    public void Dispose()
    {
        context.Dispose();
        // Reloads the application from the main solutions path before the copy it used is deleted.
        Silver.Blazor.Startup.RestartSilverApplication(TestApp.SolutionsPath);
        Directory.Delete(folder, true);
    }

    private string StoredFile => Path.Combine(folder, "Sample", "translations.json");

    private List<SilverTranslation> Stored() => JsonConvert.DeserializeObject<List<SilverTranslation>>(File.ReadAllText(StoredFile));

    /// <summary>
    /// Single throws unless the session has exactly one Language entry.
    /// </summary>
    private void SpeaksLanguage(string code) =>
        session.CurrentUserControllerData.Single(p => p.Name == "Language").Value = code;

    [Fact]
    public void ManagerListsAddsEditsAndDeletesTranslationsInTheUsersLanguage()
    {
        SpeaksLanguage("de");
        var page = context.Render<LanguageManager>();
        // Nine sample rows, shown with German column headers.
        Assert.Equal(9, page.FindAll("tbody tr").Count);
        Assert.Contains("Begriff-Nr.", page.Find("thead").TextContent);

        page.Find(".actionToolbar button").Click();
        // Adding proposes term id 10 for the new row.
        Assert.Equal("10", page.Find("input[type=number]").GetAttribute("value"));
        page.FindAll("textarea")[0].Change("Cancel");
        page.FindAll("textarea")[1].Change("Abbrechen");
        page.Find("input[pattern]").Change("de");
        page.Find("form").Submit();

        var added = Stored().Single(t => t.TermID == 10);
        Assert.Equal(("Cancel", "Abbrechen", "de"), (added.SourceTerm, added.TranslatedTerm, added.LanguageCode));
        Assert.NotNull(added.Guid);
        Assert.Equal(10, page.FindAll("tbody tr").Count);

        // Double-clicking the first row edits term 1; the count staying at 10 shows that the save
        // replaced it.
        page.FindAll("tbody tr")[0].DoubleClick();
        page.FindAll("textarea")[1].Change("Neu");
        page.Find("form").Submit();
        Assert.Equal("Neu", Stored().Single(t => t.TermID == 1).TranslatedTerm);
        Assert.Equal(10, Stored().Count);

        // Deletes the row of the language-code term, then confirms in the dialog footer.
        page.FindAll("tbody tr").Single(row => row.TextContent.Contains("Sprachcode")).QuerySelector("button").Click();
        page.Find(".e-footer-content button").Click();
        Assert.DoesNotContain(Stored(), t => t.SourceTerm == "Language Code");
        Assert.Equal(9, page.FindAll("tbody tr").Count);
        // One notice for each save and one for the delete, in that order.
        Assert.Equal(["Translation Update/Add was successful", "Translation Update/Add was successful", "Translation was deleted"], notices);
    }

    /// <summary>
    /// The cases cover a German label when one exists, and the source term when it does not or when
    /// the language is empty. They also cover a custom English label for Logout, and a [1] prefix
    /// in debug mode on known terms only.
    /// </summary>
    [Theory]
    [InlineData("de", false, "Add", "Hinzufügen")]
    [InlineData("de", false, "Delete", "Delete")]
    [InlineData("", false, "Add", "Add")]
    [InlineData("en", false, "Logout", "Sign out")]
    [InlineData("de", true, "Add", "[1] Hinzufügen")]
    [InlineData("en", true, "Add", "[1] Add")]
    [InlineData("de", true, "Not a term", "Not a term")]
    public void TranslateUsesTheCustomLabelOfTheUsersLanguage(string language, bool debug, string term, string shown)
    {
        SpeaksLanguage(language);
        var appState = context.Services.GetRequiredService<IAppState>();
        appState.DebugLanguage = debug;

        Assert.Equal(shown, appState.Translate(term));
    }

    [Fact]
    public void ServiceReplacesByGuidReportsAnUnknownDeleteAndTranslateSeesTheChange()
    {
        SpeaksLanguage("de");
        var translations = context.Services.GetRequiredService<ILanguageService>().Translation;
        var appState = context.Services.GetRequiredService<IAppState>();
        Assert.Equal("Suchen", appState.Translate("Search"));

        // Deleting an unknown guid adds one error and leaves the nine stored translations
        // unchanged.
        translations.Deletetranslation("no-such-guid");
        Assert.Single(translations.Errors);
        Assert.Equal(9, Stored().Count);

        var search = translations.GetAllTranslations().Single(t => t.SourceTerm == "Search");
        search.TranslatedTerm = "Finden";
        // Upsert matches on the guid, so the count stays at 9 and Translate returns the new text
        // at once.
        translations.UpsertTranslation(search);
        Assert.Empty(translations.Errors);
        Assert.Equal(9, Stored().Count);
        Assert.Equal("Finden", appState.Translate("Search"));

        translations.Deletetranslation(search.Guid);
        Assert.Empty(translations.Errors);
        // With the translation gone, Translate falls back to the source term.
        Assert.Equal("Search", appState.Translate("Search"));
    }

}
