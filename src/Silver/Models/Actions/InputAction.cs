using Newtonsoft.Json;
using Silver.Models.SilverModels;

namespace Silver.Models.Actions;

/// <summary>An action step that asks the user for input parameters.</summary>
public class InputAction
{
    public SilverParameter Label { get; set; }
    public List<InputActionParameter> InputParameters { get; set; } = new();
    public SilverButtonStyle ConfirmButtonStyle { get; set; } = new();
    public SilverButtonStyle DiscardButtonStyle { get; set; } = new();
    public List<ActionVariable> IncomingCascadedVariables { get; set; } = new();
    public List<ActionVariable> IncomingIndexVariables { get; set; } = new();
    public List<ActionVariable> IncomingVariable { get; set; } = new();
}

/// <summary>One input of an InputAction; InputSettings is one of the *Settings classes.</summary>
public class InputActionParameter
{
    public string Id { get; set; }
    public ValueResult Label { get; set; } = new();
    public string Class { get; set; }
    public string PlaceHolderDisplay { get; set; }
    public InputActionTypes InputType { get; set; }
    public object InputSettings { get; set; }
    public bool IsRequired { get; set; }
    public bool IsRange { get; set; }
    public object InputValue { get; set; }

    /// <summary>InputValue seen as a date (now when unset); setting it sets InputValue.</summary>
    [JsonIgnore]
    public DateTime DateTimeValue
    {
        get => InputValue is DateTime d ? d : DateTime.TryParse(InputValue?.ToString(), out d) ? d : DateTime.Now;
        set => InputValue = value;
    }
}

/// <summary>An evaluated text.</summary>
public class ValueResult
{
    public string Result { get; set; }
}

public enum InputActionTypes
{
    Display, TextInput, Password, Email, MaskedTextInput, RichtextEditor, IconText, IconPicker, CheckBox, Toggle,
    ColorPicker, ColorText, Dropdown, ComboBox, TagSelect, RadioSelect, Integer, Decimal, DateTime
}

public enum InputSourceType { Custom, Variable }
