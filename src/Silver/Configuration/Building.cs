namespace Silver.Configuration;

/// <summary>A top-level group of the building menu.</summary>
public class Floor
{
    public string FloorID { get; set; }
    public string UiName { get; set; }
    public bool Expanded { get; set; }
    public List<Room> Rooms { get; set; } = new();
}

/// <summary>A group of controller links inside a floor.</summary>
public class Room
{
    public string RoomID { get; set; }
    public string UiName { get; set; }
    public bool Expanded { get; set; }
    public List<ControllerList> ControllerList { get; set; } = new();
}

public class ControllerList
{
    public List<ControllerReference> Controllers { get; set; } = new();
}

/// <summary>A menu link to a controller, or to AlternateURL when ControllerName is empty.</summary>
public class ControllerReference
{
    public string ControllerName { get; set; }
    public string UiName { get; set; }
    public string AlternateURL { get; set; }
}

/// <summary>A header shortcut button.</summary>
public class IndexButton
{
    public string UIName { get; set; }
    public string Icon { get; set; }
    public string ControllerName { get; set; }
    public string AlternateURL { get; set; }
    public bool NewWindow { get; set; }
}

/// <summary>A search offered by the omni search box: a property of a controller.</summary>
public class OmniBoxSearch
{
    public string Name { get; set; }
    public string BusinessController { get; set; }
    public string Property { get; set; }
}
