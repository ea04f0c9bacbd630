namespace Silver.Models.Actions;

/// <summary>An action run on an entity event.</summary>
public class EventAction
{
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
