/*
 * Keeps files in a concurrent dictionary under random tokens. Get removes an expired entry when it
 * meets one, and RemoveExpired, run by the cleanup service, sweeps the rest.
 */
using System.Collections.Concurrent;
using System.Security.Cryptography;

namespace Silver.Services.TempFile;

/// <summary>Keeps exposed files in memory until they expire.</summary>
public class TempFileService : ITempFileService
{
    private readonly ConcurrentDictionary<string, TempFile> files = new();

    public string ExposeFile(byte[] data, string contentType, string fileName, TimeSpan lifetime)
    {
        // Sixteen random bytes as hex give a 32-character token of 0-9 and A-F, which needs no URL
        // escaping.
        var token = Convert.ToHexString(RandomNumberGenerator.GetBytes(16));
        files[token] = new TempFile(data, contentType ?? "application/octet-stream", fileName, DateTimeOffset.UtcNow + lifetime);
        return token;
    }

    public TempFile Get(string token)
    {
        if (token == null || !files.TryGetValue(token, out var file)) return null;
        // A file that expires exactly now already counts as expired, matching the <= test in
        // RemoveExpired.
        if (file.Expires > DateTimeOffset.UtcNow) return file;
        files.TryRemove(token, out _);
        return null;
    }

    public void RemoveExpired()
    {
        var now = DateTimeOffset.UtcNow;
        foreach (var entry in files)
            if (entry.Value.Expires <= now) files.TryRemove(entry.Key, out _);
    }
}
