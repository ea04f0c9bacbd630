namespace Silver.Models.ViewModels;

/// <summary>Which fields a record view shows: those up to a priority level (1-4), or only required ones.</summary>
public class BeViewPeriorityState
{
    private int periority = 4;
    private bool requiredOnly;

    public event Action PeriorityChanged;

    public int Periority
    {
        get => periority;
        set { periority = value; PeriorityChanged?.Invoke(); }
    }

    public bool RequiredOnly
    {
        get => requiredOnly;
        set { requiredOnly = value; PeriorityChanged?.Invoke(); }
    }

    public string PeriorityDisplay => $"Priority {periority}";
}
