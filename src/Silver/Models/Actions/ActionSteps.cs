namespace Silver.Models.Actions;

/// <summary>An action step that hands the user a file: Content is an expression over the record (Silver.Services.Expressions) whose text is the file.</summary>
public class DownloadFileAction
{
    public string FileName { get; set; }
    public string Content { get; set; }
}

/// <summary>An action step that waits, as a long job would; the action can be cancelled meanwhile.</summary>
public class WaitAction
{
    public int Seconds { get; set; }
}
