namespace Silver.Configuration.Models;

/// <summary>An action the background worker runs for a user, once or recurrently.</summary>
public class BackgroundAction
{
    public string Name { get; set; }
    public string UserId { get; set; }
    public bool Published { get; set; }
    public DateTime StartAt { get; set; }
    public DateTime? EndAt { get; set; }
    public BackgroundWorkerRecurrentTypes RecurrentType { get; set; }
    public int RecurrentValue { get; set; }
    public int NumberOfTries { get; set; }
    public List<DateTime> SuccessFullRuns { get; set; } = new();
}

public enum BackgroundWorkerRecurrentTypes { minutes, hours, daily, weekly, monthly, yearly }
