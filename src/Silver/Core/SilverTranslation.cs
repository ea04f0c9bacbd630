namespace Silver.Core;

/// <summary>A custom label for a term in one language.</summary>
public class SilverTranslation
{
    public string Guid { get; set; }

    public int TermID { get; set; }

    public string SourceTerm { get; set; }

    public string TranslatedTerm { get; set; }

    public string LanguageCode { get; set; }
}
