using Silver.Models.Actions;
using Silver.Models.Template;

namespace Silver.BusinessEntities;

/// <summary>Configuration of one business entity property: storage, input, label and list settings.</summary>
public class BusinessEntityPropertyMapping
{
    public string PropertyName { get; set; }

    public bool IsKey { get; set; }

    public string DataType { get; set; }

    public int OrdinalPosition { get; set; }

    public int UiPriority { get; set; }

    public bool HideFromUI { get; set; }

    public string RangeEndProperty { get; set; }

    public string DataStorage { get; set; }

    public string DataStorageType { get; set; }

    public string DataStorageMethod { get; set; }

    public string DataStorageFileDirectory { get; set; }

    public bool StorageNamingEncryption { get; set; }

    public string FileServerEndpoint { get; set; }

    public BaseEntityPropertyMapping Base { get; set; } = new();

    public BusinessEntityPropertyInput Input { get; set; } = new();

    public BusinessEntityPropertyLabel Label { get; set; } = new();

    public BusinessEntityPropertyListMapping List { get; set; } = new();

    public PropertyOrder Order { get; set; } = new();
}

public class BusinessEntityPropertyInput
{
    /// <summary>Empty for a plain input; the forms and the search view test it with Contains.</summary>
    public string ControlType { get; set; } = "";

    public bool Required { get; set; }

    public bool ReadOnly { get; set; }

    public bool ShowOnAddNew { get; set; } = true;

    public bool ShowOnUpdate { get; set; } = true;

    public bool EditableOnUpdate { get; set; } = true;

    public string EntryHelper { get; set; }

    public double? MinValue { get; set; }

    public double? MaxValue { get; set; }

    public double Steps { get; set; } = 1;

    public int? PrecisionValue { get; set; }

    public bool ShowSpinners { get; set; }

    public bool TextBoxMultiLine { get; set; }

    public bool TextBoxPassword { get; set; }

    public string AllowedFileExtensions { get; set; }

    public int MaxFileSize { get; set; }

    public LookUpConfiguration LookUp { get; set; }
}

public class BusinessEntityPropertyLabel
{
    public string LabelText { get; set; }

    public string HeaderText { get; set; } = "";

    public string Icon { get; set; }

    public string ViewType { get; set; }

    public string TrueIcon { get; set; }

    public string FalseIcon { get; set; }

    public string NavigationUrl { get; set; }

    public string ControlStyleAttribute { get; set; }

    public BarcodeSettings BarcodeSettings { get; set; }
}

public class BarcodeSettings
{
    public string Type { get; set; }

    public string Color { get; set; }

    public bool ShowText { get; set; }

    public string LogoUrl { get; set; }

    public StyleValue Height { get; set; }

    public StyleValue Witdh { get; set; }
}

public class BusinessEntityPropertyListMapping
{
    public bool ListColumnField { get; set; }

    public bool SearchField { get; set; }

    public bool AllowSorting { get; set; }

    public bool AllowGroupBy { get; set; }

    public string ColumnWidth { get; set; }

    public MethodAction ListColumnFieldMethod { get; set; }
}

public class PropertyOrder
{
    public bool OrderField { get; set; }

    public string OrderDirectionString { get; set; }
}
