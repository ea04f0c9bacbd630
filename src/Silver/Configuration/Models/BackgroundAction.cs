namespace Silver.Configuration.Models;

/// <summary>
/// An action the background worker runs for a user (UserId: the key of the owner's user record), once or recurrently;
/// kept in the solution's backgroundactions.json. A run adds a record to Controller whose PropertyName gets the value of
/// Expression (as Silver.Services.Expressions reads it) over the owner's user record.
/// </summary>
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
    public string Controller { get; set; }
    public string PropertyName { get; set; }
    public string Expression { get; set; }
}

public enum BackgroundWorkerRecurrentTypes { minutes, hours, daily, weekly, monthly, yearly }
