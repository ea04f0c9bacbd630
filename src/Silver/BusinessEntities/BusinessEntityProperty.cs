using System.Globalization;
using Newtonsoft.Json;

namespace Silver.BusinessEntities;

/// <summary>One property of a business entity record: its value and its mapping.</summary>
public class BusinessEntityProperty
{
    private object value;

    public BusinessEntityPropertyMapping Mapping { get; set; }

    public BaseEntityProperty Base { get; set; }

    /// <summary>Raised when Value is set to a different value.</summary>
    public event Action OnValueChange;

    public object Value
    {
        get => value;
        set
        {
            if (Equals(this.value, value)) return;
            this.value = value;
            OnValueChange?.Invoke();
        }
    }

    /// <summary>Display value of a lookup property.</summary>
    public object LookUpValue { get; set; }

    public bool Required { get; set; }

    public bool ReadOnly { get; set; }

    public bool HideFromUI { get; set; }

    [JsonIgnore]
    public string Name => Mapping?.PropertyName;

    [JsonIgnore]
    public string MappingPropertyName => Mapping?.PropertyName;

    [JsonIgnore]
    public string MappingDataType => Mapping?.DataType;

    [JsonIgnore]
    public string BaseMappingBaseEntityPropertyName => Base?.Mapping?.BaseEntityPropertyName;

    [JsonIgnore]
    public string BaseMappingFullName => Base?.Mapping?.FullBasePropertyName;

    [JsonIgnore]
    public bool ListColumnField => Mapping?.List?.ListColumnField == true;

    [JsonIgnore]
    public bool ShowOnAddNew => Mapping?.Input?.ShowOnAddNew ?? true;

    [JsonIgnore]
    public bool ShowOnUpdate => Mapping?.Input?.ShowOnUpdate ?? true;

    [JsonIgnore]
    public string ValueToString => Convert.ToString(Value, CultureInfo.InvariantCulture) ?? "";

    /// <summary>Text shown for the value: the lookup text, else the value in the mapping's format.</summary>
    [JsonIgnore]
    public string UIValue
    {
        get
        {
            if (LookUpValue != null) return LookUpValue.ToString();
            string format = Base?.Mapping?.ValueFormat;
            if (!string.IsNullOrEmpty(format) && Value is IFormattable formattable)
                return formattable.ToString(format, CultureInfo.CurrentCulture);
            return Convert.ToString(Value, CultureInfo.CurrentCulture) ?? "";
        }
    }

    /// <summary>Whether the property shows in a form of the entity at the given priority level.</summary>
    public bool IsVisible(IBusinessEntity data, int priority, bool requiredOnly)
    {
        if (HideFromUI) return false;
        var mode = data?.EditMode;
        if ((mode == EditModes.AddNew || mode == EditModes.New) && !ShowOnAddNew) return false;
        if ((mode == EditModes.Update || mode == EditModes.Edit) && !ShowOnUpdate) return false;
        if (requiredOnly) return Required;
        return (Mapping?.UiPriority ?? 0) <= priority;
    }
}
