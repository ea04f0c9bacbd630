using Silver.Application;

namespace Silver.Services;

/// <summary>Files kept on the file server.</summary>
public interface IFileService
{
    Task<StoredFile> GetFileById(string id);
}

/// <summary>
/// The file server keeps files in the solutions' directories (solution.json DirectoryManagement.Directories); a file's id is
/// its file name there (GUID or content hash, with the original extension). Null when no directory holds that name.
/// </summary>
public class FileService : IFileService
{
    public async Task<StoredFile> GetFileById(string id)
    {
        string path = FindPath(id);
        return path == null ? null : new StoredFile { Content = await File.ReadAllBytesAsync(path) };
    }

    /// <summary>The directory named <paramref name="directoryName"/> in any loaded solution, or null.</summary>
    public static DirectoryConfiguration FindDirectory(string directoryName) =>
        SilverApplication.Instance?.Solutions.SelectMany(s => s.Configuration.DirectoryManagement.Directories)
            .FirstOrDefault(d => string.Equals(d.DirectoryName, directoryName, StringComparison.OrdinalIgnoreCase));

    /// <summary>The full path of the file whose name is id, searched under every directory of the loaded solutions.</summary>
    public static string FindPath(string id) =>
        string.IsNullOrEmpty(id) ? null
            : SilverApplication.Instance?.Solutions.SelectMany(s => s.Configuration.DirectoryManagement.Directories)
                .Where(d => Directory.Exists(d.Path))
                .SelectMany(d => Directory.EnumerateFiles(d.Path, "*", SearchOption.AllDirectories))
                .FirstOrDefault(f => Path.GetFileName(f) == id);
}

public class StoredFile
{
    public byte[] Content { get; set; }
}
