namespace Silver.Models.Actions;

public class InputTextSettings
{
    public int MaxLength { get; set; }
    public string MaskedFormat { get; set; }
    public List<string> RichtextEditorToolbar { get; set; }
    public List<ExpressionValidation> ExpressionValidations { get; set; } = new();
}

/// <summary>A regular expression the input must match, with the message shown otherwise.</summary>
public class ExpressionValidation
{
    public string Expression { get; set; }
    public string ErrorMessage { get; set; }
}

public class InputNumericSettings
{
    public string Format { get; set; }
    public bool ShowSpinner { get; set; } = true;
    public double IncrementNumber { get; set; } = 1;
    public int? DecimalPlace { get; set; }
    public InputSettingLimit Min { get; set; }
    public InputSettingLimit Max { get; set; }
}

public class DateInputSettings
{
    public InputSettingLimit Min { get; set; }
    public InputSettingLimit Max { get; set; }
}

/// <summary>A bound of a numeric or date input; unset values mean no bound.</summary>
public class InputSettingLimit
{
    public int? IntValue { get; set; }
    public double? DoubleValue { get; set; }
    public DateTime? DateTimeValue { get; set; }
}

public class FileUploadInputSettings
{
    public string FileExtensions { get; set; }
    /// <summary>Maximum size in kB.</summary>
    public int FileSize { get; set; }
    public bool AllowMultipleFiles { get; set; }
}

/// <summary>Options from a custom list, or from the TargetVariable action variable.</summary>
public class SourceBaseSettings
{
    public InputSourceType SourceType { get; set; }
    public Dictionary<string, string> OptionsList { get; set; } = new();
    public string TargetVariable { get; set; }
    public string DataTableIdColumn { get; set; }
    public string DataTableTextColumn { get; set; }
    public bool IsMultiSelect { get; set; }
    public bool AllowCustomValue { get; set; }
    public bool AllowFilering { get; set; }
    public bool EnableVirtualization { get; set; }
}
