namespace Silver.Models;

/// <summary>Sort order of a list: property Name and Direction ("ascending"/"descending").</summary>
public class SortFieldsModel
{
    public string Name { get; set; }
    public string Direction { get; set; }

    public event Action OnChange;

    /// <summary>Tells listeners that Name or Direction changed.</summary>
    public void PropertyChange() => OnChange?.Invoke();
}
