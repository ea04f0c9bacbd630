namespace Silver.Services.TempFile;

/// <summary>A file kept for a short time and served by token.</summary>
public record TempFile(byte[] Data, string ContentType, string FileName, DateTimeOffset Expires);

public interface ITempFileService
{
    /// <summary>Keeps the file for <paramref name="lifetime"/> and returns a URL-safe token for it.</summary>
    string ExposeFile(byte[] data, string contentType, string fileName, TimeSpan lifetime);

    /// <summary>The file of the token, or null when it is unknown or expired.</summary>
    TempFile Get(string token);

    void RemoveExpired();
}
