/*
 * Describes the base entity column under a business entity property: its mapping (column name,
 * data type, storage, value format and input control settings) and an optional named lookup.
 * FullBasePropertyName falls back to BaseEntityPropertyName whenever no full name has been set.
 */
using Silver.Models;

namespace Silver.BusinessEntities;

/// <summary>The base entity column a business entity property maps to.</summary>
public class BaseEntityProperty
{
    public BaseEntityPropertyMapping Mapping { get; set; }

    public InputLookUp InputLookUp { get; set; }

    /// <summary>
    /// Builds a new SearchFieldModel from this instance on every call; nothing is cached.
    /// </summary>
    public SearchFieldModel GetSearchFieldModel() => new SearchFieldModel(this);
}

public class InputLookUp
{
    public InputLookUpConfiguration Configuration { get; set; }
}

public class InputLookUpConfiguration
{
    public string Name { get; set; }
}

public class BaseEntityPropertyMapping
{
    public string BaseEntityPropertyName { get; set; }

    /// <summary>
    /// Null means unset; assigning null again restores the fallback to BaseEntityPropertyName.
    /// </summary>
    private string fullBasePropertyName;

    /// <summary>The column's full name (the list's visible-column key); BaseEntityPropertyName unless configured.</summary>
    public string FullBasePropertyName { get => fullBasePropertyName ?? BaseEntityPropertyName; set => fullBasePropertyName = value; }

    public string DataType { get; set; }

    public string DataStorage { get; set; }

    public string FileServerEndpoint { get; set; }

    public string InputMask { get; set; }

    /// <summary>
    /// BusinessEntityProperty.UIValue applies this as a format string, in the current culture, to
    /// values that implement IFormattable.
    /// </summary>
    public string ValueFormat { get; set; }

    public bool TreatAsBoolean { get; set; }

    public InputControl InputControl { get; set; } = new();
}

public class InputControl
{
    public string ControlType { get; set; }

    public bool AllowDownload { get; set; }

    public bool InlinePreview { get; set; }

    public bool ShowPreview { get; set; }

    public int MaxHeight { get; set; }

    public int MaxWidth { get; set; }

    public int Quality { get; set; }

    public List<string> RichtextEditorToolBars { get; set; }
}
