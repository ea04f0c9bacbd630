using Silver.Core;

namespace Silver.Services;

public interface ILanguageService
{
    TranslationManager Translation { get; }
}

public class LanguageService : ILanguageService
{
    public TranslationManager Translation { get; } = new();
}

/// <summary>The solution's translations; none can be stored yet, so changes report an error.</summary>
public class TranslationManager
{
    public Errors Errors { get; } = new();

    public List<SilverTranslation> GetAllTranslations() => [];
    public void UpsertTranslation(SilverTranslation translation) => Unavailable();
    public void Deletetranslation(string guid) => Unavailable();

    private void Unavailable()
    {
        Errors.Clear();
        Errors.Add(new Error("Translations cannot be stored yet."));
    }
}
