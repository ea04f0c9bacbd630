namespace Silver.Services.TempFile;

/// <summary>Settings of the "TempFiles" configuration section.</summary>
public class TempFileOptions
{
    /// <summary>How often expired files are removed.</summary>
    public TimeSpan CleanupInterval { get; set; } = TimeSpan.FromMinutes(1);
}
