using System.Collections.Concurrent;
using Newtonsoft.Json;
using Silver.Application;
using Silver.Core;

namespace Silver.Services;

public interface ILanguageService
{
    TranslationManager Translation { get; }
}

public class LanguageService(ISolutionService solutionService) : ILanguageService
{
    public TranslationManager Translation { get; } = new(() => solutionService.GetCurrentSolution());
}

/// <summary>
/// The solution's translations, kept in translations.json of its folder. Every read and write holds that file's lock;
/// Errors tells how the last change went.
/// </summary>
public class TranslationManager(Func<SilverSolution> solution)
{
    private static readonly ConcurrentDictionary<string, object> Locks = new();
    private static readonly ConcurrentDictionary<string, (DateTime Written, List<SilverTranslation> Rows)> Cache = new();

    public Errors Errors { get; } = new();

    /// <summary>Null without a solution folder: then there are no translations.</summary>
    private string FilePath => solution()?.ConfigurationManager.Path is string folder ? Path.Combine(folder, "translations.json") : null;

    private static object Lock(string file) => Locks.GetOrAdd(file ?? "", _ => new object());

    /// <summary>Fresh copies of the stored translations (a form may edit them before they are saved).</summary>
    public List<SilverTranslation> GetAllTranslations()
    {
        string file = FilePath;
        lock (Lock(file))
            return Read(file);
    }

    /// <summary>
    /// The translation of a text into a language: the row with that source term and language code, else (when anyLanguage)
    /// the first row with that source term. Reads the file again only when it was written since the last look.
    /// </summary>
    public SilverTranslation Find(string sourceTerm, string languageCode, bool anyLanguage = false)
    {
        string file = FilePath;
        if (file == null)
            return null;
        DateTime written = File.GetLastWriteTimeUtc(file);
        if (!Cache.TryGetValue(file, out var cached) || cached.Written != written)
        {
            lock (Lock(file))
                cached = Cache[file] = (written, Read(file));
        }
        var rows = cached.Rows.Where(row => row.SourceTerm == sourceTerm);
        return rows.FirstOrDefault(row => string.Equals(row.LanguageCode, languageCode, StringComparison.OrdinalIgnoreCase))
            ?? (anyLanguage ? rows.FirstOrDefault() : null);
    }

    /// <summary>Replaces the stored translation with the same Guid, or adds it with a new Guid.</summary>
    public void UpsertTranslation(SilverTranslation translation) => Change(rows =>
    {
        translation.Guid ??= Guid.NewGuid().ToString();
        int index = rows.FindIndex(row => row.Guid == translation.Guid);
        if (index < 0)
            rows.Add(translation);
        else
            rows[index] = translation;
        return true;
    });

    public void Deletetranslation(string guid) => Change(rows =>
    {
        if (rows.RemoveAll(row => row.Guid == guid) > 0)
            return true;
        Errors.Add(new Error($"Translation {guid} was not found."));
        return false;
    });

    private void Change(Func<List<SilverTranslation>, bool> change)
    {
        Errors.Clear();
        string file = FilePath;
        if (file == null)
        {
            Errors.Add(new Error("There is no solution to store translations in."));
            return;
        }
        try
        {
            lock (Lock(file))
            {
                var rows = Read(file);
                if (change(rows))
                    File.WriteAllText(file, JsonConvert.SerializeObject(rows, Formatting.Indented));
            }
        }
        catch (Exception e) when (e is IOException or UnauthorizedAccessException or JsonException)
        {
            Errors.Add(new Error($"{file}: {e.Message}"));
        }
    }

    private static List<SilverTranslation> Read(string file) =>
        file != null && File.Exists(file) ? JsonConvert.DeserializeObject<List<SilverTranslation>>(File.ReadAllText(file)) ?? new() : new();
}
