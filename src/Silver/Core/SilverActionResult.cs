namespace Silver.Core;

/// <summary>Outcome of a core operation: result code, message, errors and the produced object.</summary>
public class SilverActionResult
{
    public SilverActionsResults Result { get; set; }

    public string MainMessage { get; set; }

    public Errors Errors { get; set; } = new();

    public object ResultObject { get; set; }

    public enum SilverActionsResults
    {
        error,
        Success,
        Ok,
        OK,
        Completed
    }
}

public class SilverActionRequest
{
    public Dictionary<string, object> Parameters { get; set; } = new();
}
