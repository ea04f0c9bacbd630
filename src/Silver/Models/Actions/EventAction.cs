namespace Silver.Models.Actions;

/// <summary>
/// An action run on an entity event (Type): PropertyName gets the value of Expression (as Silver.Services.Expressions
/// reads it, over the entity), on the entity itself, which is then saved, or, when Controller names one, on a new record
/// of that controller.
/// </summary>
public class EventAction
{
    public EventActionType Type { get; set; }
    public string Controller { get; set; }
    public string PropertyName { get; set; }
    public string Expression { get; set; }
}

public enum EventActionType { OnLoad, OnCreate, OnUpdate, OnDelete, OnLoggedIn }

/// <summary>When property SubscriberName changes, sets TargetName (ValueType "dynamic": from DynamicValue).</summary>
public class EventTrigger
{
    public string SubscriberName { get; set; }
    public string TargetName { get; set; }
    public string ValueType { get; set; }
    public string DynamicValue { get; set; }
}
