namespace Silver.Models;

/// <summary>Sort order of a list: property Name and Direction ("ascending"/"descending").</summary>
public class SortFieldsModel
{
    public string Name { get; set; }
    public string Direction { get; set; }

    /// <summary>Name and direction: the value field of the list's sort combo.</summary>
    public string FullName => $"{Name} {Direction}";

    /// <summary>The text of the list's sort combo.</summary>
    public string DisplayName => $"{Name} ({Direction})";

    public event Action OnChange;

    /// <summary>Tells listeners that Name or Direction changed.</summary>
    public void PropertyChange() => OnChange?.Invoke();
}
